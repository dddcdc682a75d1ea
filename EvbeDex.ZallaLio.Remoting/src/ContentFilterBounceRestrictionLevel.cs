/*
 * Bounce restriction levels start at 1 and have no zero member, so a default-initialized value
 * matches no name.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterBounceRestrictionLevel
    {
        Enabled = 1,
        Disabled = 2,
        RequireSpfPass = 3,
        RequireSpfNotFail = 4,
        /// <summary>
        /// Counts on from 4, so Blackhole is 5 and ConfirmedAddress is 12.
        /// </summary>
        Blackhole,
        Bounce,
        FrozenSpool,
        ReplyToSender,
        OverrideUser,
        NoSpam,
        NoWarnings,
        ConfirmedAddress
    }
}

/*
 * Catch-all levels start at 1 with no zero member; implicit ones run from Alias = 3 to NoSpam = 9.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum CatchAllRestrictionLevel
    {
        Enabled = 1,
        Disabled = 2,
        Alias,
        NoAllow,
        NoRestrictions,
        UserListSenderRecipients,
        UserListSenders,
        OverrideUser,
        NoSpam
    }
}

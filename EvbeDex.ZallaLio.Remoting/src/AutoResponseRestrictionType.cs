/*
 * Auto-response limits; after OncePerDayPerSender = 1, All is 2 and Internal is 3.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum AutoResponseRestrictionType
    {
        None = 0,
        OncePerDayPerSender = 1,
        All,
        Internal
    }
}

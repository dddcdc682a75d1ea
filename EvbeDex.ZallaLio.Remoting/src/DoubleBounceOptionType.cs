/*
 * Double-bounce handling; implicit members continue from 1, so Catchall is 2 and Rename is 5.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum DoubleBounceOptionType
    {
        Delete = 0,
        SendToPostmaster = 1,
        Catchall,
        Drop,
        Postmaster,
        Rename
    }
}

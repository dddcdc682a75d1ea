/*
 * A smaller operator set whose numbers differ: Contains is 2 here, not 4.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterType2
    {
        Equals = 0,
        DoesntEqual = 1,
        Contains = 2,
        DoesntContain = 3
    }
}

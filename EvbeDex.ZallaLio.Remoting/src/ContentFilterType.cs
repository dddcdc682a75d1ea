/*
 * Text comparison operators with explicit values 0 to 5; Equals is the default.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterType
    {
        Equals = 0,
        DoesntEqual = 1,
        BeginsWith = 2,
        EndsWith = 3,
        Contains = 4,
        DoesntContain = 5
    }
}

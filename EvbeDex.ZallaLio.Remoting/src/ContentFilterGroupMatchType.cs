/*
 * How grouped conditions combine: And = 0 is the default, Or = 1.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterGroupMatchType
    {
        And = 0,
        Or = 1
    }
}

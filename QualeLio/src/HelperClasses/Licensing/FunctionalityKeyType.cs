/*
 * Numbers two license feature tiers, starting at one, not zero.
 */
using EvbeDex.Licensing;

namespace QualeLio.HelperClasses.Licensing
{
    public enum FunctionalityKeyType
    {
        Professional = 1,
        Enterprise = 2,
    }
}

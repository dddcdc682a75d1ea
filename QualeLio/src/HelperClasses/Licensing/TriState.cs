/*
 * Three-valued flag where zero, the default, means not yet known.
 */
using EvbeDex.Common;

namespace QualeLio.HelperClasses.Licensing
{
    public enum TriState
    {
        Unknown = 0,
        True = 1,
        False = 2,
    }
}

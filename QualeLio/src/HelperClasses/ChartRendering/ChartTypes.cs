/*
 * Lists the two supported chart kinds: vertical bars or a line.
 */
namespace QualeLio.HelperClasses.ChartRendering
{
    public enum ChartTypes
    {
        VerticalBar,
        Line
    }
}

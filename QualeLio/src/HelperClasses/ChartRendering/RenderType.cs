/*
 * Lists four output formats: three raster image types and SVG.
 */
namespace QualeLio.HelperClasses.ChartRendering
{
    public enum RenderType
    {
        Jpeg,
        Gif,
        Png,
        Svg
    }
}

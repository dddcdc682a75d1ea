/*
 * Settings for the matching Chart.MakeChart overload; the defaults equal ChartBase's, and an empty
 * SeriesColors makes setup pick random colors.
 */
#region Using
using System.Drawing;
using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;
using EvbeDex.Web;
using BarChartTemplate = EvbeDex.Web.ChartHelper.BarChartTemplate;
#endregion

namespace QualeLio.HelperClasses.ChartRendering
{
	public class ChartRenderInfo
	{
		public ChartTypes chartType;
		public BarChartTemplate templateToUse;
		public bool is3D = true;
		public Size ChartDimensions = new Size(480, 200);
		public Color[] SeriesColors = new Color[0];

		public ChartRenderInfo()
		{

		}
	}
}

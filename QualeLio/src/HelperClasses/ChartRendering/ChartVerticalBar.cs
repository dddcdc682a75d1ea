/*
 * Bar chart that reuses ChartBase's setup and only swaps its light model.
 */
using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;
using EvbeDex.Common;
using EvbeDex.Web;
using System.Web.UI.WebControls;

namespace QualeLio.HelperClasses.ChartRendering
{
	public class ChartVerticalBar : ChartBase
	{
		public ChartVerticalBar(bool is3D)
			: base(is3D)
		{
		}

		public override void SetupChartObject()
		{
			// Must run first so that its ModernWarm light model is overridden afterwards.
			base.SetupChartObject();
			NChart chart = chartControl.Charts[0];
			chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.LooseTwoWay);
		}
	}
}

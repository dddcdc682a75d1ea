/*
 * Configures and fills a Nevron pie chart on top of ChartBase. SetupChartObject must run after the
 * base setup and before FillChart. It picks projection, lighting and render device by Is3D, styles
 * the first legend and sizes the plot bounds from the chart height. FillChart then turns the rows
 * of a DataTable into pie slices, one per row, each with a shortened label and a gradient colour
 * taken from SeriesColors.
 */
using System;
using System.Data;
using System.Security.Principal;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

using Nevron.GraphicsCore;
using Nevron.Chart;

using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Standards;
using EvbeDex.Common.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using EvbeDex.Common.Graphics;

using Nevron.Utility;

namespace QualeLio.HelperClasses.ChartRendering
{
	/// <summary> 
	/// ChartPie - Exposes common functionality to a pie chart rendering object
	/// </summary>
	public class ChartPie : ChartBase
	{
		#region Member Variables
		private Random r = new Random();
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="is3D"></param>
		public ChartPie(bool is3D) : base(is3D)
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Call after the debug label is added, but before the data is filled or saved
		/// </summary>
		public override void SetupChartObject()
		{
			// Base setup runs first, and the settings below are applied on top of it.
			base.SetupChartObject();
			this.chartControl.Settings.EnableJittering = true;
			this.chartControl.Settings.JitteringSteps = 3;
        
			NChart chart = this.chartControl.Charts[0];

            chart.Width =  60.0f;
			
			chart.Depth = 20; // for 3d (needed for pretty 3d work)

			
			chart.LightModel.EnableLighting = true;



            // 3D pies get an isometric view, GDI+ rendering and intense bi-directional lighting,
            // while flat pies get a planar view with the plain lighted model.
            if(Is3D)
			{
                chart.Projection.SetPredefinedProjection(PredefinedProjection.Isometric);

				chartControl.Settings.RenderDevice = RenderDevice.GDIPlus;
	            chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.IntenseBiDirectional);
			}
			else
			{
				chart.Projection.SetPredefinedProjection(PredefinedProjection.Planar);
				chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.Lighted);
			}
		
			((NLegendTitle)chartControl.Legends.GetAt(0).Header).TextStyle.FontStyle = new NFontStyle( new Font("Arial", 8, GraphicsUnit.Point) );
            chartControl.Legends.GetAt(0).FillStyle.SetTransparencyPercent(50);

			double w = this.ChartDimensions.Height;

			double legendHOffset = 50;

			// The vertical margin shrinks as the chart gets taller: a height of 250 gives
			// 50*50/250 = 10, so the bounds become (12, 10, 58, 80), and a height of 500 gives 5
			// and a 90 high area.
			legendHOffset = legendHOffset * 50 / w;

			chart.Bounds = new NRectangleF(12, (float)legendHOffset, 58, 100-((float)legendHOffset*2));
		
			chartControl.Settings.EnableJittering = true;

		}
        
		public override void FillChart(DataTable dt, string xColumn, string[] yColumns, string[] yColumnNames)
		{
			NChart chart = this.chartControl.Charts[0];

			int seriesCount = 0;
			// Only the first entry of yColumns becomes a series, because the loop body ends with
			// break. A missing display name falls back to the column name.
			for (int kk = 0; kk < yColumns.Length; kk++)
			{
				string yCol = yColumns[kk];
				NPieSeries series =(NPieSeries)chart.Series.Add(SeriesType.Pie);
				if (kk < yColumnNames.Length)
					series.Name	= yColumnNames[kk];
				else
					series.Name	= yCol;

				series.PieEdgePercent = 20;
				
				if ((Is3D))
					series.PieStyle = PieStyle.ModernDoubleSurface;

				series.LabelMode = PieLabelMode.OutsideExtended;

				series.DataLabelStyle.ArrowLength = 4;
				series.DataLabelStyle.ArrowPointerLength = 2;
		
				series.DataLabelStyle.Format = "<label>";
				series.DataLabelStyle.Visible = false;

				// Configure the pie appearance
				
				series.PieStyle = PieStyle.Single;

				// Configure the pie legend
				series.Legend.Mode = SeriesLegendMode.DataPoints;
				series.Legend.Format = "<label>";

				// The legend header shows the name of the first series.
				if (seriesCount == 0)
					((NLegendTitle)this.chartControl.Legends.GetAt(0).Header).Text = series.Name;	

				int subCnt = 0;
				double otherValue = 0;
				bool displayOthers=false;

				foreach (DataRow dr in dt.Rows)
				{
					subCnt++;
					// At most ten rows become slices, because subCnt is raised before the test and
					// the eleventh row stops the loop. Date and day-of-week labels are exempt, so
					// every row is drawn for them.
					if (subCnt > 10 && this.LabelMode != LabelModes.Date && this.LabelMode != LabelModes.DayOfWeek)
					{
						break;
					}
					string axisLabel = GetAxisLabel(dr, xColumn, subCnt);
					// Labels allow 11 characters, or 22 on charts wider than 400, cut to 18 when
					// not 3D. The ellipsis is added only when the shortened text is at least two
					// characters shorter than the original.
					int maxStrLen = 11;
					if (this.ChartDimensions.Width > 400)
					{
						maxStrLen = 22;
						if (!this.Is3D)
							maxStrLen = maxStrLen - 4;
					}
					string tempStr = TextHelper.SizeDownString(axisLabel, maxStrLen);
					if (tempStr.Length + 1 < axisLabel.Length)
					{
						axisLabel = tempStr + "...";
					}

					// Colours cycle through SeriesColors by row position, so with 8 colours the
					// ninth row reuses the first. Each slice fades from that colour to an
					// HSL-adjusted variant of it.
					Color baseColor = SeriesColors[(subCnt - 1) % SeriesColors.Length];
					Color endColor = ColorHSL.AdjustHSL(baseColor, 0, -60, 40);
					NGradientFillStyle style = new NGradientFillStyle(GradientStyle.RoundVerticalCenter, GradientVariant.Variant1, baseColor, endColor);
					series.AddDataPoint(new NDataPoint(Convert.ToDouble(dr[yCol]), axisLabel, style));

				}
				if (displayOthers)
				{
					series.AddDataPoint(new NDataPoint(otherValue, "Others", new NColorFillStyle(Color.FromArgb(40, 0, 50, 0)), new NStrokeStyle(1, Color.FromArgb(40, 0, 50, 0))));
				}

				// A single drawn row switches the label mode to DataPoints.
				if (subCnt == 1)
				{
					series.LabelMode = PieLabelMode.DataPoints;
				}
                                                       
				seriesCount++;
				break;
			}
		}

		public override string RenderToTempFolder(RenderType type) 
		{
			return base.RenderToTempFolder(type);

		}
		#endregion
	}
}

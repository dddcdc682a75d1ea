/*
 * Renders a DataTable as a vertical bar or line chart into a PNG temp file and points an ASP.NET
 * Image at it. Each overload creates the chart, then calls SetupChartObject, SetTemplate (when
 * there is a y column), FillChart and RenderToTempFolder in that order, because FillChart reads
 * the units that SetTemplate picks. It then registers a 30-minute certificate for the file and
 * disposes the chart.
 */
#region Using
using System;
using System.Drawing;
using System.Data;
using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;
using EvbeDex.Web;
using BarChartTemplate = EvbeDex.Web.ChartHelper.BarChartTemplate;
#endregion

namespace QualeLio.HelperClasses.ChartRendering
{
	public class Chart
	{
		#region Public Methods

		public static void MakeChart(ChartTypes chartType, bool is3D, DataTable data, string xColumnLabel, string[] yColumns,
			string[] yColumnsLabels, System.Web.UI.WebControls.Image image, BarChartTemplate templateToUse)
		{
			ChartBase chart;
			switch (chartType)
			{
				case ChartTypes.VerticalBar:
					chart = new ChartVerticalBar(is3D);
					break;
				case ChartTypes.Line:
					chart = new ChartLine(is3D);
					break;
				// Any other chart type falls back to a vertical bar.
				default:
					chart = new ChartVerticalBar(is3D);
					break;
			}
			chart.SetupChartObject();

			// Units are chosen from the first y column's maximum only and then applied to every
			// series; e.g. a max of 3,000,000 under StandardDiskSize gives MB, so FillChart
			// divides each value by 1048576.
			if (yColumns.Length > 0)
			{
				chart.SetTemplate(data, yColumns[0], templateToUse);
			}
			chart.FillChart(data, xColumnLabel, yColumns, yColumnsLabels);
			string tempChartRenderFilename = chart.RenderToTempFolder(RenderType.Png);

			// Create a GUID and finish registration
			Guid tempcert = Guid.NewGuid();
			string temp = tempcert.ToString("n");

			// Register with TempResourceHandler
			EvbeDex.Web.HttpHandlers.TempResourceHandler.RegisterCert(tempChartRenderFilename, temp, new TimeSpan(0, 30, 0));
			image.ImageUrl = WebPath.VirtualAppPath + @"TempResourceHandler.ashx?file=" + tempChartRenderFilename + "&cert=" + temp;

			// The PNG is already on disk, so disposing the control leaves the image URL usable.
			chart.CleanUp();
		}

		public static void MakeChart(ChartRenderInfo renderinfo, DataTable data, string xColumnLabel, string[] yColumns,
			string[] yColumnsLabels, System.Web.UI.WebControls.Image image)
		{
			ChartBase chart;
			switch (renderinfo.chartType)
			{
				case ChartTypes.VerticalBar:
					chart = new ChartVerticalBar(renderinfo.is3D);
					break;
				case ChartTypes.Line:
					chart = new ChartLine(renderinfo.is3D);
					break;
				default:
					chart = new ChartVerticalBar(renderinfo.is3D);
					break;
			}
			// Set before SetupChartObject, which reads the size and replaces an empty color array
			// with four random colors.
			chart.ChartDimensions = renderinfo.ChartDimensions;
			chart.SeriesColors = renderinfo.SeriesColors;
			chart.SetupChartObject();
			if (yColumns.Length > 0)
			{
				chart.SetTemplate(data, yColumns[0], renderinfo.templateToUse);
			}
			chart.FillChart(data, xColumnLabel, yColumns, yColumnsLabels);
			string tempChartRenderFilename = chart.RenderToTempFolder(RenderType.Png);

			// Create a GUID and finish registration
			Guid tempcert = Guid.NewGuid();
			string temp = tempcert.ToString("n");

			// Register with TempResourceHandler
			EvbeDex.Web.HttpHandlers.TempResourceHandler.RegisterCert(tempChartRenderFilename, temp, new TimeSpan(0, 30, 0));
			image.ImageUrl = WebPath.VirtualAppPath + @"TempResourceHandler.ashx?file=" + tempChartRenderFilename + "&cert=" + temp;

			chart.CleanUp();
		}
		#endregion
	}
}

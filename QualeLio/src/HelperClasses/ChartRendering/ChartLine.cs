using Nevron.Chart;
using Nevron.GraphicsCore;
using System;
using System.Data;
using System.Globalization;

namespace QualeLio.HelperClasses.ChartRendering
{
	/// <summary>
	/// A line chart: one line a y column, one point a row, the x column as the axis labels.
	/// </summary>
	public class ChartLine : ChartBase
	{
		public ChartLine(bool is3D)
			: base(is3D)
		{
		}

		/// <summary>
		/// Values that are negative or not numbers are drawn as 0; in Date label mode only about five labels are
		/// shown, the others are left empty.
		/// </summary>
		public override void FillChart(DataTable dt, string xColumn, string[] yColumns, string[] yColumnNames)
		{
			NChart chart = chartControl.Charts[0];
			NAxis baseDimension = chart.Axis(StandardAxis.PrimaryX);
			int labelEvery = LabelMode == LabelModes.Date && dt.Rows.Count >= 5 ? dt.Rows.Count / 5 + 1 : 1;

			for (int i = 0; i < yColumns.Length; i++)
			{
				NLineSeries series = (NLineSeries)chart.Series.Add(SeriesType.Line);
				series.Name = i < yColumnNames.Length ? yColumnNames[i] : yColumns[i];
				series.DataLabelStyle.Visible = false;
				if (i < SeriesColors.Length)
					series.BorderStyle = new NStrokeStyle(2, SeriesColors[i]);

				int counter = 0;
				foreach (DataRow row in dt.Rows)
				{
					double yValue = 0;
					try
					{
						yValue = Math.Max(0, Convert.ToDouble(row[yColumns[i]], CultureInfo.InvariantCulture));
					}
					catch
					{ }
					series.AddDataPoint(new NDataPoint(yValue, row[yColumns[i]].ToString()));
					if (i == 0)
						baseDimension.Labels.Add(counter % labelEvery == 0 ? GetAxisLabel(row, xColumn, counter + 1) : "");
					counter++;
				}
			}
		}
	}
}

using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;
using EvbeDex.Common;
using EvbeDex.Web;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Web.UI.WebControls;
using BarChartTemplate = EvbeDex.Web.ChartHelper.BarChartTemplate;

namespace QualeLio.HelperClasses.ChartRendering
{
	/// <summary>
	/// Builds a bar or line chart from a DataTable and exports it as an image. Call order matters:
	/// SetupChartObject, then SetTemplate, then FillChart, then RenderToTempFolder, then CleanUp.
	/// </summary>
	public class ChartBase
	{
		public const string CHARTPERSPECTIVE3D_PERSPECTIVE = "P";
		public const string CHARTPERSPECTIVE3D_PERSPECTIVEROTATED = "PR";
		public const string CHARTPERSPECTIVE3D_PERSPECTIVEHORIZONTALLEFT = "PHL";
		public const string CHARTPERSPECTIVE3D_PERSPECTIVETILTED = "PT";

		public const string CHARTRENDERMETHOD_JPEG = "JPEG";
		public const string CHARTRENDERMETHOD_SVG = "SVG";
		public const string CHARTRENDERMETHOD_PNG = "PNG";

		#region Enums

		public enum LabelModes
		{
			Index,
			Value,
			Date,
			DayOfWeek,
			ResponseCodes,
		}

		#endregion

		#region Protected Fields

		protected NChartControl chartControl = new NChartControl();

		#endregion

		#region Private Fields

		private string[] DaysOfWeek;
		private Random r = new Random();

		#endregion

		#region Public Fields

		public Size ChartDimensions = new Size(480, 200);
		public Color[] SeriesColors = new Color[0];
		public LabelModes LabelMode;

		#endregion

		#region Private Methods

		/// <summary>
		/// Used purely to set the days of the week lookup table the first time.
		/// </summary>
		private void SetDaysOfWeek()
		{
			// Lazy load
			if (DaysOfWeek == null)
			{
				DaysOfWeek = new string[7];
				for (int i = 0; i < 7; i++)
				{
					// June 26, 2005 falls on a Sunday, so index 0 is Sunday and index 6 is
					// Saturday. LabelFormatString must be set before the first call, because the
					// table is built only once.
					DaysOfWeek[i] = new DateTime(2005, 6, 26).AddDays(i).ToString(LabelFormatString);
				}
			}
		}

		#endregion

		#region Protected Methods & Constructors

		public ChartBase(bool is3D)
		{
			Is3D = is3D;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Will dispose all of the chart's leftovers
		/// </summary>
		public virtual void CleanUp()
		{
			chartControl.Dispose();
		}
		/// <summary>
		/// Sets up the chart control with defaults
		/// </summary>
		public virtual void SetupChartObject()
		{

			if (SeriesColors.Length == 0)
			{
				// When no colors are supplied, four random colors are used. FillChart indexes this
				// array once per y column, so the colors repeat when there are more than four columns.
				SeriesColors = new Color[] { Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)), 
														   Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)), 
														   Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)), 
														   Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)) };
			}

			chartControl.Settings.RenderDevice = RenderDevice.GDI;

			chartControl.BackgroundStyle.FillStyle = new NColorFillStyle(Color.FromArgb(255, 255, 255));
			chartControl.Font.Bold = false;
			chartControl.Font.Italic = false;
			chartControl.Font.Name = "Arial";
			chartControl.Font.Size = new FontUnit(new System.Web.UI.WebControls.Unit(9, UnitType.Pixel));
			chartControl.Font.Underline = false;
			chartControl.Font.Strikeout = false;
			chartControl.Width = new System.Web.UI.WebControls.Unit(ChartDimensions.Width, UnitType.Pixel);
			chartControl.Height = new System.Web.UI.WebControls.Unit(ChartDimensions.Height, UnitType.Pixel);

			NStandardFrameStyle frameStyle = new NStandardFrameStyle();
			frameStyle.SetPredefinedFrameStyle(PredefinedStandardFrame.UltraFlatBlack2D);
			frameStyle.OuterBorderWidth = new NLength(0);
			frameStyle.OuterBorderColor = Color.White;
			frameStyle.InnerBorderColor = Color.White;
			frameStyle.OuterBevelStyle = FrameBevelStyle.None;
			frameStyle.InnerBevelStyle = FrameBevelStyle.None;
			chartControl.BackgroundStyle.FrameStyle = frameStyle;
			chartControl.Settings.SmoothingMode = SmoothingMode.AntiAlias;

			NShadowStyle shadowStyle1 = new NShadowStyle();
			shadowStyle1.Type = ShadowType.None;
			shadowStyle1.Color = Color.White;
			chartControl.Legends[0].ShadowStyle = shadowStyle1;

			chartControl.Legends[0].HorizontalBorderStyle.Width = new NLength(0);

			NChart chart = chartControl.Charts[0];

			// Set the light model.
			chart.LightModel.EnableLighting = true;

			chart.Wall(ChartWallType.Floor).Width = 0;
			chart.Wall(ChartWallType.Left).Width = 0;
			chart.Wall(ChartWallType.Back).Width = 0;

			chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.ModernWarm);

			chart.Axis(StandardAxis.Depth).Visible = false;

			// Narrow charts get fewer Y ticks so the tick labels do not overlap.
			if (ChartDimensions.Width <= 300)
			{
				chart.Axis(StandardAxis.PrimaryY).NumericScale.MaxTickCount = 4;
			}
			else
			{
				chart.Axis(StandardAxis.PrimaryY).NumericScale.MaxTickCount = 7;
			}

			// Stops the X axis major grid lines from being drawn on the right wall.
			chart.Axis(StandardAxis.PrimaryX).SetMajorShowAtWall(ChartWallType.Right, false);

			// Clear default series
			chart.Series.Clear();

			// Font change
			chart.Axis(StandardAxis.PrimaryX).TextStyle.FontStyle = new NFontStyle(new System.Drawing.Font("Arial", 8, FontStyle.Regular, GraphicsUnit.Point));
			chart.Axis(StandardAxis.PrimaryY).TextStyle.FontStyle = new NFontStyle(new System.Drawing.Font("Arial", 8, FontStyle.Regular, GraphicsUnit.Point));
			((NLegendTitle)(chartControl.Legends.GetAt(0).Header)).TextStyle.FontStyle = new NFontStyle(new System.Drawing.Font("Arial", 8, FontStyle.Regular, GraphicsUnit.Point));

			// There was a transparency issue when doing bar charts,
			// so this gets rid of that.  Perfectly fine here.
			chartControl.Legends.GetAt(0).FillStyle.SetTransparencyPercent(0);

			if (Is3D)
			{
				switch (Perspective3D)
				{
					case CHARTPERSPECTIVE3D_PERSPECTIVE:
						chart.Projection.SetPredefinedProjection(PredefinedProjection.DefaultPerspective);
						break;
					case CHARTPERSPECTIVE3D_PERSPECTIVEROTATED:
						chart.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveRotated);
						break;
					case CHARTPERSPECTIVE3D_PERSPECTIVETILTED:
						chart.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveTilted);
						break;
					case CHARTPERSPECTIVE3D_PERSPECTIVEHORIZONTALLEFT:
						chart.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveHorizontalLeft);
						break;
					default:
						chart.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveRotated);
						break;

				}
			}
			else
			{
				chart.Projection.SetPredefinedProjection(PredefinedProjection.Default);
			}

			float chartControlWidth = ChartDimensions.Width;
			float chartControlHeight = ChartDimensions.Height;

			// If this doesn't happen on line charts and above, charts get cut off
			if (chart.Projection.Type == ProjectionType.Parallel)
			{
				chartControl.Settings.RenderDevice = RenderDevice.GDI;
				double paddingWidth = 100;
				double paddingHeight = 40;
				// Bounds are percentages of the control. For example, at 480 px wide, 100*50/480
				// is about 10.4%, giving a left margin of about 10.4% and a plot width of about
				// 79.2%.
				double leftOver = paddingWidth * 50 / chartControlWidth;
				double heightOver = paddingHeight * 50 / chartControlHeight;
				chart.Bounds = new NRectangleF((float)leftOver,
					(float)heightOver,
					100 - ((float)leftOver * 2),
					100 - (float)heightOver * 2);
			}
			else
			{
				chartControl.Settings.RenderDevice = RenderDevice.OpenGL;
				double paddingWidth = 120;
				double paddingHeight = 50;
				double leftOver = paddingWidth * 50 / chartControlWidth;
				double heightOver = paddingHeight * 50 / chartControlHeight;
				chart.Bounds = new NRectangleF((float)leftOver,
					(float)heightOver,
					100 - ((float)leftOver * 2),
					100 - (float)heightOver * 2);
			}
			chart.BoundsMode = BoundsMode.Stretch;

			NAxis BaseAxis = chart.Axis(StandardAxis.PrimaryX);
			// Auto labels are off because FillChart adds one X label per data point itself.
			BaseAxis.DimensionScale.AutoLabels = false;
			BaseAxis.SetPredefinedTextLayout(PredefinedTextLayout.DiagonalDown45);
		}

		/// <summary>
		/// Used to set the way the data in the charts gets laebled - most typically years, months, dates, and days of the week.  Also has a response codes option.
		/// </summary>
		/// <param name="labelMode">The mode to use - default is the index the row was in.</param>
		public virtual void SetLabelMode(LabelModes labelMode, string formatString)
		{
			LabelMode = labelMode;
			LabelFormatString = formatString;
		}

		public string LabelFormatString = "";

		/// <summary>
		/// Picks the unit suffix (mode) and the divisor key (modeshort) from the largest value in
		/// the column. Values that fail to convert count as 0. It has no effect on templates other
		/// than the three listed.
		/// </summary>
		public void SetTemplate(DataTable data, string name, BarChartTemplate template)
		{
			if (template == BarChartTemplate.StandardDiskSize || template == BarChartTemplate.StandardDiskSizeShort || template == BarChartTemplate.StandardReduceNumbers)
			{
				//find max
				double max = 0;
				DataView dv = data.DefaultView;
				foreach (DataRowView row in dv)
				{
					double cValue = 0;
					try
					{
						cValue = Convert.ToDouble(row[name]);
					}
					catch
					{ }
					if (cValue > max)
					{
						max = cValue;
					}
				}
				if (template == BarChartTemplate.StandardDiskSize)
				{
					// The thresholds are twice the decimal unit, so a unit is chosen only when the
					// maximum is at least about 2 of that unit. For example, 1,500,000 bytes stays
					// in KB.
					if (max >= 2000000000)
					{
						mode = ResourceManager.GetGlobalResourceString("@GB_long");
						modeshort = "GB";
					}
					else if (max >= 2000000)
					{
						mode = ResourceManager.GetGlobalResourceString("@MB_long");
						modeshort = "MB";
					}
					else if (max >= 2000)
					{
						mode = ResourceManager.GetGlobalResourceString("@KB_long");
						modeshort = "KB";
					}
					else
					{
						// modeshort is left empty here, so the values are not scaled.
						mode = ResourceManager.GetGlobalResourceString("@Bytes");
					}
				}
				else if (template == BarChartTemplate.StandardDiskSizeShort)
				{
					if (max >= 2000000000)
					{
						mode = ResourceManager.GetGlobalResourceString("@GB");
						modeshort = "GB";
					}
					else if (max >= 2000000)
					{
						mode = ResourceManager.GetGlobalResourceString("@MB");
						modeshort = "MB";
					}
					else if (max >= 2000)
					{
						mode = ResourceManager.GetGlobalResourceString("@KB");
						modeshort = "KB";
					}
					else
					{
						mode = "";
					}
				}
				else
				{
					if (max >= 2000000000)
					{
						mode = ResourceManager.GetGlobalResourceString("@Billions");
						// The counts use their own keys, so FillChart divides by 1000-based
						// divisors here, not by 1024.
						modeshort = "Billions";
					}
					else if (max >= 2000000)
					{
						mode = ResourceManager.GetGlobalResourceString("@Millions");
						modeshort = "Millions";
					}
					else if (max >= 2000)
					{
						mode = ResourceManager.GetGlobalResourceString("@Thousands");
						modeshort = "Thousands";
					}
					else
					{
						mode = "";
					}
				}
			}
		}

		/// <summary>
		///  Fills in the chart with the specified data
		/// </summary>
		/// <param name="xColumn">The x ore-element that is used to place the data</param>
		/// <param name="yColumns">The y columns, which correspond to a bar series</param>
		/// <param name="yColumnNames">The y columns' English names</param>
		public virtual void FillChart(DataTable dt, string xColumn, string[] yColumns, string[] yColumnNames)
		{
			NChart chart = chartControl.Charts[0];
			NAxis BaseDimension = chart.Axis(StandardAxis.PrimaryX);

			int colorCounter = 0;

			// A single series is drawn with a shallow depth.
			if (yColumns.Length == 1)
			{
				chart.Depth = 7;
			}


			for (int i = 0; i < yColumns.Length; i++)
			{
				string yColumn = yColumns[i];
				NBarSeries series = (NBarSeries)chart.Series.Add(SeriesType.Bar);
				if (i < yColumnNames.Length)
				{
					series.Name = yColumnNames[i];
				}
				else
				{
					series.Name = yColumn;
				}
				if (mode != "")
				{
					series.Name = series.Name + " (" + mode + ")";
				}
				series.DataLabelStyle.Visible = false;

				// Setting the serie colors if they are set, or if not setting defaults
				Color serieColor = SeriesColors[colorCounter % SeriesColors.Length];

				if (Is3D == false)
				{
					// This assumes that it's only for bar charts, if this is called on a line chart, it will have little effect to put the black borders around as none are there already
					if (colorCounter > 0)
					{
						series.MultiBarMode = MultiBarMode.Clustered;
					}
					series.BorderStyle.Color = Color.Black;
					series.BorderStyle.Width = new NLength(1);
				}
				
				series.FillStyle = new NGradientFillStyle(GradientStyle.DiagonalUp, GradientVariant.Variant1, serieColor, Color.White);


				// Makes sure there aren't too many labels shown
				int counter = 0;
				int numberEverySeriesItemsToShow = 1;

				// Preset five, but with a bar chart size of smaller than 350 pixels wide, seems to only allow 3 items
				int maxItemCount = 5;

				if (((WebControl)chartControl).Width.Value < 350)
				{
					maxItemCount = 3;
				}

				if (dt.Rows.Count >= maxItemCount && LabelMode == LabelModes.Date)
				{
					// For example, with 20 rows and maxItemCount 5, every 5th row is labeled
					// (20/5+1), which gives 4 labels.
					numberEverySeriesItemsToShow = (dt.Rows.Count / maxItemCount) + 1;
				}

				// Now we fill in our actual data values
				foreach (DataRow row in dt.Rows)
				{
					counter++;
					// Outside Date mode, only the first 10 rows are plotted.
					if (counter > 10 && LabelMode != LabelModes.Date)
					{
						break;
					}
					double yValue = 0;
					try
					{
						yValue = Convert.ToDouble(row[yColumn], CultureInfo.InvariantCulture);
					}
					catch
					{ }
					// Negative values and values that cannot be converted are both plotted as 0.
					if (yValue < 0)
					{
						yValue = 0;
					}
					double divisor = 1;
					switch (modeshort)
					{
						case "KB":
							divisor = 1024;
							// The second argument carries the raw, unscaled value as the point's
							// text.
							series.AddDataPoint(new NDataPoint(yValue / divisor, row[yColumn].ToString()));
							break;
						case "MB":
							divisor = 1048576;
							series.AddDataPoint(new NDataPoint(yValue / divisor, row[yColumn].ToString()));
							break;
						case "GB":
							divisor = 1073741824;
							series.AddDataPoint(new NDataPoint(yValue / divisor, row[yColumn].ToString()));
							break;
						case "Thousands":
							divisor = 1000;
							series.AddDataPoint(new NDataPoint(yValue / divisor, row[yColumn].ToString()));
							break;
						case "Millions":
							divisor = 1000000;
							series.AddDataPoint(new NDataPoint(yValue / divisor, row[yColumn].ToString()));
							break;
						case "Billions":
							divisor = 1000000000;
							series.AddDataPoint(new NDataPoint(yValue / divisor, row[yColumn].ToString()));
							break;
						default:
							series.AddDataPoint(new NDataPoint(yValue, row[yColumn].ToString()));
							break;
					}

					// For some reason, it won't accept row["Date"], so we are forcing it.
					// Even because there's formatting stuff now going on, just the string value won't do.
					if ((counter - 1) % numberEverySeriesItemsToShow == 0)
					{
						// Unlabeled points still get an empty label so that labels stay aligned
						// with data point positions.
						BaseDimension.Labels.Add(GetAxisLabel(row, xColumn, counter));
					}
					else
					{
						// Labels are added again for every series, so with several y columns the
						// label list grows by the row count for each one.
						BaseDimension.Labels.Add("");
					}
				}
				colorCounter++;
			}
		}

		#endregion

		#region Private Fields
		/// <summary>
		/// render mode being used
		/// </summary>
		private string mode = "";
		private string modeshort = "";
		#endregion

		#region Public Fields

		public string Perspective3D = CHARTPERSPECTIVE3D_PERSPECTIVEROTATED;
		public bool Is3D = true;

		#endregion
		/// <summary>
		/// Gets the X label of the bar, used in determining what to show on the bottom of the chart
		/// </summary>
		/// <param name="row">The datarow to grab the info of</param>
		/// <param name="xColumn">The value type of the label</param>
		/// <param name="rowCounter">The index in the row we're on, used instead of other data when no X column is supplied</param>
		/// <returns>A string, representing the label</returns>
		public string GetAxisLabel(DataRow row, string xColumn, int rowCounter)
		{
			SetDaysOfWeek();
			switch (LabelMode)
			{
				case LabelModes.ResponseCodes:
					if (xColumn == "")
					{
						return rowCounter.ToString();
					}
					else
					{
						return ResourceManager.GetGlobalResourceStringNoReplaceIfNotPresent("@ResultCode_" + row[xColumn].ToString());
					}
				case LabelModes.Date:
					// Throws if the column value is not a DateTime, for example DBNull.
					return ((DateTime)row[xColumn]).ToString(LabelFormatString);
				case LabelModes.DayOfWeek:
					// Assumes no more than 7 rows, in order from Sunday. An eighth row throws an
					// out-of-range exception.
					return DaysOfWeek[rowCounter - 1];
				case LabelModes.Index:
					return rowCounter.ToString();
				case LabelModes.Value:
					if (xColumn == "")
					{
						return rowCounter.ToString();
					}
					string displayLabel = row[xColumn].ToString();
					return displayLabel;
			}
			// An unknown mode gives an empty label.
			return "";
		}

		/// <summary>
		/// Renders the chart to a temp folder, and returns a name to reference to that chart by.
		/// The chart can be obtained through TempResourceHandler.ashx?file={name}
		/// </summary>
		/// <param name="type">
		/// An enum specifying what type of file to render to.
		/// </param>
		/// <returns>
		/// The name of the file that was rendered.
		/// </returns>
		public virtual string RenderToTempFolder(RenderType type)
		{
			string name = GetRenderFilename(type);
			string filename = WebPath.PhysicalAppPath + @"App_Data\Temp\" + name;

			switch (type)
			{
				case RenderType.Gif:
				{
					chartControl.ImageExporter.SaveToFile(filename, new NSize(ChartDimensions), NResolution.ScreenResolution, new NGifImageFormat());
					break;
				}
				case RenderType.Jpeg:
				{
					chartControl.ImageExporter.SaveToFile(filename, new NSize(ChartDimensions), NResolution.ScreenResolution, new NJpegImageFormat());
					break;
				}
				case RenderType.Png:
				{
					chartControl.ImageExporter.SaveToFile(filename, new NSize(ChartDimensions), NResolution.ScreenResolution, new NPngImageFormat());
					break;
				}
				case RenderType.Svg:
				{
					// SVG export is forced to GDI with a flat projection. This overrides the 3D
					// setup on this control for any later renders.
					chartControl.Settings.RenderDevice = RenderDevice.GDI;
					// SVG doesn't support 3d, so we need to change it to default
					for (int i = 0; i < chartControl.Charts.Count; i++)
					{
						// We want to have it be 3d, but we don't want SVG to 3d
						chartControl.Charts[i].Projection.SetPredefinedProjection(PredefinedProjection.Default);
					}

					NSvgImageFormat svgImageFormat = new NSvgImageFormat();
					svgImageFormat.EmbedImagesInSvg = true;
					svgImageFormat.EmbeddedImageFormat = new NJpegImageFormat();
					svgImageFormat.EnableInteractivity = true;
					svgImageFormat.Attributes = new System.Collections.Hashtable();
					svgImageFormat.Attributes["enableZoomAndPanControls"] = "false";
					svgImageFormat.Attributes["preserveAspectRatio"] = "xMidYMid meet"; // set dimensions of chart to fit in browser window

					chartControl.ImageExporter.SaveToFile(filename, new NSize(ChartDimensions), NResolution.ScreenResolution, svgImageFormat);
					break;
				}
			}

			return name;
		}

		#region Private Methods

		/// <summary>
		/// Gets the render name, based on a guid and the type of image to save
		/// </summary>
		protected string GetRenderFilename(RenderType type)
		{
			string guid = Guid.NewGuid().ToString("N");
			switch (type)
			{
				case RenderType.Gif:
					return guid + ".gif";
				case RenderType.Jpeg:
					return guid + ".jpg";
				case RenderType.Png:
					return guid + ".png";
				case RenderType.Svg:
					// SVG output is named .svgz.
					return guid + ".svgz";
				default:
					return guid + ".jpg";
			}
		}
		#endregion
	}
}

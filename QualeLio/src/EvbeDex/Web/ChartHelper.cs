/*
 * Renders rows of a DataTable as pie, bar, area or line chart images, saves each image under a
 * folder of the web application, and returns the image's virtual path. Every generator first
 * throws on a null table and calls CleanImages, which deletes old chart files at most once per
 * hour. It then builds a GUID file name from the application root and OutputVirtualDir, configures
 * a Nevron chart control, and adds data points from the table's default view. An optional callback
 * can adjust the chart before the image is saved through Server.MapPath and the control is
 * disposed. All paths go through HttpContext.Current, so these methods need a live web request,
 * and the static folder name and last-clean time are shared by every call in the process.
 */
using System;
using System.Data;
using Nevron.Chart;
using Nevron.Chart.WebForm;
using Nevron.GraphicsCore;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Web.UI.WebControls;
using System.IO;

using EvbeDex.Common;

namespace EvbeDex.Web
{
	/// <summary>
	/// Chart helper class used to generate Nevron-based charts.
	/// </summary>
	public sealed class ChartHelper
	{
        /// <summary>
        /// Enumerator of the pie chart templates
        /// </summary>
        public enum PieChartTemplate { Standard };

        /// <summary>
        /// Enumerator of the bar chart templates
        /// </summary>
        public enum BarChartTemplate { Standard, Stacked, SideBySide, StandardDiskSize, StandardDiskSizeShort, StandardReduceNumbers };

        /// <summary>
        /// Enumerator of the bar line templates
        /// </summary>
        public enum LineChartTemplate { Standard, DateOnX };

        /// <summary>
        /// Enumerator of the area chart templates
        /// </summary>
        public enum AreaChartTemplate { Standard, DateOnX };

        /// <summary>
        /// Callback used to set custom chart properties
        /// </summary>
        public delegate void SetCustomChartProperties(NChartControl chartControl, NChart chart);


        /// <summary>
        /// The virtual directory that charts will dump to
        /// </summary>
        public static string OutputVirtualDir
        {
            get { return outputVirtualDir; }
            // The setter locks the string instance held before the assignment and then replaces
            // the reference. Both the paths built later and the folder that CleanImages scans use
            // the new value.
            set { lock (outputVirtualDir) { outputVirtualDir = value; } }
        }
        /// <summary>
        /// This folder name is relative to the application root. VR is put in front of it both for
        /// image paths and for the folder that CleanImages scans.
        /// </summary>
        private static string outputVirtualDir = "MailProcessing";
        /// <summary>
        /// Files whose last write is more than this many minutes old become candidates for deletion
        /// in CleanImages.
        /// </summary>
        private const int MINUTES_BEFORE_CHARTS_DELETED = 60;
        /// <summary>
        /// Starting at DateTime.MinValue makes the elapsed time huge, so the first CleanImages call
        /// in the process passes the one-hour check. After that the field holds the time of the
        /// last attempt.
        /// </summary>
        private static DateTime dateLastClean = DateTime.MinValue;
        /// <summary>
        /// The virtual root that output folders are based on
        /// </summary>
        private static string VR
        {
            get
            {
                // ApplicationPath is "/" for a root application or, for example, "/App" in a
                // virtual directory. The slash is appended so that concatenation gives
                // "/App/MailProcessing" and not "/AppMailProcessing".
                string virtualRoot = System.Web.HttpContext.Current.Request.ApplicationPath;
                if (!virtualRoot.EndsWith("/"))
                    virtualRoot += "/";

                return virtualRoot;
            }
        }

        /// <summary>
        /// A default width/ height for different sizes of charts
        /// </summary>
        public static System.Drawing.Size StandardSize
        {
            // A new 700 by 166 pixel Size is built on every read.
            get { return new Size(700, 166); }
        }

        /// <summary>
        /// Standard File Format for the charts.  Defaults to Jpg.  "png","gif" are also acceptable.
        /// </summary>
        public const string DefaultFormat = "jpg";

        /// <summary>
        /// Default html embed tag.  {0} is the imagelocation, {1} is the width and {2} is the height.
        /// </summary>
        public const string DefaultEmbedTag = "<img border=0 align=absmiddle width={1} height={2} src=\"{0}\">";

        /// <summary>
        /// Implemented to restrict instances of this class.  Use static methods and properties.
        /// </summary>
        private ChartHelper()
        {
        }

        #region Pie Charts
        /// <summary>
        /// Generate a pie chart based off of the parameters given- dt (datatable), and labelField and ValueField should be the names of the DataColumns with the respective data
        /// </summary>
        public static string GeneratePieChart(PieChartTemplate template, Size sz, DataTable dt, string labelField, string valueField, int itemsToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
		{
			// Only the table is checked here. Column names are only used when rows are indexed
			// further down.
			if (dt == null)
				throw new ArgumentNullException("dt");

            // A null or empty format falls back to "jpg". The same text becomes the file
            // extension, so it must be usable in a file name.
            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = DefaultFormat;

            // Cleanup runs before the new file is written and is throttled inside CleanImages, so
            // most calls return from it immediately.
            CleanImages();

            // The GUID makes every call produce a distinct name, for example
            // "/App/MailProcessing/<guid>.jpg". This virtual path is returned and is also mapped
            // to a physical path for saving.
            string imagelocation = VR + OutputVirtualDir + "/" + System.Guid.NewGuid().ToString() + "." + imageFormat;

            // Only the exported file outlives this method. The control is disposed in the finally
            // block once the image is written or an error occurs.
            NChartControl chartControl = new NChartControl();
                 
            // Create a standard frame style.
            NStandardFrameStyle frameStyle = new NStandardFrameStyle();
            // Set Operator 2003 frame style.
            frameStyle.SetPredefinedFrameStyle(PredefinedStandardFrame.Simple);

            // Set the new frame style as a frame style for the chart background.
            chartControl.BackgroundStyle.FrameStyle = frameStyle;
            // Both gradient colours are white, so the background is plain white inside the simple
            // frame.
            chartControl.BackgroundStyle.FillStyle = new NGradientFillStyle(GradientStyle.BackwardDiagonal, GradientVariant.Variant1, Color.White, Color.White);


            try
            {
                // Auto delete is switched off so the library does not remove files in this folder.
                // Old images are removed only by CleanImages.
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false;
                chartControl.Settings.SmoothingMode = SmoothingMode.AntiAlias;
                chartControl.Settings.EnableJittering = true;
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false; // to avoid file not found errors
                // Temporary files go to the same folder as the exported images, so CleanImages
                // also sees them.
                chartControl.ServerSettings.TemporaryFileSettings.VirtualTempDirectory = VR + OutputVirtualDir;
                
                // Clear browser values.
                chartControl.ServerSettings.BrowserResponseSettings.BrowserResponsePairs.Clear();

                // Remove the chart border
                chartControl.BorderWidth = 0;

                // Remove any existing charts- we are building a new one
                chartControl.Charts.Clear();

                // Create a 3D chart and set it to use Operator 2003 ligt model.
                // Add the chart to the panel deck of the chart control.
                NChart chart = new NPieChart();
                // Because the collection was just cleared, this pie chart is the only chart, and
                // it is the one handed to the callback.
                chartControl.Charts.Add(chart);

                // Set chart to fit the content panel
                chart.BoundsMode = BoundsMode.Fit; 

                // Set the bounds of the content panel to 85% percent of the chart
                // and center it in the panel deck2
                chart.Bounds = new NRectangleF(15, 10, 70, 80);

                // Use Operator 2003 ligt model.
                chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.Operator2003);

                // Create a pie series for the plot area.
                NPieSeries pieSeries = (NPieSeries)chart.Series.Add(SeriesType.Pie);

                // Show labels and values in the legend.
                pieSeries.Legend.Mode = SeriesLegendMode.LabelsAndValues;

                // Set style.
                pieSeries.PieStyle = PieStyle.Style1;

                // Set the border width and color of the pie.
                pieSeries.BorderStyle.Color = Color.Black;
                pieSeries.BorderStyle.Pattern = LinePattern.Solid;
                // Together with the black colour and solid pattern, each slice gets a one-unit
                // black outline.
                pieSeries.BorderStyle.Width = new NLength(1);

                // Slices should be labeled outside.
                pieSeries.LabelMode = PieLabelMode.Extended;
                // This assignment replaces the Style1 set earlier, so the slices are drawn
                // extruded.
                pieSeries.PieStyle = PieStyle.Extruded;

                // Customize the label format
                pieSeries.DataLabelStyle.Format = "<label> (<percent>)";

                // Customize the shadow appearance.
                pieSeries.ShadowStyle.Type = ShadowType.Soft;
                pieSeries.ShadowStyle.Color = Color.Gray;
                // The soft grey shadow is offset by one unit right and down.
                pieSeries.ShadowStyle.Offset = new NPointL(1, 1);

                // DefaultView is the table's own shared view, so the sort setting below stays on
                // it after this call. When the view's Sort is empty, ApplyDefaultSort orders rows
                // by the table's primary key if one exists.
                DataView dvList = dt.DefaultView;
                dvList.ApplyDefaultSort = true;

                int itemCount = 0;
                // The colour index is itemCount modulo 6 taken after the increment. The first row
                // gets index 1 (green), the sixth gets index 0 (blue) and the seventh is green
                // again.
                Color[] sliceColors = new Color[] { Color.Blue, Color.Green, Color.Yellow, Color.Purple, Color.Orange, Color.Red };
                foreach (System.Data.DataRowView row in dvList)
                {
                    itemCount++;
                    // Zero means plot every row, and a positive value plots only the first N rows
                    // in view order. With itemsToShow = 3 and five rows, rows 1 to 3 are added and
                    // rows 4 and 5 are still visited but skipped. A negative value adds no points.
                    if (itemCount <= itemsToShow || itemsToShow == 0)
                        pieSeries.AddDataPoint(new NDataPoint(Convert.ToDouble(row[valueField], System.Globalization.CultureInfo.InvariantCulture), row[labelField].ToString(), new NColorFillStyle(sliceColors[itemCount % sliceColors.Length])));
                }

                // The callback runs after the data is added and before export, so it can override
                // any setting made above.
                if (callbackSetProperties != null)
                    callbackSetProperties(chartControl, chart);

                // The format is lowercased before matching: "jpg" gives JPEG, "gif" gives GIF, and
                // any other text gives PNG. The file extension keeps the text exactly as passed,
                // for example "JPG" or "bmp".
                switch (imageFormat.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case DefaultFormat:
                        // In this method sz is used only for the exported image size. The
                        // control's Width and Height are not set.
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NJpegImageFormat());
                        break;
                    case "gif":
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NGifImageFormat());
                        break;
                    default:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NPngImageFormat());
                        break;
                }
            }
            finally
            {
                // Dispose also runs when building or saving fails. The exception still propagates
                // and no path is returned.
                chartControl.Dispose();
            }

            // The virtual path can be placed in DefaultEmbedTag as the image source.
            return imagelocation;
		}
		#endregion
		
		
        #region Bar Charts
        /// <summary>
        /// Generate a bar chart based off of the parameters given-, sz (the size), dt (datatable), and labelField should be the names of the DataColumn with the respective data, valueField (a concattenated string of field names)
        /// </summary>
        public static string GenerateBarChart(BarChartTemplate template, Size sz, DataTable dt, string labelField, string valueFields, int itemsToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
		{
			// The table is checked before the format default is applied, so a null table throws
			// even when the other arguments are valid.
			if (dt == null)
				throw new ArgumentNullException("dt");

            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = DefaultFormat;

			// valueFields is required because it is split into one bar series per name.
			if (valueFields == null)
				throw new ArgumentNullException("valueFields");


            string barValuesRaw = valueFields;
            // The comma-separated list is split without trimming. "Sent,Received" gives two
            // series, but "Sent, Received" looks up a column named " Received" with a leading
            // space.
            string[] barValues = barValuesRaw.Split(',');

            CleanImages();

            string imagelocation = VR + OutputVirtualDir + "/" + System.Guid.NewGuid().ToString() + "." + imageFormat; 
			
            NChartControl chartControl = new NChartControl();
                     
            NStandardFrameStyle frameStyle = new NStandardFrameStyle();
            frameStyle.SetPredefinedFrameStyle(PredefinedStandardFrame.Simple);
            chartControl.BackgroundStyle.FrameStyle = frameStyle;
            chartControl.BackgroundStyle.FillStyle = new NGradientFillStyle(GradientStyle.BackwardDiagonal, GradientVariant.Variant1, Color.White, Color.White);

			try 
			{
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false;
                chartControl.Settings.SmoothingMode = SmoothingMode.AntiAlias;
                chartControl.Settings.EnableJittering = true;
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false; // to avoid file not found errors
                chartControl.ServerSettings.TemporaryFileSettings.VirtualTempDirectory = VR + OutputVirtualDir;
                chartControl.ServerSettings.BrowserResponseSettings.BrowserResponsePairs.Clear();

                // The control size is set in pixels from sz, and the same size is passed to the
                // exporter below.
                chartControl.Width = Unit.Pixel(sz.Width);
                chartControl.Height = Unit.Pixel(sz.Height);

                // Remove the chart border
                chartControl.BorderWidth = Unit.Pixel(0);

                // This method uses the chart that a new control already holds in Charts[0], while
                // the pie method clears the collection and adds its own chart.
                NChart chart = chartControl.Charts[0];
                chart.BoundsMode = BoundsMode.Stretch;  // // Set chart to fill the content panel
                // Location is 15% from the left and top of the parent, and the size below is 80%
                // wide and 70% high.
                chart.Location = new NPointL(new NLength(15, NRelativeUnit.ParentPercentage), new NLength(15, NRelativeUnit.ParentPercentage)); 
                chart.Size = new NSizeL(new NLength(80, NRelativeUnit.ParentPercentage), new NLength(70, NRelativeUnit.ParentPercentage)); 
                chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.Operator2003);

                // Automatic labels are turned off and cleared so that the X axis shows only the
                // row labels added while the first series is filled.
                chart.Axis (StandardAxis.XBottom) .DimensionScale.AutoLabels = false;
                chart.Axis(StandardAxis.XBottom).Labels.Clear();

                // The test counts every row in the table, not just the rows kept by itemsToShow.
                // With five or more rows, labels are staggered and the bounds are reset to 70 by
                // 75 percent.
                if (dt.Rows.Count >= 5)
                {
                    chart.Axis (StandardAxis.XBottom) .StaggerTexts = true; 
                    chart.Bounds = new NRectangleF(15, 10, 70, 75);
                }


                // Here itemCount counts series, one per value field, not rows. It drives the
                // stacking rule and the colour choice.
                int itemCount = 0; 
                foreach(string singlebarfield in barValues)
                {
                    itemCount++;
                    NBarSeries barSeries = (NBarSeries)chart.Series.Add(SeriesType.Bar);

                    // Underscores become spaces only in the display name. The column is still read
                    // by its original name.
                    barSeries.Name = singlebarfield.Replace("_", " ");

                    barSeries.BarShape = BarShape.Cylindrical;
                    barSeries.Legend.Mode = SeriesLegendMode.LabelsAndValues;
                    barSeries.MultiBarMode = MultiBarMode.Series;
                    barSeries.DataLabelStyle.Format = "<value>";
                    barSeries.ShadowStyle.Type = ShadowType.Soft;
                    barSeries.ShadowStyle.Color = Color.Gray;
                    barSeries.ShadowStyle.Offset = new NPointL(1, 1);

                    // In the Stacked template the first series keeps MultiBarMode.Series as the
                    // base, and each later one is stacked on it. For "A,B,C", B and C are stacked
                    // on A.
                    if (template == BarChartTemplate.Stacked)
                    {
                        if (itemCount > 1)
                            barSeries.MultiBarMode = MultiBarMode.Stacked;

                        barSeries.Legend.Mode = SeriesLegendMode.Series;
                        // The control-level legend mode is set again on every series. The result
                        // is the same as setting it once.
                        chartControl.Legends.GetAt(0).Mode = LegendMode.Series;
                        barSeries.DataLabelStyle.Visible = false;
                    }
                    else if (template == BarChartTemplate.SideBySide)
                    {
                        // In the SideBySide template the first series is the base, and each later
                        // series is placed beside it.
                        if (itemCount > 1)
                            barSeries.MultiBarMode = MultiBarMode.Side;

                        barSeries.Legend.Mode = SeriesLegendMode.Series;
                        chartControl.Legends.GetAt(0).Mode = LegendMode.Series;

                        barSeries.DataLabelStyle.Visible = false;   
                    }

                    barSeries.BarEdgePercent = 15;
                    barSeries.BarShape = BarShape.Cylindrical;
                    barSeries.DepthPercent = 50;
                    barSeries.GapPercent = 0;
                    barSeries.WidthPercent = 40;

                    // Every template except Stacked and SideBySide leaves every series in Series
                    // mode.
                    if (template != BarChartTemplate.Stacked && template != BarChartTemplate.SideBySide)
                        barSeries.MultiBarMode = MultiBarMode.Series;

                    // The colour cycles with the series count: the first series is pale yellow
                    // (1), the second pink (2), the third red (0), and the fourth starts over at
                    // yellow.
                    switch (itemCount % 3)
                    {
                        case 1:
                            barSeries.FillStyle = new NGradientFillStyle(GradientStyle.StartCenter, GradientVariant.Variant0, Color.White, Color.FromArgb(255, 255, 128));
                            break;
                        case 2:
                            barSeries.FillStyle = new NGradientFillStyle(GradientStyle.StartCenter, GradientVariant.Variant0, Color.White, Color.FromArgb(255, 128, 255));
                            break;
                        case 0:
                            barSeries.FillStyle = new NGradientFillStyle(GradientStyle.StartCenter, GradientVariant.Variant0, Color.White, Color.Red);
                            break;
                    }

                    // The depth axis and wall settings are repeated for every series, and
                    // repeating them has no further effect.
                    chart.Axis(StandardAxis.Depth).Visible = false;

                    chart.Walls.GetWall(ChartWallType.Left).Width = 0;
                    chart.Walls.GetWall(ChartWallType.Back).Width = 0;
                    barSeries.InflateMargins = true;

                    // This method does not set ApplyDefaultSort, so rows come in whatever order
                    // the shared default view currently has.
                    DataView dvList = dt.DefaultView;
                    string axisTitle="";
                    string sizeDesignator="";

                    // The three scaling templates first scan every row of the current series for
                    // its maximum, including rows that itemsToShow will later skip. Each series
                    // therefore picks its own unit.
                    if((template == BarChartTemplate.StandardDiskSize ||  template == BarChartTemplate.StandardDiskSizeShort || template == BarChartTemplate.StandardReduceNumbers) )
                    {
                        // Handles larger drives over 2GB
                        double maxToCheck = 0;
                        foreach(System.Data.DataRowView row in dvList)
                        {
                            // A DBNull or non-numeric cell throws here, before any point is added
                            // for this series.
                            double currentValue = System.Convert.ToDouble(row[singlebarfield], System.Globalization.CultureInfo.InvariantCulture);
                            if (currentValue > maxToCheck)
                                maxToCheck = currentValue; 
                        }

                        if (template == BarChartTemplate.StandardDiskSize)
                        {
                            // The thresholds are decimal, but the divisors used below are powers
                            // of 1024. A maximum of 3,000,000 selects MB, and a value of 3,000,000
                            // is plotted as about 2.86.
                            if (maxToCheck >= 2000000000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@GB_long");
                                sizeDesignator = "GB";
                            }
                            else if (maxToCheck >= 2000000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@MB_long");
                                sizeDesignator = "MB";
                            }
                            else if (maxToCheck >= 2000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@KB_long");
                                sizeDesignator = "KB";
                            }
                            else
                            {
                                // Below 2000 no designator is set, so values are plotted unscaled
                                // under the bytes title.
                                axisTitle = ResourceManager.GetGlobalResourceString("@Bytes");
                            }
                        }
                        else if (template == BarChartTemplate.StandardDiskSizeShort)
                        {
                            if (maxToCheck >= 2000000000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@GB");
                                sizeDesignator = "GB";
                            }
                            else if (maxToCheck >= 2000000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@MB");
                                sizeDesignator = "MB";
                            }
                            else if (maxToCheck >= 2000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@KB");
                                sizeDesignator = "KB";
                            }
                            else
                            {
                                // Below 2000 the short template leaves both the title and the
                                // designator empty, so values are plotted unscaled with no title.
                                axisTitle = "";
                            }
                        }
                        else
                        {
                            // The ReduceNumbers template uses its own designators, so values are
                            // divided by powers of 1000 to match the thousands, millions or
                            // billions axis title.
                            if (maxToCheck >= 2000000000)
                            {
                                // A maximum of 5,000,000,000 selects Billions, so a cell holding
                                // 5,000,000,000 is plotted as 5.
                                axisTitle = ResourceManager.GetGlobalResourceString("@Billions");
                                sizeDesignator = "Billions";
                            }
                            else if (maxToCheck >= 2000000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@Millions");
                                sizeDesignator = "Millions";
                            }
                            else if (maxToCheck >= 2000)
                            {
                                axisTitle = ResourceManager.GetGlobalResourceString("@Thousands");
                                sizeDesignator = "Thousands";
                            }
                            else
                            {
                                axisTitle = "";
                            }
                        }

                        // The Y axis title is set once per series, so with several value fields
                        // the last series' unit names the axis.
                        chart.Axis(StandardAxis.YLeft).Title = axisTitle;
                    }
                                        

                    // This counter restarts for every series, so each series takes the same first
                    // N rows.
                    int iErrorSafe = 0;
                    foreach (System.Data.DataRowView row in dvList)
                    {
                        iErrorSafe++;
                        if (iErrorSafe <= itemsToShow || itemsToShow == 0)
                        {
                            // Axis labels are added only while the first series is filled, giving
                            // one label per plotted row.
                            if (itemCount == 1)
                                chart.Axis(StandardAxis.XBottom).Labels.Add(row[labelField].ToString());

                            double tempValue = Convert.ToDouble(row[singlebarfield], System.Globalization.CultureInfo.InvariantCulture);


                            // The Standard, Stacked and SideBySide templates never set a
                            // designator, so they always take the default branch and plot raw
                            // values.
                            switch (sizeDesignator)
                            {
                                case "KB":
                                    barSeries.AddDataPoint(new NDataPoint(tempValue / 1024.0, row[labelField].ToString()));
                                    break;
                                case "MB":
                                    barSeries.AddDataPoint(new NDataPoint(tempValue / (1024.0 * 1024.0), row[labelField].ToString()));
                                    break;
                                case "GB":
                                    barSeries.AddDataPoint(new NDataPoint(tempValue / (1024.0 * 1024.0 * 1024.0), row[labelField].ToString()));
                                    break;
                                case "Thousands":
                                    barSeries.AddDataPoint(new NDataPoint(tempValue / 1000.0, row[labelField].ToString()));
                                    break;
                                case "Millions":
                                    barSeries.AddDataPoint(new NDataPoint(tempValue / 1000000.0, row[labelField].ToString()));
                                    break;
                                case "Billions":
                                    barSeries.AddDataPoint(new NDataPoint(tempValue / 1000000000.0, row[labelField].ToString()));
                                    break;
                                default:
                                    barSeries.AddDataPoint(new NDataPoint(tempValue, row[labelField].ToString()));
                                    break;
                            }
                        }
                    }
                }

                // The callback gets Charts[0] after every series is filled.
                if (callbackSetProperties != null)
                    callbackSetProperties(chartControl, chart);

                // Format handling matches the pie method: jpg, gif, and PNG for anything else.
                switch (imageFormat.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case DefaultFormat:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NJpegImageFormat());
                        break;
                    case "gif":
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NGifImageFormat());
                        break;
                    default:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NPngImageFormat());
                        break;
                }
			}
			finally 
			{
				// The control is released even when a conversion or save throws.
				chartControl.Dispose();
			}
            return imagelocation;
		}

        #endregion

        #region Area Charts


        /// <summary>
        /// Generate an area chart based off of the parameters given-, dt (datatable), labelField, valueField, fieldXColumn, fieldYColumn should be the names of the DataColumns with the respective data
        /// </summary>
        public static string GenerateAreaChart(AreaChartTemplate template, Size sz, DataTable dt, string labelField, string fieldXColumn, string fieldYColumn, int numberToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
        {
            if (dt == null)
                throw new ArgumentNullException("dt");

            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = DefaultFormat;

            CleanImages();

            string imagelocation = VR + OutputVirtualDir + "/" + System.Guid.NewGuid().ToString() + "." + imageFormat;

            NChartControl chartControl = new NChartControl();

            // A flat light grey fill is used, and no frame style is applied in this method.
            chartControl.BackgroundStyle.FillStyle = new NColorFillStyle(Color.FromArgb(243, 243, 243));

            chartControl.Width = Unit.Pixel(sz.Width);
            chartControl.Height = Unit.Pixel(sz.Height);

            try
            {
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false;
                chartControl.Settings.SmoothingMode = SmoothingMode.AntiAlias;
                chartControl.Settings.EnableJittering = true;
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false; // to avoid file not found errors
                chartControl.ServerSettings.TemporaryFileSettings.VirtualTempDirectory = VR + OutputVirtualDir;

                chartControl.ServerSettings.BrowserResponseSettings.BrowserResponsePairs.Clear();
                chartControl.BorderWidth = new Unit(0);

                NChart chart = chartControl.Charts[0];
                chart.BoundsMode = BoundsMode.Stretch;  // // Set chart to fill the content panel
                // The plot area takes 70 by 70 percent of the control, offset 15 from the left and
                // 10 from the top.
                chart.Bounds = new NRectangleF(15, 10, 70, 70);
                chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.Operator2003);

                // Only one area series is created, so the chart shows a single Y column.
                NAreaSeries areaSeries = (NAreaSeries)chart.Series.Add(SeriesType.Area);
                areaSeries.Legend.Mode = SeriesLegendMode.LabelsAndValues;
                areaSeries.MultiAreaMode = MultiAreaMode.Series;
                areaSeries.DataLabelStyle.Format = "<value>";
                areaSeries.DepthPercent = 50;
                areaSeries.MultiAreaMode = MultiAreaMode.Series;
                areaSeries.FillStyle = new NGradientFillStyle(GradientStyle.StartCenter, GradientVariant.Variant0, Color.White, Color.FromArgb(255, 255, 128));
                chart.Axis(StandardAxis.Depth).Visible = false;

                chart.Walls.GetWall(ChartWallType.Left).Width = 0;
                chart.Walls.GetWall(ChartWallType.Back).Width = 0;
                // Margins are not inflated here, unlike in the bar and line charts.
                areaSeries.InflateMargins = false;

                switch (template)
                {
                    // For DateOnX the X axis becomes a date-time scale with rotated labels and at
                    // most five day-based ticks. UseXValues makes the X column set the point
                    // positions.
                    case AreaChartTemplate.DateOnX:
                        chart.Axis(StandardAxis.XBottom).SetPredefinedTextLayout(PredefinedTextLayout.HorizontalRotated);
                        chart.Axis(StandardAxis.XBottom).ScaleMode = AxisScaleMode.DateTime;
                        chart.Axis(StandardAxis.XBottom).ValueFormatter = new NDateTimeValueFormatter();
                        chart.Axis(StandardAxis.XBottom).DateTimeScale.MajorTickMode = MajorTickModeDateTime.Day;
                        chart.Axis(StandardAxis.XBottom).DateTimeScale.MaxTickCount = 5;
                        areaSeries.UseXValues = true;

                        break;
                    // Standard keeps the chart's default axis settings.
                    case AreaChartTemplate.Standard:
                        break;
                }

                DataView dvList = dt.DefaultView;
                // Rows are ordered by the primary key when the view's Sort is empty, which gives
                // the area a stable left-to-right order.
                dvList.ApplyDefaultSort = true;

                int iErrorSafe = 0;
                foreach (System.Data.DataRowView row in dvList)
                {
                    iErrorSafe++;
                    // Zero plots every row, and a positive value keeps only the first numberToShow
                    // rows.
                    if (iErrorSafe <= numberToShow || numberToShow == 0)
                    {
                        switch (template)
                        {
                            case AreaChartTemplate.DateOnX:
                                // The Y column is passed first and the X column second. DateOnX
                                // passes no label, so labelField is not read in this case.
                                areaSeries.AddDataPoint(new NDataPoint(Convert.ToDouble(row[fieldYColumn], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(row[fieldXColumn], System.Globalization.CultureInfo.InvariantCulture)));
                                break;
                            default:
                                // The Standard template also attaches the text of labelField to
                                // each point.
                                areaSeries.AddDataPoint(new NDataPoint(Convert.ToDouble(row[fieldYColumn], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(row[fieldXColumn], System.Globalization.CultureInfo.InvariantCulture), row[labelField].ToString()));
                                break;
                        }
                    }
                }

                if (callbackSetProperties != null)
                    callbackSetProperties(chartControl, chart);

                // Only JPEG and PNG are handled here, so "gif" produces PNG data in a file with a
                // .gif extension.
                switch (imageFormat.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case DefaultFormat:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NJpegImageFormat());
                        break;
                    default:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NPngImageFormat());
                        break;
                }
            }
            finally
            {
                // Disposal runs whether or not the save succeeded.
                chartControl.Dispose();
            }
            return imagelocation;
        }
        #endregion 

        #region Line Charts

        /// <summary>
        /// Generate a line chart based off of the parameters given-, dt (datatable), labelField, valueField, fieldXColumn, fieldYColumns should be the names of the DataColumns with the respective data
        /// </summary>
        public static string GenerateLineChart(LineChartTemplate template, Size sz, DataTable dt, string labelField, string fieldXColumn, string fieldYColumns, int itemsToShow, SetCustomChartProperties callbackSetProperties, string imageFormat)
        {
            if (dt == null)
                throw new ArgumentNullException("dt");

            if (imageFormat == null || imageFormat.Length == 0)
                imageFormat = DefaultFormat;

            // The X column is required because every point reads it, in both templates.
            if (fieldXColumn == null)
                throw new ArgumentNullException("fieldXColumn");

            if (fieldYColumns == null)
                throw new ArgumentNullException("fieldYColumns");


            string lineValuesRaw = fieldYColumns;
            // As in the bar chart, names are split on commas without trimming, and each name
            // becomes one line series.
            string[] lineValues = lineValuesRaw.Split(',');

            CleanImages();

            string imagelocation = VR + OutputVirtualDir + "/" + System.Guid.NewGuid().ToString() + "." + imageFormat;

            NChartControl chartControl = new NChartControl();

            chartControl.BackgroundStyle.FillStyle = new NColorFillStyle(Color.FromArgb(243, 243, 243));
            chartControl.Width = Unit.Pixel(sz.Width);
            chartControl.Height = Unit.Pixel(sz.Height);
            chartControl.BorderWidth = new Unit(0);
            // The border is removed both by zero width and by BorderStyle.None.
            chartControl.BorderStyle = BorderStyle.None;

            try
            {
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false;
                chartControl.Settings.SmoothingMode = SmoothingMode.AntiAlias;
                chartControl.Settings.EnableJittering = true;
                chartControl.ServerSettings.TemporaryFileSettings.EnableAutoDelete = false; // to avoid file not found errors
                chartControl.ServerSettings.TemporaryFileSettings.VirtualTempDirectory = VR + OutputVirtualDir;
                chartControl.ServerSettings.BrowserResponseSettings.BrowserResponsePairs.Clear();


                NChart chart = chartControl.Charts[0];
                chart.BoundsMode = BoundsMode.Stretch;  // // Set chart to fill the content panel
                chart.Bounds = new NRectangleF(15, 10, 70, 80);
                chart.LightModel.SetPredefinedLightModel(PredefinedLightModel.Operator2003);
                chart.Axis(StandardAxis.XBottom).DimensionScale.AutoLabels = false;
                chart.Axis(StandardAxis.XBottom).Labels.Clear();

                // Staggered labels are used only with the Standard template and five or more table
                // rows. The date axis of DateOnX is left unstaggered.
                if (dt.Rows.Count >= 5)
                {
                    if (template == LineChartTemplate.Standard)
                        chart.Axis(StandardAxis.XBottom).StaggerTexts = true;
                    else
                        chart.Axis(StandardAxis.XBottom).StaggerTexts = false;

                    chart.Bounds = new NRectangleF(15, 10, 70, 75);
                }

                int itemCount = 0;
                foreach (string singlelinefield in lineValues)
                {
                    itemCount++;
                    // Each Y column gets its own line series, named with its underscores turned
                    // into spaces.
                    NLineSeries lineSeries = (NLineSeries)chart.Series.Add(SeriesType.Line);

                    lineSeries.Name = singlelinefield.Replace("_", " ");

                    lineSeries.LineSegmentShape = LineSegmentShape.Cylindrical;
                    lineSeries.Legend.Mode = SeriesLegendMode.Series;
                    lineSeries.DataLabelStyle.Format = "<value>";

                    switch (template)
                    {
                        case LineChartTemplate.Standard:
                            // Both templates show a per-series legend and hide data labels. Only
                            // DateOnX changes the X axis.
                            chartControl.Legends.GetAt(0).Mode = LegendMode.Series;
                            lineSeries.DataLabelStyle.Visible = false;
                            break;
                        case LineChartTemplate.DateOnX:
                            // The date-axis settings are reapplied for each series. They hold one
                            // value for the whole axis, so repeating them changes nothing.
                            chart.Axis(StandardAxis.XBottom).ScaleMode = AxisScaleMode.DateTime;
                            chart.Axis(StandardAxis.XBottom).ValueFormatter = new NDateTimeValueFormatter();
                            chart.Axis(StandardAxis.XBottom).DateTimeScale.MajorTickMode = MajorTickModeDateTime.Day;
                            chart.Axis(StandardAxis.XBottom).DateTimeScale.MaxTickCount = 5;
                            lineSeries.UseXValues = true; // display time on x axis rather than the internal date index number
                            chartControl.Legends.GetAt(0).Mode = LegendMode.Series;
                            lineSeries.DataLabelStyle.Visible = false;
                            break;
                    }
                    lineSeries.DepthPercent = 50;
                    chart.Axis(StandardAxis.Depth).Visible = false;

                    chart.Walls.GetWall(ChartWallType.Left).Width = 0;
                    chart.Walls.GetWall(ChartWallType.Back).Width = 0;
                    lineSeries.InflateMargins = true;

                    DataView dvList = dt.DefaultView;
                    // Setting ApplyDefaultSort on every series pass keeps the rows of all series
                    // in the same order.
                    dvList.ApplyDefaultSort = true;

                    int iErrorSafe = 0;
                    foreach (System.Data.DataRowView row in dvList)
                    {
                        iErrorSafe++;
                        // Zero plots every row, and a positive value keeps only the first
                        // itemsToShow rows for each series.
                        if (iErrorSafe <= itemsToShow || itemsToShow == 0)
                        {
                            // Category labels are added only for the Standard template and only
                            // while the first series is filled, giving one label per row.
                            if (itemCount == 1 && template == LineChartTemplate.Standard)
                                chart.Axis(StandardAxis.XBottom).Labels.Add(row[labelField].ToString());
                            // The X value is converted with the invariant culture. Text values
                            // must therefore be numeric text such as "39448.5", with a dot as the
                            // decimal mark.
                            if (template == LineChartTemplate.DateOnX)
                                lineSeries.AddDataPoint(new NDataPoint(Convert.ToDouble(row[singlelinefield], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(row[fieldXColumn], System.Globalization.CultureInfo.InvariantCulture)));
                            else
                                lineSeries.AddDataPoint(new NDataPoint(Convert.ToDouble(row[singlelinefield], System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(row[fieldXColumn], System.Globalization.CultureInfo.InvariantCulture), row[labelField].ToString()));
                        }
                    }
                }

                // The callback sees every line series before the image is saved.
                if (callbackSetProperties != null)
                    callbackSetProperties(chartControl, chart);

                // "gif" is not a separate case here, so it produces PNG data under a .gif
                // extension.
                switch (imageFormat.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case DefaultFormat:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NJpegImageFormat());
                        break;
                    default:
                        chartControl.ImageExporter.SaveToFile(System.Web.HttpContext.Current.Server.MapPath(imagelocation), new NSize(sz), NResolution.ScreenResolution, new NPngImageFormat());
                        break;
                }
            }
            finally
            {
                chartControl.Dispose();
            }
            return imagelocation;
        }
        #endregion



        /// <summary>
        /// Clean up (delete) old images in this folder
        /// </summary>
        static void CleanImages()
        {
            // The elapsed time uses local DateTime.Now, the same clock that sets dateLastClean.
            TimeSpan ts = DateTime.Now.Subtract(dateLastClean);
            // Cleanup runs at most once per hour per process. The timestamp is set before the
            // work, so an attempt that fails still waits an hour before the next try.
            if (ts.TotalHours >= 1)
            {
                dateLastClean = DateTime.Now;
                try
                {
                    // The folder is resolved through Server.MapPath, so cleanup also needs a
                    // current HTTP context.
                    DirectoryInfo outputDirectory = new DirectoryInfo(System.Web.HttpContext.Current.Server.MapPath(VR + OutputVirtualDir));
                    FileInfo[] fileInfos = outputDirectory.GetFiles();
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        TimeSpan ts2 = DateTime.Now.Subtract(fileInfo.LastWriteTime);
                        // A file is deleted only if it is not "aboutthisfolder.txt" (compared
                        // without case), was last written more than 60 minutes ago, and has a name
                        // of 40 characters (GUID plus a three-letter extension) or 43 characters
                        // (the library's temp-name pattern). Files of any other length are kept
                        // whatever their age.
                        if (String.Compare(fileInfo.Name, "aboutthisfolder.txt", true, System.Globalization.CultureInfo.InvariantCulture) != 0 && (ts2.TotalMinutes > MINUTES_BEFORE_CHARTS_DELETED))
                        {
                            // Only clean up the files that were generated here.
                            if (fileInfo.Name.Length == "6dc29266-1556-4d98-933d-d6a2cccf6f51.png".Length || fileInfo.Name.Length == "NChart_0a34608e227d49509354e37bd4c1501e.png".Length)
                            {
                                try
                                {
                                    // A failed delete is swallowed for that file only, and the
                                    // loop goes on to the next one.
                                    fileInfo.Delete(); //only delete it if it is old
                                } catch
                                {
                                    // if an exception happens (like the file being in use), just skip the file
                                }
                            }
                        }
                    }
                }
                catch { } //spam filter might be in use right now, so we cannot delete the file.  no big deal.
            }
        }
    }
}

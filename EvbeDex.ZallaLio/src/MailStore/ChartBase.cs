/*
 * Builds a bar chart on a Nevron web chart control from DataTable columns and saves it as an image
 * file in a Temp folder under DataManager.mailRootPath. Callers set the public fields, call
 * SetLabelMode and SetTemplate, then call SetupChartObject, FillChart and RenderToTempFolder in
 * that order, and finish with CleanUp. SetTemplate scans a column for its largest value and stores
 * a unit in the private mode and modeshort fields. FillChart then uses those fields to rename and
 * scale each series. GetAxisLabel turns each row into an x-axis label according to LabelMode, and
 * uses a weekday table that is built once and then cached.
 */
using System;
using Nevron.Chart;
using Nevron.Chart.WebForm;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;
using Nevron.GraphicsCore;
using Nevron.Utility;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections;
using System.Globalization;


namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Chart base used to setup all charts
    /// </summary>
    public class ChartBase
    {
        /// <summary>
        /// Nevron license key
        /// </summary>
        public const string NEVRON_LICENSE_KEY = "YOUR-NEVRON-LICENSE-KEY";

        /// <summary>
        /// 3d perspective option
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVE = "P";
        /// <summary>
        /// 3d perspective option
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVEROTATED = "PR";
        /// <summary>
        /// 3d perspective option
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVEHORIZONTALLEFT = "PHL";
        /// <summary>
        /// 3d perspective option
        /// </summary>
        public const string CHARTPERSPECTIVE3D_PERSPECTIVETILTED = "PT";

        /// <summary>
        /// jpeg render mode
        /// </summary>
        public const string CHARTRENDERMETHOD_JPEG = "JPEG";
        /// <summary>
        /// svg render mode
        /// </summary>
        public const string CHARTRENDERMETHOD_SVG = "SVG";
        /// <summary>
        /// png render mode
        /// </summary>
        public const string CHARTRENDERMETHOD_PNG = "PNG";

        /// <summary>
        /// chart dimensions
        /// </summary>
        public Size ChartDimensions = new Size(480, 200);

        /// <summary>
        /// label modes to use
        /// </summary>
        public enum LabelModes
        {
            /// <summary>
            /// Indexed label
            /// </summary>
            Index = 0,
            /// <summary>
            /// Value label
            /// </summary>
            Value = 1,
            /// <summary>
            /// Date label
            /// </summary>
            Date = 2,
            /// <summary>
            /// Day of week label
            /// </summary>
            DayOfWeek = 3,
            /// <summary>
            /// Response code label
            /// </summary>
            ResponseCodes = 4
        }
        /// <summary>
        /// Chart Control
        /// </summary>
        protected NChartControl chartControl = new NChartControl();
        /// <summary>
        /// Label mode being used to display the chart
        /// </summary>
        public LabelModes LabelMode;
        /// <summary>
        /// Colors used for each series
        /// </summary>
        public Color[] SeriesColors = new Color[0];
        /// <summary>
        /// Used only to pick random default series colors in SetupChartObject. Next(255) returns 0
        /// to 254, so no channel reaches 255.
        /// </summary>
        private Random r = new Random();
        /// <summary>
        /// 3d perspective to use
        /// </summary>
        public string Perspective3D = CHARTPERSPECTIVE3D_PERSPECTIVEROTATED;

        /// <summary>
        /// Determins if the chart should be three dimensional
        /// </summary>
        public bool Is3D = true;
        /// <summary>
        /// Unit text set by SetTemplate and appended to series names in FillChart, for example "
        /// (MB)". When it is empty, names stay unchanged.
        /// </summary>
        private string mode = "";
        /// <summary>
        /// Short unit code that FillChart switches on to divide values by 1024, 1048576 or
        /// 1073741824. Any other value, including empty, leaves values unscaled.
        /// </summary>
        private string modeshort = "";
        /// <summary>
        /// Format string to use for chart labels
        /// </summary>
        public string LabelFormatString = "";
        /// <summary>
        /// Seven weekday labels, Sunday first. Filled on first use by SetDaysOfWeek and never
        /// rebuilt afterwards.
        /// </summary>
        private string[] DaysOfWeek;
        /// <summary>
        /// Chart base Constructor
        /// </summary>
        public ChartBase()
        {
            // Apply license
            NLicense license = new NLicense(NEVRON_LICENSE_KEY);
            NLicenseManager.Instance.SetLicense(license);
            NLicenseManager.Instance.LockLicense = true;
        }

        /// <summary>
        /// Chart Base Constructor
        /// </summary>
        /// <param name="is3D">Whether the chart should be 3d or 2d</param>
        public ChartBase(bool is3D)
        {
            // Apply license
            NLicense license = new NLicense(NEVRON_LICENSE_KEY);
            NLicenseManager.Instance.SetLicense(license);
            NLicenseManager.Instance.LockLicense = true;
            // Assigned after the license is applied. It only overrides the default of true, and
            // SetupChartObject and FillChart read it later.
            Is3D = is3D;
        }

        /// <summary>
        /// Disposes of the chart control
        /// </summary>
        public virtual void CleanUp()
        {
            // Releases the control. No other method of this instance should be called afterwards,
            // because all of them use chartControl.
            chartControl.Dispose();
        }

        /// <summary>
        /// Sets up the chart object with nevron configuration and standard settings used for ZallaLio
        /// </summary>
        public virtual void SetupChartObject()
        {
            // Default colors if none given
            if (SeriesColors.Length == 0)
            {
                // Runs only when the caller supplied no colors, giving four random colors.
                // FillChart indexes this array by series number, so it must have at least one
                // entry per y column.
                SeriesColors = new Color[4] { Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)), Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)), Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)), Color.FromArgb(r.Next(255), r.Next(255), r.Next(255)) };
            }

            // Setting up chart control
            chartControl.Settings.RenderDevice = RenderDevice.GDIPlus;
            chartControl.BackColor = Color.FromArgb(255, 255, 255);
            chartControl.Font.Bold = false;
            chartControl.Font.Italic = false;
            chartControl.Font.Name = "Arial";
            // Base control font is 9 pixels. The axis and legend text below override this with
            // 8-point Arial.
            chartControl.Font.Size = new FontUnit(new Unit(9, UnitType.Pixel));
            chartControl.Font.Underline = false;
            chartControl.Font.Strikeout = false;
            // FillChart reads this width back to decide how many date labels fit, so
            // SetupChartObject must run before FillChart.
            chartControl.Width = new Unit((double)ChartDimensions.Width, UnitType.Pixel);
            chartControl.Height = new Unit((double)ChartDimensions.Height, UnitType.Pixel);

            // setup background frame style
            NStandardFrameStyle frameStyle1 = new NStandardFrameStyle();
            // Frame borders are made zero width and white, with no bevels, so the chart blends
            // into the white background set above.
            frameStyle1.SetPredefinedFrameStyle(PredefinedStandardFrame.Style0);
            frameStyle1.OuterBorderWidth = new NLength(0);
            frameStyle1.OuterBorderColor = Color.White;
            frameStyle1.InnerBorderColor = Color.White;
            frameStyle1.OuterBevelStyle = FrameBevelStyle.None;
            frameStyle1.InnerBevelStyle = FrameBevelStyle.None;
            chartControl.BackgroundStyle.FrameStyle = frameStyle1;
            chartControl.Settings.SmoothingMode = SmoothingMode.AntiAlias;

            // setup legend shadow and border
            NShadowStyle shadowStyle1 = new NShadowStyle();
            shadowStyle1.Type = ShadowType.None;
            shadowStyle1.Color = Color.White;
            // Removes the legend shadow. All legend settings here and below touch only the first
            // legend.
            chartControl.Legends[0].ShadowStyle = shadowStyle1;
            chartControl.Legends[0].HorizontalBorderStyle.Width = new NLength(0);

            // Every method in this class configures and fills only the first chart of the control.
            NChart chart1 = chartControl.Charts[0];
            chart1.LightModel.EnableLighting = true;

            // hide the right wall
            chart1.Wall(ChartWallType.Right).Width = 0.0f;
            // The left wall is zeroed as well, so neither side wall is drawn.
            chart1.Wall(ChartWallType.Left).Width = 0.0f;

            chart1.LightModel.SetPredefinedLightModel(PredefinedLightModel.Style0);

            // hide the z axis
            chart1.Axis(StandardAxis.DepthX).Visible = false;

            // Max number of y axis labels
            if (ChartDimensions.Width <= 300)
            {
                ((NAxisScaleValue)chart1.Axis(StandardAxis.PrimaryY).NumericScale).MaxTickCount = 4;
            }
            else
            {
                ((NAxisScaleValue)chart1.Axis(StandardAxis.PrimaryY).NumericScale).MaxTickCount = 7;
            }

            // hide the main x tick marks
            chart1.Axis(StandardAxis.PrimaryX).SetMajorShowAtWall(ChartWallType.Back, false);

            // clear the default chart control series
            chart1.Series.Clear();

            ((NCartesianAxis)chart1.Axis(StandardAxis.PrimaryX)).TextStyle.FontStyle = new NFontStyle(new Font("Arial", 8.0f, System.Drawing.GraphicsUnit.Point));
            ((NCartesianAxis)chart1.Axis(StandardAxis.PrimaryY)).TextStyle.FontStyle = new NFontStyle(new Font("Arial", 8.0f, System.Drawing.GraphicsUnit.Point));
            (chartControl.Legends.GetAt(0).Header).TextStyle.FontStyle = new NFontStyle(new Font("Arial", 8.0f, GraphicsUnit.Point));
            // A transparency percent of 0 keeps the legend fill fully opaque.
            chartControl.Legends.GetAt(0).FillStyle.SetTransparencyPercent(0);

            // Is3D, Perspective 3D
            if (Is3D)
            {

                // Maps the perspective codes defined at the top of the class to Nevron's
                // predefined projections.
                switch (Perspective3D)
                {
                    case CHARTPERSPECTIVE3D_PERSPECTIVE:
                        chart1.Projection.SetPredefinedProjection(PredefinedProjection.Perspective);
                        break;
                    case CHARTPERSPECTIVE3D_PERSPECTIVEROTATED:
                        chart1.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveRotated);
                        break;
                    case CHARTPERSPECTIVE3D_PERSPECTIVETILTED:
                        chart1.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveTilted);
                        break;
                    case CHARTPERSPECTIVE3D_PERSPECTIVEHORIZONTALLEFT:
                        chart1.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveHorizontalLeft);
                        break;

                    // Any unknown or empty code falls back to the rotated perspective, which is
                    // also the field's default.
                    default:
                        chart1.Projection.SetPredefinedProjection(PredefinedProjection.PerspectiveRotated);
                        break;
                }
            }
            else
            {
                // 2D charts use the flat projection. RenderToTempFolder also forces this
                // projection for SVG output.
                chart1.Projection.SetPredefinedProjection(PredefinedProjection.Planar);
            }

            // make it so the legend doesn't overlap the control dimensions
            double width = ChartDimensions.Width;
            double height = ChartDimensions.Height;
            // Chart bounds are given in percent of the control, and the margins scale inversely
            // with size. Example at 480x200 with perspective: marginx = 100*50/480 ≈ 10.42 and
            // marginy = 40*50/200 = 10, giving bounds of (10.42, 10, 79.17, 80).
            if (chart1.Projection.Type == ProjectionType.Perspective)
            {
                chartControl.Settings.RenderDevice = RenderDevice.GDIPlus; //GDIPlus

                double controlWidth = 100;
                double controlHeight = 40;
                double marginx = controlWidth * 50 / width;
                double marginy = controlHeight * 50 / height;
                chart1.Bounds = new NRectangleF((float)marginx, (float)marginy, 100 - (float)marginx * 2, 100 - (float)marginy * 2);
            }
            else
            {
                // Non-perspective projections, such as Planar for 2D, switch to the Win32 device.
                // This overrides the GDIPlus setting made at the start of this method.
                chartControl.Settings.RenderDevice = RenderDevice.Win32;

                double controlWidth = 120;
                double controlHeight = 50;
                double marginx = controlWidth * 50 / width;
                double marginy = controlHeight * 50 / height;
                // Larger base margins apply here. Example at 480x200: marginx = 120*50/480 = 12.5
                // and marginy = 50*50/200 = 12.5, giving bounds of (12.5, 12.5, 75, 75).
                chart1.Bounds = new NRectangleF((float)marginx, (float)marginy, 100 - (float)marginx * 2, 100 - (float)marginy * 2);
            }
            chart1.BoundsMode = BoundsMode.Stretch;

            NAxis dimAxis = (chart1.Axis(StandardAxis.PrimaryX));
            // Automatic labels are turned off, so the x axis shows only the labels FillChart adds
            // through GetAxisLabel.
            dimAxis.DimensionScale.AutoLabels = false;
            dimAxis.SetPredefinedTextLayout(PredefinedTextLayout.Style0);
        }

        /// <summary>
        /// Sets up labeling mode for the axis
        /// </summary>
        /// <param name="labelMode">mode to show the labels</param>
        /// <param name="formatString">format string used for date mode label</param>
        public virtual void SetLabelMode(LabelModes labelMode, string formatString)
        {
            // The mode and format are read later by GetAxisLabel. The weekday table is built with
            // whatever format is set when it is first needed and is not rebuilt when this changes.
            this.LabelMode = labelMode;
            this.LabelFormatString = formatString;
        }

        /// <summary>
        /// Sets the unit scale of the chart values from the largest value of a column
        /// </summary>
        /// <param name="data">Data to use in the chart</param>
        /// <param name="name">name of the column to inspect</param>
        /// <param name="template">Template to use</param>
        public void SetTemplate(DataTable data, string name, BarChartTemplate template)
        {
            // Only the three size and number templates set a unit. Any other template leaves mode
            // and modeshort as they were.
            switch (template)
            {
                case BarChartTemplate.StandardDiskSize:
                case BarChartTemplate.StandardDiskSizeShort:
                case BarChartTemplate.StandardReduceNumbers:
                    double largestSize = 0;

                    // Iterates the table's DefaultView, so any filter on that view limits which
                    // rows are scanned.
                    DataView view = data.DefaultView;
                    foreach (DataRowView viewRow in view)
                    {
                        double num = 0;
                        try
                        {
                            // Values that fail to convert, such as DBNull or text, count as 0 and
                            // so cannot become the maximum.
                            num = Convert.ToDouble(viewRow[name]);
                        }
                        catch { }

                        if (num > largestSize)
                            largestSize = num;
                    }

                    // Thresholds are 2000, 2 million and 2 billion. Example: a largest value of
                    // 5,000,000 selects MB, and FillChart then plots 3,145,728 as 3.
                    if (template == BarChartTemplate.StandardDiskSize)
                    {
                        if (largestSize >= 2000000000)
                        {
                            mode = "GB";
                            modeshort = "GB";
                        }
                        else if (largestSize >= 2000000)
                        {
                            mode = "MB";
                            modeshort = "MB";
                        }
                        else if (largestSize >= 2000)
                        {
                            mode = "KB";
                            modeshort = "KB";
                        }
                        else
                            mode = "Bytes";
                    }
                    else if (template == BarChartTemplate.StandardDiskSizeShort)
                    {
                        if (largestSize >= 2000000000)
                        {
                            mode = "GB";
                            modeshort = "GB";
                        }
                        else if (largestSize >= 2000000)
                        {
                            mode = "@MB";
                            modeshort = "MB";
                        }
                        else if (largestSize >= 2000)
                        {
                            mode = "KB";
                            modeshort = "KB";
                        }
                        else
                            mode = "";
                    }
                    else
                    {
                        // The number template reuses the byte codes in modeshort, so "Thousands"
                        // data is divided by 1024 and "Millions" by 1048576 in FillChart.
                        if (largestSize >= 2000000000)
                        {
                            mode = "Billions";
                            modeshort = "GB";
                        }
                        else if (largestSize >= 2000000)
                        {
                            mode = "Millions";
                            modeshort = "MB";
                        }
                        else if (largestSize >= 2000)
                        {
                            mode = "Thousands";
                            modeshort = "KB";
                        }
                        else
                            mode = "";
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills the chart with values
        /// </summary>
        /// <param name="dt">Data to fill the chart with</param>
        /// <param name="xColumn">column to use for x axis label</param>
        /// <param name="yColumns">columns to use for values</param>
        /// <param name="yColumnNames">names of columns to use for values</param>
        public virtual void FillChart(DataTable dt, string xColumn, string[] yColumns, string[] yColumnNames)
        {
            // Adds one bar series per y column to the first chart. The mode and modeshort values
            // set by SetTemplate control each series name and how its values are scaled.
            NChart chart1 = chartControl.Charts[0];
            NAxis xAxis = chart1.Axis(StandardAxis.PrimaryX);
            
            int yc = 0;
            // A single series gets a shallower chart depth of 7.
            if (yColumns.Length == 1)
                chart1.Depth = 7;

            for (int i = 0; i < yColumns.Length; i++)
            {
                string yColumn = yColumns[i];

                NBarSeries series = (NBarSeries)chart1.Series.Add(SeriesType.Bar);
                // Uses the display name at the same index when there is one, otherwise the raw
                // column name.
                if (i < yColumnNames.Length)
                    series.Name = yColumnNames[i];
                else
                    series.Name = yColumn;

                if (mode != "")
                    series.Name += " (" + mode + ")";

                series.DataLabelStyle.Visible = false;

                // Color is chosen by series position: yc and i advance together, so series 0 uses
                // SeriesColors[0].
                Color sColor = SeriesColors[yc];

                // bar style
                if (!Is3D)
                {
                    // In 2D, every series after the first is clustered beside the earlier bars
                    // instead of overlapping them.
                    if (yc > 0)
                        series.MultiBarMode = MultiBarMode.Clustered;
                    series.BorderStyle.Color = Color.Black;
                    series.BorderStyle.Width = new NLength(1);
                }
                series.FillStyle = new NGradientFillStyle(GradientStyle.DiagonalUp, GradientVariant.Variant1, sColor, Color.White);

                int rowCount = 0;
                int ySkip = 1;

                // Charts narrower than 350 pixels show at most 3 date labels, wider charts at most
                // 5.
                int maxLabels = 5;
                if (chartControl.Width.Value < 350)
                    maxLabels = 3;

                // Example: 23 rows in Date mode at 480 pixels wide give ySkip = 23/5 + 1 = 5, so
                // labels appear on rows 1, 6, 11, 16 and 21.
                if (dt.Rows.Count >= maxLabels && LabelMode == LabelModes.Date)
                    ySkip = (dt.Rows.Count / maxLabels) + 1;

                foreach (DataRow r in dt.Rows)
                {
                    rowCount++;
                    // Outside Date mode, only the first 10 rows are plotted.
                    if (rowCount > 10 && LabelMode != LabelModes.Date)
                        break;

                    double val = 0;
                    try
                    {
                        // Parsed with the invariant culture. Unconvertible cells become 0, and
                        // negative values are clamped to 0 below.
                        val = Convert.ToDouble(r[yColumn], CultureInfo.InvariantCulture);
                    }
                    catch { }

                    if (val < 0)
                        val = 0;

                    // Example: with modeshort "GB", a value of 3221225472 is plotted as
                    // 3221225472/1073741824 = 3. The point's label keeps the raw cell text.
                    switch (modeshort)
                    {
                        case "KB":
                            series.AddDataPoint(new NDataPoint(val / 1024, r[yColumn].ToString()));
                            break;
                        case "MB":
                            series.AddDataPoint(new NDataPoint(val / 1048576, r[yColumn].ToString()));
                            break;
                        case "GB":
                            series.AddDataPoint(new NDataPoint(val / 1073741824, r[yColumn].ToString()));
                            break;
                        default:
                            series.AddDataPoint(new NDataPoint(val, r[yColumn].ToString()));
                            break;
                    }

                    // rowCount starts at 1, so (rowCount-1) % ySkip is 0 for the first row and
                    // then every ySkip-th row. The other rows get empty labels so positions stay
                    // aligned.
                    if ((rowCount - 1) % ySkip == 0)
                    {
                        xAxis.Labels.Add(GetAxisLabel(r, xColumn, rowCount));
                    }
                    else
                    {
                        xAxis.Labels.Add("");
                    }
                }
                yc++;
            }
        }

        /// <summary>
        /// Builds the weekday table lazily on first call. Later calls return at once, even if
        /// LabelFormatString has changed.
        /// </summary>
        private void SetDaysOfWeek()
        {
            if (this.DaysOfWeek == null)
            {
                // Starts from a fixed Sunday, so index 0 is Sunday and index 6 is Saturday.
                int lastSunday = 26;
                this.DaysOfWeek = new string[7];
                for (int c = 0; c < 7; c++)
                {
                    DateTime d = new DateTime(2005, 6, lastSunday);
                    d = d.AddDays(c);
                    // Each day is formatted with LabelFormatString. For example, a format of "ddd"
                    // gives short day names in the current culture.
                    this.DaysOfWeek[c] = d.ToString(this.LabelFormatString);
                }
            }
        }

        /// <summary>
        /// Gets the label to use based on the label mode
        /// </summary>
        /// <param name="row">Row of data</param>
        /// <param name="xColumn">column to use for x axis</param>
        /// <param name="rowCounter">current counter</param>
        /// <returns>label to use</returns>
        public string GetAxisLabel(DataRow row, string xColumn, int rowCounter)
        {
            // Ensures the weekday table exists before any mode needs it.
            this.SetDaysOfWeek();
            switch (this.LabelMode)
            {
                // In ResponseCodes mode, rows are numbered only when no x column is given;
                // otherwise the label is empty.
                case LabelModes.ResponseCodes:
                    if (xColumn == "")
                        return rowCounter.ToString();
                    return "";
                case LabelModes.Date:
                    // The x column must hold DateTime values, because the cast fails on anything
                    // else.
                    return ((DateTime)row[xColumn]).ToString(this.LabelFormatString);
                case LabelModes.DayOfWeek:
                    // rowCounter is 1-based, so row 1 maps to Sunday. The value must stay within 1
                    // to 7.
                    return this.DaysOfWeek[rowCounter - 1];
                case LabelModes.Index:
                    return rowCounter.ToString();
                case LabelModes.Value:
                    // With no x column, Value mode falls back to the row number, the same as Index
                    // mode.
                    if (xColumn == "")
                        return rowCounter.ToString();
                    string label = row[xColumn].ToString();
                    return label;
            }
            return "";
        }

        /// <summary>
        /// Renders the chart to the temp folder
        /// </summary>
        /// <param name="type">Type of render to perform</param>
        /// <returns>Filename of chart</returns>
        public virtual string RenderToTempFolder(RenderType type)
        {
            // The file name is a new GUID plus an extension matching the render type.
            string strFilename = GetRenderFilename(type);

            // Creates the Temp folder if needed. If it still does not exist after creation, an
            // empty string is returned and nothing is written.
            if (!System.IO.Directory.Exists(Path.Combine(DataManager.mailRootPath, "Temp\\")))
            {
                System.IO.Directory.CreateDirectory(Path.Combine(DataManager.mailRootPath, "Temp\\"));
                if (!System.IO.Directory.Exists(Path.Combine(DataManager.mailRootPath, "Temp\\")))
                {
                    return "";
                }
            }
            // The file is written under the Temp folder, but only the bare file name is returned
            // to the caller.
            string strFileToUse = Path.Combine(DataManager.mailRootPath, "Temp\\" + strFilename);

            switch (type)
            {
                case RenderType.Gif:
                    // Raster formats are exported at ChartDimensions and screen resolution.
                    this.chartControl.ImageExporter.SaveToFile(strFileToUse, new NSize(ChartDimensions), NResolution.ScreenResolution, new NGifImageFormat());
                    break;
                case RenderType.Jpeg:
                    this.chartControl.ImageExporter.SaveToFile(strFileToUse, new NSize(ChartDimensions), NResolution.ScreenResolution, new NJpegImageFormat());
                    break;
                case RenderType.Png:
                    this.chartControl.ImageExporter.SaveToFile(strFileToUse, new NSize(ChartDimensions), NResolution.ScreenResolution, new NPngImageFormat());
                    break;
                case RenderType.Svg:
                    // SVG export switches to GDI+ and makes every chart planar before saving.
                    // These changes stay on the control, so any later export of the same chart is
                    // also flat.
                    this.chartControl.Settings.RenderDevice = RenderDevice.GDIPlus;

                    for (int i = 0; i < this.chartControl.Charts.Count; i++)
                    {
                        this.chartControl.Charts[i].Projection.SetPredefinedProjection(PredefinedProjection.Planar);
                    }

                    NSvgImageFormat format = new NSvgImageFormat();
                    // Images are embedded as JPEG, interactivity is enabled, zoom and pan controls
                    // are off, and the image keeps its aspect ratio, centered, when scaled.
                    format.EmbedImagesInSvg = true;
                    format.EmbeddedImageFormat = new NJpegImageFormat();
                    format.EnableInteractivity = true;
                    format.Attributes = new Hashtable();
                    format.Attributes["enableZoomAndPanControls"] = "false";
                    format.Attributes["preserveAspectRatio"] = "xMidYMid meet";

                    this.chartControl.ImageExporter.SaveToFile(strFileToUse, new NSize(ChartDimensions), NResolution.ScreenResolution, format);
                    break;
            }
            // Returns only the file name, not the full path.
            return strFilename;
        }

        /// <summary>
        /// Gets the filename to use to save the chart
        /// </summary>
        /// <param name="type">image type</param>
        /// <returns>full filename with guid created.  Extension has already been setup</returns>
        protected string GetRenderFilename(RenderType type)
        {
            // Nice if id name was user defined, but users could give anything.  Need to create
            // a random name for the photo so we don't have anything with weird characters
            string strRandom = System.Guid.NewGuid().ToString("N");

            // GUID format "N" gives 32 hex digits with no hyphens, so the name contains only
            // letters and digits.
            switch (type)
            {
                case RenderType.Gif:
                    return strRandom + ".gif";
                case RenderType.Jpeg:
                    return strRandom + ".jpg";
                case RenderType.Png:
                    return strRandom + ".png";
                case RenderType.Svg:
                    return strRandom + ".svgz";
            }
            // Types not listed above get a .jpg name.
            return strRandom + ".jpg";
        }
    }
}

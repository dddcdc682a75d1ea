/*
 * Builds an empty DataTable whose columns match a report definition, and pre-fills rows for
 * time-bucket columns. CreateTable walks the table configs and then the chart configs, turning
 * each distinct column name into a typed column; the first occurrence of a name decides its type.
 * Names matched by ReservedColumns are not added as plain columns. Some of them add nothing, and
 * the others call a Load method that adds a DateTime column with one row per hour, day, week,
 * month or quarter between dtStart and dtEnd, or per step of a fixed cycle. The two dates, fixed
 * at construction, are the only state these methods share.
 */
using System;
using System.Linq;
using System.Data;
using EvbeDex.Common;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine.DataHandling
{
    /// <summary>
    /// Summary description for DataMaker
    /// </summary>
    public class DataMaker
    {
        #region Private Members

        /// <summary>
        /// Inclusive bounds of the reporting range used by the hourly, daily, weekly, monthly and
        /// quarterly rows. The parameterless constructor leaves both at DateTime.MinValue.
        /// </summary>
        private DateTime dtStart;
        private DateTime dtEnd;

        #endregion Private Members

        #region Constructors

        public DataMaker()
        {
            dtStart = new DateTime();
            dtEnd = new DateTime();
        }

        public DataMaker(DateTime dtStart, DateTime dtEnd)
        {
            this.dtStart = dtStart;
            this.dtEnd = dtEnd;
        }

        #endregion Constructors

        #region Public functions
        /// <summary>
        /// Creates a wrapper datatable for the incoming push of information
        /// </summary>
        public DataTable CreateTable(ReportDefinition rd)
        {
            DataTable dt = new DataTable();

            foreach (ReportTableConfig rTable in rd.TableConfig)
            {
                // Indexes ColType in step with Column, so each data item needs at least as many
                // types as columns. DataItemHandler pads the type list to the column count when it
                // loads definitions.
                for (int i = 0; i < rTable.Data.Column.Count; i++)
                {
                    // A name that is already present is skipped, so when two tables or charts
                    // share a column, the type from the first one stands.
                    if (!dt.Columns.Contains(rTable.Data.Column[i]))
                    {
                        object defaultValue = null;
                        // Any unrecognised type name falls through as a string column with no
                        // default value.
                        Type newColumnType = typeof(string);

                        if (rTable.Data.ColType[i].EqualsInvariant("string"))
                        {
                            newColumnType = typeof(string);
                        }
                        else if (rTable.Data.ColType[i].EqualsInvariant("integer"))
                        {
                            newColumnType = typeof(int);
                            // Only numeric columns get a default, so rows created later start at 0
                            // instead of DBNull. String, DateTime and TimeSpan columns have no
                            // default.
                            defaultValue = 0;
                        }
                        else if (rTable.Data.ColType[i].EqualsInvariant("double"))
                        {
                            newColumnType = typeof(double);
                            defaultValue = 0.0;
                        }
                        else if (rTable.Data.ColType[i].EqualsInvariant("datetime"))
                        {
                            newColumnType = typeof(DateTime);
                        }
                        else if (rTable.Data.ColType[i].EqualsInvariant("timespan"))
                        {
                            newColumnType = typeof(TimeSpan);
                        }

                        // ReservedColumns does more than test the name. For bucket names it adds
                        // its own DateTime column and rows to dt, and a true result means no
                        // column of this name is added here.
                        if (!ReservedColumns(rTable.Data.Column[i], dt))
                        {
                            var column = new DataColumn(rTable.Data.Column[i], newColumnType);
                            if (defaultValue != null) {
                                column.DefaultValue = defaultValue;
                            }
                            dt.Columns.Add(column);
                        }
                    }
                }
            }

            //chart tables
            foreach (ReportChartConfig rChart in rd.ChartConfig)
            {
                // Chart value columns follow the same type mapping and reserved-name handling as
                // the table columns above.
                for (int i = 0; i < rChart.YDataItem.Column.Count; i++)
                {
                    if (!dt.Columns.Contains(rChart.YDataItem.Column[i]))
                    {
                        object defaultValue = null;
                        Type newColumnType = typeof(string);

                        if (rChart.YDataItem.ColType[i].EqualsInvariant("string"))
                        {
                            newColumnType = typeof(string);
                        }
                        else if (rChart.YDataItem.ColType[i].EqualsInvariant("integer"))
                        {
                            newColumnType = typeof(int);
                            defaultValue = 0;
                        }
                        else if (rChart.YDataItem.ColType[i].EqualsInvariant("double"))
                        {
                            newColumnType = typeof(double);
                            defaultValue = 0.0;
                        }
                        else if (rChart.YDataItem.ColType[i].EqualsInvariant("datetime"))
                        {
                            newColumnType = typeof(DateTime);
                        }
                        else if (rChart.YDataItem.ColType[i].EqualsInvariant("timespan")) 
                        {
                            newColumnType = typeof(TimeSpan);
                        }

                        if (!ReservedColumns(rChart.YDataItem.Column[i], dt))
                        {
                            var column = new DataColumn(rChart.YDataItem.Column[i], newColumnType);
                            if (defaultValue != null) {
                                column.DefaultValue = defaultValue;
                            }
                            dt.Columns.Add(column);
                        }
                    }
                }
                // The label column goes through the reserved check first, so a label such as
                // monthly yields the DateTime bucket column. Any other label not yet present is
                // added as a string column.
                if (!ReservedColumns(rChart.LabelCol, dt))
                {
                    if (!dt.Columns.Contains(rChart.LabelCol)) {
                        dt.Columns.Add(rChart.LabelCol, typeof(string));
                    }
                }
            }

            return dt;
        }

        #endregion Public functions

        #region Private functions
        /// <summary>
        /// Returns true when colName is one of the reserved names, compared in lower case. Names
        /// already in the table are never treated as reserved. The bucket names call the matching
        /// Load method as a side effect, while default and none only keep the name from becoming a
        /// column.
        /// </summary>
        private bool ReservedColumns(string colName, DataTable dt)
        {
            bool isNamedTable = false;
            if (!dt.Columns.Contains(colName) && !isNamedTable)
            {
                switch (colName.ToLowerInvariant())
                {
                    case "default":
                        isNamedTable = true;
                        break;
                    case "none":
                        isNamedTable = true;
                        break;
                    case "hourly":
                        LoadHourly(dt);
                        isNamedTable = true;
                        break;
                    case "hourday":
                        LoadHourDay(dt);
                        isNamedTable = true;
                        break;
                    case "daily":
                        LoadDaily(dt);
                        isNamedTable = true;
                        break;
                    case "dayweek":
                        LoadDayWeek(dt);
                        isNamedTable = true;
                        break;
                    case "weekly":
                        LoadWeekly(dt);
                        isNamedTable = true;
                        break;
                    case "monthly":
                        LoadMonthly(dt);
                        isNamedTable = true;
                        break;
                    case "monthyear":
                        LoadMonthYear(dt);
                        isNamedTable = true;
                        break;
                    case "quarterly":
                        LoadQuarterly(dt);
                        isNamedTable = true;
                        break;
                }
            }


            // Runs on every call, reserved or not: each row present gets 0 in every TimeSpan,
            // double and int column. A TimeSpan column has no default value, so this is what gives
            // it a zero in rows that a Load method adds.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    if (col.DataType == typeof(TimeSpan))
                    {
                        row[col.ColumnName] = new TimeSpan(0);
                    }
                    else if (col.DataType == typeof(double))
                    {
                        row[col.ColumnName] = 0d;
                    }
                    else if (col.DataType == typeof(int))
                    {
                        row[col.ColumnName] = 0;
                    }
                }
            }

            return isNamedTable;
        }

        /// <summary>
        /// Adds 24 rows one hour apart starting at midnight. Only the time of day changes between
        /// rows; the date part stays fixed.
        /// </summary>
        private void Load24Hours(DataTable dt)
        {
            dt.Columns.Add("Hour", typeof(DateTime));

            DateTime dt2 = new DateTime(2000, 1, 1);
            for (int i = 0; i < 24; i++)
            {
                DataRow dr = dt.NewRow();
                dr["Hour"] = dt2;
                dt2 = dt2.AddHours(1);
                dt.Rows.Add(dr);
            }
        }

        private void LoadHourly(DataTable dt)
        {
            dt.Columns.Add("Hourly", typeof(DateTime));

            // Steps back one minute at a time until the minute is zero, keeping the seconds. A
            // start of 09:47:30 becomes 09:00:30, and rows follow at 10:00:30, 11:00:30 and so on
            // while they are no later than dtEnd.
            DateTime start = dtStart;
            while (start.Minute != 0)
                start = start.AddMinutes(-1); // round down to get less than minute precision

            while (start <= dtEnd)
            {
                DataRow dr = dt.NewRow();
                dr["Hourly"] = start;
                start = start.AddHours(1);
                dt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Adds 24 rows one hour apart from a fixed date, so only the hour of the day varies,
        /// whatever the report range.
        /// </summary>
        private void LoadHourDay(DataTable dt)
        {
            dt.Columns.Add("HourDay", typeof(DateTime));

            DateTime dt2 = new DateTime(2000, 1, 1);
            for (int i = 0; i < 24; i++)
            {
                DataRow dr = dt.NewRow();
                dr["HourDay"] = dt2;
                dt2 = dt2.AddHours(1);
                dt.Rows.Add(dr);
            }
        }

        private void LoadDaily(DataTable dt)
        {
            dt.Columns.Add("Daily", typeof(DateTime));

            DateTime start = dtStart;

            // Compares dates only, so the end day is always included and every row keeps dtStart's
            // time of day. A start at 14:00 on the 1st and an end at 08:00 on the 3rd gives three
            // rows, each at 14:00.
            while (start.Date <= dtEnd.Date)
            {
                DataRow dr = dt.NewRow();
                dr["Daily"] = start;
                start = start.AddDays(1);
                dt.Rows.Add(dr);
            }
        }

        private void LoadDayWeek(DataTable dt)
        {
            dt.Columns.Add("DayWeek", typeof(DateTime));

            // Adds seven rows on consecutive days starting on a Sunday, giving one row per weekday
            // in Sunday-first order regardless of the report range.
            DateTime dt2 = new DateTime(2008, 1, 6);
            for (int i = 0; i < 7; i++)
            {
                DataRow dr = dt.NewRow();
                dr["DayWeek"] = dt2;
                dt2 = dt2.AddDays(1);
                dt.Rows.Add(dr);
            }
        }

        private void LoadWeekly(DataTable dt)
        {
            dt.Columns.Add("Weekly", typeof(DateTime));

            DateTime start = dtStart;
            // Moves back to the Sunday on or before dtStart, keeping its time of day. Rows then
            // follow every 7 days while they are no later than dtEnd.
            while (start.DayOfWeek != DayOfWeek.Sunday)
                start = start.AddDays(-1);

            DateTime last = dtEnd;

            while (start <= last)
            {
                DataRow dr = dt.NewRow();
                dr["Weekly"] = start;
                start = start.AddDays(7);
                dt.Rows.Add(dr);
            }
        }

        private void LoadMonthly(DataTable dt)
        {
            dt.Columns.Add("Monthly", typeof(DateTime));

            // The first month is always written, even when dtEnd lies before it.
            DateTime startDate = dtStart.YearAndMonth(); // We need to keep the date at some time of 00:00:00 to prevent missing dates later.

            DataRow dr = dt.NewRow();
            dr["Monthly"] = startDate;
            dt.Rows.Add(dr);

            // Continues until the year and month reach those of dtEnd. A November start with a
            // February end in the next year gives November, December, January and February.
            while (startDate.Year < dtEnd.Year || (startDate.Year == dtEnd.Year && startDate.Month < dtEnd.Month))
            {
                dr = dt.NewRow();
                startDate = startDate.AddMonths(1);
                dr["Monthly"] = startDate;
                dt.Rows.Add(dr);
            }
        }

        private void LoadMonthYear(DataTable dt)
        {
            dt.Columns.Add("MonthYear", typeof(DateTime));

            // Adds twelve rows, one per calendar month starting from January of a fixed year. Only
            // the month changes between rows.
            DateTime dt2 = new DateTime(2008, 1, 1);
            for (int i = 0; i < 12; i++)
            {
                DataRow dr = dt.NewRow();
                dr["MonthYear"] = dt2;
                dt2 = dt2.AddMonths(1);
                dt.Rows.Add(dr);
            }
        }

        private void LoadQuarterly(DataTable dt)
        {
            dt.Columns.Add("Quarterly", typeof(DateTime));

            DateTime start = dtStart;
            // With integer division, ((month + 2) / 3) * 3 - 2 gives the first month of the
            // quarter. May gives 7 / 3 = 2, then 2 * 3 - 2 = 4 (April); December gives 14 / 3 = 4,
            // then 10 (October). The day is set to 1 and the time to midnight.
            start = new DateTime(dtStart.Year, ((dtStart.Month + 2) / 3) * 3 - 2, 1);

            DateTime last = dtEnd;
            last = new DateTime(dtEnd.Year, ((dtEnd.Month + 2) / 3) * 3 - 2, 1);

            // Both ends are quarter starts, so the loop adds one row per quarter from the first
            // quarter through the last, inclusive.
            while (start <= last)
            {
                DataRow dr = dt.NewRow();
                dr["Quarterly"] = start;
                start = start.AddMonths(3);
                dt.Rows.Add(dr);
            }
        }
        #endregion Private functions
    }
}

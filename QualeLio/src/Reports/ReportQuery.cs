using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.DataHandling;

namespace QualeLio.Reports
{
    /// <summary>
    /// Answers the report engine's data queries with the data query classes of Reports/DataQueries.
    /// </summary>
    public static class ReportQuery
    {
        /// <summary>
        /// Builds the report's table with DataMaker, fills it through the query the definition names
        /// ("Class.Method", a static method of QualeLio.Reports.DataQueries taking ReportConsoleEventArgs)
        /// and sets it as the report's data. The report options come from the "EventArgs" parameter, else
        /// from "StartDate", "EndDate", "GroupBy", "ImpDomainName" and "ImpUserEmail".
        /// </summary>
        public static void ReportEngine_OnQueryData(object sender, ReportQueryEventArgs e)
        {
            Report rpt = e.DataReport;
            ReportConsoleEventArgs args;
            object value;
            if (rpt.Parameters.TryGetValue("EventArgs", out value) && value is ReportConsoleEventArgs)
                args = (ReportConsoleEventArgs)value;
            else
            {
                args = new ReportConsoleEventArgs();
                if (rpt.Parameters.TryGetValue("StartDate", out value))
                    args.DTStart = (DateTime)value;
                if (rpt.Parameters.TryGetValue("EndDate", out value))
                    args.DTStop = (DateTime)value;
                if (rpt.Parameters.TryGetValue("GroupBy", out value) && value != null)
                    args.GroupBy = value.ToString();
                if (rpt.Parameters.TryGetValue("ImpDomainName", out value) && value != null)
                    args.ImpDomainName = value.ToString();
                if (rpt.Parameters.TryGetValue("ImpUserEmail", out value) && value != null)
                    args.ImpUserEmail = value.ToString();
            }
            args.DataTbl = new DataMaker(args.DTStart, args.DTStop).CreateTable(rpt.UsedDefinition);

            string queryName = rpt.UsedDefinition.QueryName ?? "";
            int dot = queryName.LastIndexOf('.');
            Type queryClass = dot > 0 ? typeof(ReportQuery).Assembly.GetType("QualeLio.Reports.DataQueries." + queryName.Substring(0, dot)) : null;
            MethodInfo query = queryClass == null ? null : queryClass.GetMethod(queryName.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(ReportConsoleEventArgs) }, null);
            if (query == null)
                throw new ArgumentException("Unknown report query " + queryName);
            rpt.ReportData = (DataTable)query.Invoke(null, new object[] { args });
        }
    }
}

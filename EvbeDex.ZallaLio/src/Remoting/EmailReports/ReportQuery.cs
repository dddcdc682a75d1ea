using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.DataHandling;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Answers the report engine's data queries in the service: a definition's QueryName
    /// "Class.Method" names a static method of a DataQueries class that fills the report's table
    /// from a ReportConsoleEventArgs (StartDate, EndDate, GroupBy and ImpUserEmail parameters).
    /// </summary>
    public static class ReportQuery
    {
        public static void ReportEngine_OnQueryData(object sender, ReportQueryEventArgs e)
        {
            Report rpt = e.DataReport;
            DateTime start = (DateTime)rpt.Parameters["StartDate"];
            DateTime end = (DateTime)rpt.Parameters["EndDate"];
            DataTable dt = new DataMaker(start, end).CreateTable(rpt.UsedDefinition);

            string[] name = (rpt.UsedDefinition.QueryName ?? "").Split('.');
            Type queries = name.Length == 2 ? typeof(ReportQuery).Assembly.GetType(typeof(ReportQuery).Namespace + ".DataQueries." + name[0]) : null;
            MethodInfo query = queries == null ? null : queries.GetMethod(name[1], BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(ReportConsoleEventArgs) }, null);
            if (query == null)
                throw new ArgumentException("Unknown report query: " + rpt.UsedDefinition.QueryName);

            query.Invoke(null, new object[] { new ReportConsoleEventArgs(Parameter(rpt, "GroupBy"), Parameter(rpt, "ImpUserEmail"), start, end, dt) });
            rpt.ReportData = dt;
        }

        private static string Parameter(Report rpt, string name)
        {
            object value;
            return rpt.Parameters.TryGetValue(name, out value) && value != null ? value.ToString() : "";
        }
    }
}

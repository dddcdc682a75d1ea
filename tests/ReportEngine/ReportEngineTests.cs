using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.DataHandling;
using Xunit;

namespace Tests.ReportEngine
{
	[Collection("Report engine")]
	public class ReportEngineTests
	{
		/// <summary>
		/// Answers the query the way the service does: a table made by DataMaker for the report's
		/// definition, one row a user with the counts after the User column.
		/// </summary>
		private static void OnQueryData(object sender, ReportQueryEventArgs e)
		{
			Report rpt = e.DataReport;
			DataTable dt = new DataMaker((DateTime)rpt.Parameters["StartDate"], (DateTime)rpt.Parameters["EndDate"]).CreateTable(rpt.UsedDefinition);
			if (rpt.UsedDefinition.QueryName == "QueryDASummary.GetMessageTraffic")
			{
				int[][] counts = { new[] { 3, 1, 0, 0 }, new[] { 9, 4, 2, 0 }, new[] { 5, 0, 1, 0 } };
				string[] users = { "ann", "bob", "cid" };
				for (int i = 0; i < users.Length; i++)
				{
					DataRow row = dt.NewRow();
					row["User"] = users[i];
					for (int j = 1; j < dt.Columns.Count; j++)
						row[j] = counts[i][j - 1];
					dt.Rows.Add(row);
				}
			}
			rpt.ReportData = dt;
		}

		[Fact]
		public void ShippedReportSortsRowsAndTotalsTheFooterColumns()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "QualeLio")))
				dir = Path.GetDirectoryName(dir);
			ReportingEngine.ConfigDirectory = Path.Combine(dir, "QualeLio", "src", "App_Data", "Definitions") + "\\";
			ReportingEngine.TemporaryDirectory = Path.Combine(Path.GetTempPath(), "reporttest");
			ReportingEngine.AddColorWheel(ReportingEngine.ConfigDirectory + @"Config\Colors.xml");
			ReportingEngine.AddDataItems(ReportingEngine.ConfigDirectory + @"Config\DataItems.xml");
			ReportingEngine.AddGlobalDefaults(ReportingEngine.ConfigDirectory + @"Config\DataDefaults.xml");
			ReportingEngine.AddReportFromConfig(ReportingEngine.ConfigDirectory + "XmlFilesToLoad.txt");

			ReportingEngine.OnQueryData += OnQueryData;
			try
			{
				Dictionary<string, object> specs = new Dictionary<string, object> { { "StartDate", DateTime.Today.AddDays(-7) }, { "EndDate", DateTime.Today } };
				Report rpt = ReportingEngine.GetReport("9a7e5c3b1d2f4e6a8b0c2d4e6f8a0b1c", specs);
				rpt.Target = ReportDefinition.ReportTarget.CSVThreaded;
				string[] lines = rpt.Generate().Replace("\r", "").Split('\n');

				// Title, column titles, the users by messages in (descending), then the totals.
				Assert.Equal("bob,9,4,2,0", lines[2]);
				Assert.Equal("cid,5,0,1,0", lines[3]);
				Assert.Equal("ann,3,1,0,0", lines[4]);
				Assert.EndsWith(",17,5,3,0", lines[5]);
			}
			finally
			{
				ReportingEngine.OnQueryData -= OnQueryData;
			}
		}

		[Fact]
		public void DataItemWithoutColumnsLeavesTheNextItemIntact()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(file, "<DataItems>\r\n  <DataItem guid=\"A\" friendlyName=\"Empty\" />\r\n" +
				"  <DataItem guid=\"B\" friendlyName=\"Users\">\r\n    <QueryName value=\"Q\" />\r\n" +
				"    <Value column=\"User\" coltype=\"string\" />\r\n  </DataItem>\r\n</DataItems>\r\n");
			try
			{
				DataItemHandler handler = new DataItemHandler(file);
				handler.LoadDataItems();

				Assert.Equal(new[] { "User" }, handler.GetDataItem("B").Column);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}

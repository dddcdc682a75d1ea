/*
 * Defines one scheduled email report: recipients, subject and message, a report ID and a date
 * range, with HTML format and monthly frequency by default.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class EmailReport
	{
		public string id = "";

		public string name = "";

		public string idReport = "";

		public string defaultDateRange = "";

		public string sendTo = "";

		public string sendCc = "";

		public string emailFormat = "html";

		public EmailReportFrequency frequency = EmailReportFrequency.Monthly;

		public string subject = "";

		public string message = "";

		public bool useCharts = false;
	} // end EmailReport
}

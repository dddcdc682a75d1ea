using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Mail
{
    /// <summary>
    /// What an emailed report holds: sender, recipients, subject, the message typed above the
    /// reports, the reports, and how they are written ("html" or "plain", with charts or not).
    /// </summary>
    public class EmailReportSettings
    {
        #region Private Members

        private string from = "";
        private string fromName = "";
        private string[] to = new string[0];
        private string[] cc = new string[0];
        private string subject = "";
        private string body = "";
        private string format = "html";
        private bool includeCharts = true;
        private string cssFilePath = "";
        private List<Report> reports = new List<Report>();

        #endregion Private Members

        #region Properties

        public string From
        {
            get { return from; }
            set { from = value; }
        }

        public string FromName
        {
            get { return fromName; }
            set { fromName = value; }
        }

        public string[] To
        {
            get { return to; }
            set { to = value; }
        }

        public string[] CC
        {
            get { return cc; }
            set { cc = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// "html", or "plain" for the tables as tab separated text.
        /// </summary>
        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        public bool IncludeCharts
        {
            get { return includeCharts; }
            set { includeCharts = value; }
        }

        /// <summary>
        /// A style sheet put into the html; none when empty or unreadable.
        /// </summary>
        public string CssFilePath
        {
            get { return cssFilePath; }
            set { cssFilePath = value; }
        }

        public List<Report> Reports
        {
            get { return reports; }
            set { reports = value; }
        }

        #endregion Properties
    }
}

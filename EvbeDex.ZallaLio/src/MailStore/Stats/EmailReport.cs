using System;
using System.Net.Mail;
using System.Xml;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Defines a report being scheduled for email
    /// </summary>
    public class EmailReport
    {
        /// <summary>
        /// Unique ID
        /// </summary>
        public string id = "";
        /// <summary>
        /// Name of report
        /// </summary>
        public string name = "";
        /// <summary>
        /// What type of report are we scheduling
        /// </summary>
        public string idReport = "";
        /// <summary>
        /// How will we determine the date range at time of report running
        /// </summary>
        public string defaultDateRange = "";
        /// <summary>
        /// Email addresses to send to
        /// </summary>
        public string sendTo = "";
        /// <summary>
        /// Email addresses to send cc
        /// </summary>
        public string sendCc = "";
        /// <summary>
        /// Format of email to send report in, i.e. view in email, attach as csv, etc
        /// </summary>
        public string emailFormat = "html";
        /// <summary>
        /// How frequently should we run and send the report
        /// </summary>
        public EmailReportFrequency frequency = EmailReportFrequency.Monthly;
        /// <summary>
        /// Subject of the email that will be sent
        /// </summary>
        public string subject = "";
        /// <summary>
        /// Body of the email that will be sent
        /// </summary>
        public string message = "";

        public bool useCharts = false;
        
        /// <summary>
        /// Gets the key to be used in a hashtable
        /// </summary>
        /// <returns>The hash table key</returns>
        public string GetHashKey()
        {
            // Lowercased and trimmed so that ids differing only in case or surrounding spaces map
            // to the same key.
            return id.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Saves an EmailReport to the xml file format
        /// </summary>
        /// <param name="xmlWriter">The XmlTextWriter</param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("EmailReport");
            // The id is written in the same normalized form that GetHashKey returns and
            // LoadFromXml reads back.
            xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("name", name);
            xmlWriter.WriteElementString("idReport", idReport);
            xmlWriter.WriteElementString("sendTo", sendTo.Trim());
            xmlWriter.WriteElementString("sendCc", sendCc.Trim());
            xmlWriter.WriteElementString("defaultDateRange", defaultDateRange);
            xmlWriter.WriteElementString("emailFormat", emailFormat);
            xmlWriter.WriteElementString("frequency", frequency.ToString());
            xmlWriter.WriteElementString("subject", subject);
            xmlWriter.WriteElementString("message", message);
            xmlWriter.WriteElementString("useCharts", this.useCharts.ToString());
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads an EmailReport from the xml file format
        /// </summary>
        /// <param name="xmlReader">The XmlTextReader</param>
        /// <returns>The EmailReport</returns>
        public static EmailReport LoadFromXml(XmlTextReader xmlReader)
        {
            EmailReport emailReport = new EmailReport();
            string currentNodeName = "";
            // Reads until the closing EmailReport element, so the reader is left just past this
            // report and the caller can go on to the next one.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "emailreport")
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    // Text is matched to the most recent start element, so elements not listed
                    // below are skipped.
                    currentNodeName = xmlReader.Name;
                    continue;
                }
                // An empty element has no text node, so its field keeps the default value set by
                // the constructor.
                if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (currentNodeName.ToLowerInvariant())
                    {
                        case "id":
                            emailReport.id = xmlReader.Value.Trim().ToLowerInvariant();
                            continue;
                        case "name":
                            emailReport.name = xmlReader.Value;
                            continue;
                        case "idreport":
                            emailReport.idReport = xmlReader.Value.Trim().ToLowerInvariant();
                            continue;
                        case "defaultdaterange":
                            emailReport.defaultDateRange = xmlReader.Value;
                            continue;
                        case "sendto":
                            emailReport.sendTo = xmlReader.Value;
                            continue;
                        case "sendcc":
                            emailReport.sendCc = xmlReader.Value;
                            continue;
                        case "emailformat":
                            emailReport.emailFormat = xmlReader.Value;
                            continue;
                        case "frequency":
                            // Case-insensitive parse; a frequency name that is not in
                            // EmailReportFrequency throws and stops the load.
                            emailReport.frequency = (EmailReportFrequency)Enum.Parse(typeof(EmailReportFrequency), xmlReader.Value, true);
                            continue;
                        case "subject":
                            emailReport.subject = xmlReader.Value;
                            continue;
                        case "message":
                            emailReport.message = xmlReader.Value;
                            continue;
                        case "usecharts":
                            // Accepts "True" or "False" in any case, which matches what
                            // bool.ToString writes in SaveToXml; any other text throws.
                            emailReport.useCharts = bool.Parse(xmlReader.Value);
                            continue;
                    }
                }
            }
            return emailReport;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// A user's custom report: a name, a default date range and its report items, kept in one
    /// CustomReport XML element.
    /// </summary>
    public class CustomReport
    {
        public string id = "";
        public string name = "";
        public string defaultDateRange = "";
        private List<CustomReportItem> items = new List<CustomReportItem>();

        public CustomReportItem[] CustomReportItems
        {
            get { return items.ToArray(); }
        }

        public void AddReport(CustomReportItem item)
        {
            items.Add(item);
        }

        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("CustomReport");
            xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("name", name);
            xmlWriter.WriteElementString("defaultDateRange", defaultDateRange);
            foreach (CustomReportItem item in items)
                item.SaveToXml(xmlWriter);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads from the opening CustomReport element to its end element.
        /// </summary>
        public static CustomReport LoadFromXml(XmlTextReader xmlReader)
        {
            CustomReport report = new CustomReport();
            string last = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "customreport")
                    break;
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    last = xmlReader.Name.ToLowerInvariant();
                    if (last == "customreportitem" && !xmlReader.IsEmptyElement)
                        report.AddReport(CustomReportItem.LoadFromXml(xmlReader));
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (last)
                    {
                        case "id": report.id = xmlReader.Value.Trim().ToLowerInvariant(); break;
                        case "name": report.name = xmlReader.Value; break;
                        case "defaultdaterange": report.defaultDateRange = xmlReader.Value; break;
                    }
                }
            }
            return report;
        }
    }
}

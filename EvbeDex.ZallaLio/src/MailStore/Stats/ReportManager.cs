/*
 * Reads and writes the favorite, custom and email report collections in one XML file. LoadReports
 * always returns three new collections, which are empty when the file is missing. It hands each
 * non-empty section element to a loader that reads child report elements until the section's end
 * tag and passes each to that type's LoadFromXml. SaveReports writes the sections under a Reports
 * root and omits empty ones, which load again as empty collections. CustomReportItem stores one
 * item as child elements and normalises its ids to trimmed lowercase on both save and load.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// All members are static, and no state is kept between calls.
    /// </summary>
    public class ReportManager
    {
        /// <summary>
        /// New reports should be added here
        /// </summary>
        public static void LoadReports(string filePath, out FavoriteReportCollection favoriteReports, out CustomReportCollection customReports, out EmailReportCollection emailReports)
        {
            // The collections are created before the file check, so the out parameters are never
            // null, even when the file does not exist.
            favoriteReports = new FavoriteReportCollection();
            customReports = new CustomReportCollection();
            emailReports = new EmailReportCollection();

            if (!File.Exists(filePath))
                return;

            // The using block closes the reader even when a loader throws, and XML errors
            // propagate to the caller.
            using (XmlTextReader xmlReader = new XmlTextReader(filePath))
            {
                xmlReader.XmlResolver = null;

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element)
                        continue;

                    // A self-closing section has neither children nor an end tag, so a loader
                    // would read past it into the rest of the document. Such sections are skipped.
                    if (xmlReader.IsEmptyElement)
                        continue;

                    // The Reports root and unknown elements fall through without action.
                    switch (xmlReader.Name.ToLowerInvariant())
                    {
                        case "favoritereports":
                            LoadFavoriteReports(xmlReader, favoriteReports);
                            break;
                        case "customreports":
                            LoadCustomReports(xmlReader, customReports);
                            break;
                        case "emailreports":
                            LoadEmailReports(xmlReader, emailReports);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops on the EmailReports end tag and leaves the reader there for the outer loop.
        /// Self-closing and foreign child elements are skipped, and null results are dropped.
        /// </summary>
        private static void LoadEmailReports(XmlTextReader reader, EmailReportCollection emailReports)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "emailreports")
                    break;

                if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                    continue;

                if (reader.Name.ToLowerInvariant() != "emailreport")
                    continue;

                EmailReport report = EmailReport.LoadFromXml(reader);
                if (report != null)
                    emailReports.AddReport(report);
            }
        }

        /// <summary>
        /// Follows the same pattern, ending on the FavoriteReports end tag and loading only
        /// FavoriteReport children.
        /// </summary>
        private static void LoadFavoriteReports(XmlTextReader reader, FavoriteReportCollection favoriteReports)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "favoritereports")
                    break;

                if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                    continue;

                if (reader.Name.ToLowerInvariant() != "favoritereport")
                    continue;

                FavoriteReport report = FavoriteReport.LoadFromXml(reader);
                if (report != null)
                    favoriteReports.AddReport(report);
            }
        }

        /// <summary>
        /// Follows the same pattern, ending on the CustomReports end tag and loading only
        /// CustomReport children.
        /// </summary>
        private static void LoadCustomReports(XmlTextReader reader, CustomReportCollection customReports)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "customreports")
                    break;

                if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                    continue;

                if (reader.Name.ToLowerInvariant() != "customreport")
                    continue;

                CustomReport report = CustomReport.LoadFromXml(reader);
                if (report != null)
                    customReports.AddReport(report);
            }
        }

        /// <summary>
        /// Save in separated sections
        /// </summary>
        public static void SaveReports(string filePath, FavoriteReportCollection favoriteReports, CustomReportCollection customReports, EmailReportCollection emailReports)
        {
            // Writes directly to filePath and replaces any existing content.
            XmlTextWriter xmlWriter = new XmlTextWriter(filePath, Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("Reports");

            // A section is written only when it has entries, matching the loader, which returns
            // empty collections for absent sections.
            if (favoriteReports.FavoriteReports.Length > 0)
            {
                xmlWriter.WriteStartElement("FavoriteReports");
                foreach (FavoriteReport report in favoriteReports.FavoriteReports)
                    report.SaveToXml(xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (customReports.CustomReports.Length > 0)
            {
                xmlWriter.WriteStartElement("CustomReports");
                foreach (CustomReport report in customReports.CustomReports)
                    report.SaveToXml(xmlWriter);
                xmlWriter.WriteEndElement();
            }

            if (emailReports.EmailReports.Length > 0)
            {
                xmlWriter.WriteStartElement("EmailReports");
                foreach (EmailReport report in emailReports.EmailReports)
                    report.SaveToXml(xmlWriter);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();

            xmlWriter.Flush();
            xmlWriter.Close();
            xmlWriter = null;
        }
    }
    public class CustomReportItem
    {
        /// <summary>
        /// Stored trimmed and lowercase by both SaveToXml and LoadFromXml.
        /// </summary>
        public string id = "";
        public string idReport = "";

        public string name = "";
        /// <summary>
        /// This default of 10 applies whenever the file has no rowsToShow text.
        /// </summary>
        public int rowsToShow = 10;

        public string sortBy = "";
        public int sortOrder = 0;

        public string chartType = "";
        public string chartValue1 = "";
        public string chartValue2 = "";

        public string groupBy = "";

        /// <summary>
        /// Returns the trimmed, lowercased id, so " Top10 " gives "top10", the same value that
        /// SaveToXml and LoadFromXml store.
        /// </summary>
        public string GetHashKey()
        {
            return id.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Writes one CustomReportItem element with a child per field, and its child names must
        /// match the lowercase cases in LoadFromXml.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("CustomReportItem");
            xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("name", name);
            xmlWriter.WriteElementString("idReport", idReport.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("rowsToShow", rowsToShow.ToString());
            xmlWriter.WriteElementString("sortBy", sortBy);
            xmlWriter.WriteElementString("sortOrder", sortOrder.ToString());
            xmlWriter.WriteElementString("chartType", chartType);
            xmlWriter.WriteElementString("chartValue1", chartValue1);
            xmlWriter.WriteElementString("chartValue2", chartValue2);
            xmlWriter.WriteElementString("groupBy", groupBy);
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Expects the reader on a non-empty CustomReportItem start element and reads until its end
        /// tag, matching tag names case-insensitively. An empty child such as &lt;sortBy /&gt; has
        /// no text, so that field keeps its default.
        /// </summary>
        public static CustomReportItem LoadFromXml(XmlTextReader xmlReader)
        {
            CustomReportItem item = new CustomReportItem();

            string readTag = "";

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "customreportitem")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    readTag = xmlReader.Name;
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (readTag.ToLowerInvariant())
                    {
                        case "id":
                            // Normalised the same way as GetHashKey, so lookups by key match
                            // loaded items.
                            item.id = xmlReader.Value.Trim().ToLowerInvariant();
                            break;
                        case "name":
                            item.name = xmlReader.Value;
                            break;
                        case "idreport":
                            item.idReport = xmlReader.Value.Trim().ToLowerInvariant();
                            break;
                        case "rowstoshow":
                            // int.Parse throws on non-numeric text, and the exception leaves this
                            // method, so no partial item is returned.
                            item.rowsToShow = int.Parse(xmlReader.Value);
                            break;
                        case "sortby":
                            item.sortBy = xmlReader.Value;
                            break;
                        case "sortorder":
                            item.sortOrder = int.Parse(xmlReader.Value);
                            break;
                        case "charttype":
                            item.chartType = xmlReader.Value;
                            break;
                        case "chartvalue1":
                            item.chartValue1 = xmlReader.Value;
                            break;
                        case "chartvalue2":
                            item.chartValue2 = xmlReader.Value;
                            break;
                        case "groupby":
                            item.groupBy = xmlReader.Value;
                            break;
                    }
                }
            }

            return item;
        }
    }
}

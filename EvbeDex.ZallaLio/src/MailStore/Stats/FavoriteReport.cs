/*
 * Keeps a user's saved report settings and writes them to XML or reads them back. SaveToXml writes
 * one FavoriteReport element with one child element per field. LoadFromXml reads those children
 * from a streaming reader until the closing tag and matches them to fields by name. The id and
 * idReport values are trimmed and lowercased both when they are saved and when they are loaded, so
 * GetHashKey matches a record no matter how the stored case or spacing differs.
 */
using System;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class FavoriteReport
    {

        #region Operations

        /// <summary>
        /// Uses the same trim and lowercase form that SaveToXml writes, so a record gets the same
        /// key before and after a round trip.
        /// </summary>
        public string GetHashKey()
        {
            return id.Trim().ToLowerInvariant();
        }

        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("FavoriteReport");
            xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("name", name);
            xmlWriter.WriteElementString("idReport", idReport.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("defaultDateRange", defaultDateRange);
            // The two int fields are written with ToString(), and LoadFromXml reads them back with
            // int.Parse.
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
        /// The method calls Read before it looks at any node, so the reader should sit on or before
        /// the FavoriteReport start element. It stops at the matching end tag, compared without
        /// regard to case. If the input ends without that tag, it returns whatever it has read so
        /// far.
        /// </summary>
        public static FavoriteReport LoadFromXml(XmlTextReader xmlReader)
        {
            FavoriteReport favoriteReport = new FavoriteReport();
            string last = "";
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "favoritereport")
                    break;
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Keeps the name of the most recent start element so that the next text
                        // node can be assigned to it. The name is only replaced by the next start
                        // element and is not cleared at end tags.
                        last = xmlReader.Name;
                        break;
                    // An empty element produces no Text node, so the field keeps its default
                    // value. Element names that are not listed below are ignored.
                    case XmlNodeType.Text:
                        switch (last.ToLowerInvariant())
                        {
                            case "id": favoriteReport.id = xmlReader.Value.Trim().ToLowerInvariant(); break;
                            case "name": favoriteReport.name = xmlReader.Value; break;
                            case "idreport": favoriteReport.idReport = xmlReader.Value.Trim().ToLowerInvariant(); break;
                            case "defaultdaterange": favoriteReport.defaultDateRange = xmlReader.Value; break;
                            // int.Parse throws a FormatException on non-numeric text, and the
                            // exception leaves this method without returning a report.
                            case "rowstoshow": favoriteReport.rowsToShow = int.Parse(xmlReader.Value); break;
                            case "sortby": favoriteReport.sortBy = xmlReader.Value; break;
                            case "sortorder": favoriteReport.sortOrder = int.Parse(xmlReader.Value); break;
                            case "charttype": favoriteReport.chartType = xmlReader.Value; break;
                            case "chartvalue1": favoriteReport.chartValue1 = xmlReader.Value; break;
                            case "chartvalue2": favoriteReport.chartValue2 = xmlReader.Value; break;
                            case "groupby": favoriteReport.groupBy = xmlReader.Value; break;
                        }
                        break;
                }
            }

            return favoriteReport;
        }

        #endregion

        #region Data Members

        public string id = "";
        public string name = "";
        public string idReport = "";
        public string defaultDateRange = "";
        /// <summary>
        /// Used when the XML has no rowsToShow text.
        /// </summary>
        public int rowsToShow = 10;
        public string sortBy = "";
        public int sortOrder = 0;
        public string chartType = "";
        public string chartValue1 = "";
        public string chartValue2 = "";
        public string groupBy = "";

        #endregion

    }

}

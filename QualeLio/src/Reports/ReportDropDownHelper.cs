/*
 * Reads a menu-definition XML file and flattens its elements into drop-down list items. An element
 * becomes an item only if it passes the role and URL filters and has text. The constructor fixes
 * the file path and the two flags, and GetList streams the file once. It prefixes each item's text
 * with an indent that grows at every Expanded element and shrinks at each closing Node element.
 * Only elements whose NavigateUrl carries a reportId query parameter are kept, and that
 * parameter's value becomes the item value.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Xml;

namespace QualeLio.Reports
{
	public class ReportDropDownHelper
	{
        private string xmlFile;
        /// <summary>
        /// Must be true for an element whose Requires attribute is "systemadmin" (any case) to be
        /// listed.
        /// </summary>
        private bool isSA;
        /// <summary>
        /// Must be true for an element whose Requires attribute is "domainadmin" (any case) to be
        /// listed.
        /// </summary>
        private bool isDA;

		public ReportDropDownHelper(string xmlFile, bool isSA, bool isDA)
		{
            this.xmlFile = xmlFile;
            this.isSA = isSA;
            this.isDA = isDA;
		}

        public List<ListItem> GetList()
        {
            List<ListItem> list = new List<ListItem>();

            XmlTextReader reader = new XmlTextReader(this.xmlFile);
            // A null resolver stops the reader from fetching any external DTD or entity the file
            // names.
            reader.XmlResolver = null;

            // The indent prefix starts as a lone "|" for top level, and each open Expanded level
            // adds "--", so a child of one expanded node gets text like "|--Name".
            string levelString = "|";

            try
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            ListItem item = new ListItem();
                            // The Requires, Value and NavigateUrl lookups read the whole element's
                            // attributes by name, so they fail on the first pass before Text is
                            // set. Each break leaves only this attribute loop, and the item
                            // without text is dropped after it.
                            while (reader.MoveToNextAttribute())
                            {
                                if (reader["Requires"] != null)
                                {
                                    string role = reader["Requires"];
                                    if (role.ToLowerInvariant() == "domainadmin")
                                    {
                                        if (!isDA)
                                            break;
                                    }
                                    else if (role.ToLowerInvariant() == "systemadmin")
                                    {
                                        if (!isSA)
                                            break;
                                    }
                                }

                                // Elements with a Value attribute are never listed.
                                if (reader["Value"] != null)
                                    break;

                                if (reader["NavigateUrl"] != null)
                                {
                                    if (!reader["NavigateUrl"].ToLowerInvariant().Contains("?reportid="))
                                        break;
                                }

                                if (reader.Name == "Text")
                                {
                                    if (levelString != "|")
                                    {
                                        item.Text = levelString + EvbeDex.Common.ResourceManager.GetGlobalResourceString(reader["Text"].Replace("#", ""));
                                    }
                                    else
                                        item.Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString(reader["Text"].Replace("#", ""));
                                }

                                if (reader.Name == "NavigateUrl")
                                {
                                    string url = reader["NavigateUrl"];
                                    // 10 is the length of "?reportId=", so
                                    // "frmReport.aspx?reportId=ABC" yields Value "ABC". The
                                    // containment check above guarantees the marker is present.
                                    int tmpIndex = url.IndexOf("?reportId=", StringComparison.OrdinalIgnoreCase) + 10;
                                    string uri = url.Substring(tmpIndex, url.Length - tmpIndex);
                                    item.Value = uri;
                                }

                                // The deeper level applies to every later Text, so if Expanded
                                // comes before Text in the same element, that element itself is
                                // indented one level deeper.
                                if (reader.Name == "Expanded")
                                    levelString += "--";
                            }

                            // ListItem.Text is empty when neither text nor value was set, which
                            // drops filtered elements. An element with a report id but no Text
                            // shows the id as its text.
                            if (item.Text != "")
                                list.Add(item);


                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "Node")
                            {
                                // Removes one "--" per closing Node but never the leading "|".
                                // Self-closing Node elements produce no end element and so never
                                // shrink the level.
                                if (levelString.Length >= 3)
                                    levelString = levelString.Remove(1, 2);
                            }
                            break;
                    }

                }
                return list;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the file whether reading finished or threw.
                reader.Close();
                reader = null;
            }
        }
        public string XmlFile
        {
            get { return xmlFile; }
            set { this.xmlFile = value; }
        }

        public bool IsSA
        {
            get { return this.isSA; }
        }

        public bool IsDA
        {
            get { return this.isDA; }
        }
    }
}

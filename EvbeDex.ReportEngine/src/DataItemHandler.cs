using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.ReportEngine;

/// <summary>
/// Summary description for DataItemHandler
/// </summary>
public class DataItemHandler
{
    #region Private Members

    /// <summary>
    /// Each DataItem keeps parallel lists (Column, Title, ColType, FormatString, Align, DashOnNull,
    /// Visible, ImageUrl); index b in one list describes the same column as index b in every other
    /// list.
    /// </summary>
    private List<DataItem> dataItems;
    private string xmlFileUrl;

    #endregion Private Members

    #region Constructor Information
    public DataItemHandler()
    {
        dataItems = new List<DataItem>();
        xmlFileUrl = "";
    }

    public DataItemHandler(string xmlFileUrl)
    {
        dataItems = new List<DataItem>();
        this.xmlFileUrl = xmlFileUrl;
    }
    #endregion Constructor Information

    #region Public Functions

    /// <summary>
    /// This is a loading function, that will read the XML File that pertains to the definitions
    /// of the data that will be specified in the stored procedure and be called within the reports
    /// </summary>
    public void LoadDataItems()
    {
        // The reader is opened from xmlFileUrl as given; with the parameterless constructor that
        // is an empty string.
        XmlTextReader itemReader = new XmlTextReader(xmlFileUrl);
        try
        {
            while (itemReader.Read())
            {
                if (itemReader.Name == "DataItem")
                {
                    if (itemReader.HasAttributes)
                    {
                        DataItem di = new DataItem();
                        // Moving through the attributes leaves the reader on the last attribute,
                        // and LoadDataContents then reads on from that point up to the closing
                        // "DataItem" node. A self-closing element has no contents to read.
                        bool hasContents = !itemReader.IsEmptyElement;
                        while (itemReader.MoveToNextAttribute()) //this is added so the GUID and Friendly name attributes are set on each header element.  DO NOT REMOVE
                        {
                            if (itemReader.Name == "guid")
                                di.GUIDValue = itemReader.Value;
                            else if(itemReader.Name == "friendlyName")
                                di.FriendlyName = itemReader.Value;
                        }
                        if (hasContents)
                            LoadDataContents(itemReader, di);
                        // Items are appended in file order, so a GetValues element can only copy
                        // from items that appear earlier in the file.
                        dataItems.Add(di);
                    }
                }
            }

            // This runs once all items are read, so every item's lists are padded to its column
            // count.
            CheckListCount();
        }
        catch (Exception)
        {
            // Rethrowing keeps the original exception, and the finally block still closes the
            // reader.
            throw;
        }
        finally
        {
            itemReader.Close();
            itemReader = null;
        }
    }

    /// <summary>
    /// this by itself returns the DataItem based on a GUID
    /// </summary>
    /// <param name="guid">pass the GUID to meet data item for it</param>
    /// <returns>the datait</returns>
    public DataItem GetDataItem(string guid)
    {
        for (int a = 0; a < dataItems.Count; a++)
        {
            // Only the first item with a matching GUID is returned; null is returned when none
            // matches. A null GUIDValue on a stored item is not guarded here.
            if (dataItems[a].GUIDValue.EqualsInvariant(guid))
                return dataItems[a];
        }

        return null;
    }

    /// <summary>
    /// This gets the value(s) of a column stored within the datasource from the top most level.
    /// The only reserved name in XML definition is default.
    /// </summary>
    /// <param name="column">The name of xml value, to lookup the column.</param>
    /// <returns>return the data item based on the children's values</returns>
    public DataItem GetDataItemValue(string column)
    {
        // "default" is reserved in any letter case and always gives null. Any other name returns a
        // one-column DataItem built from the first item holding that column.
        if (column.ToLowerInvariant() != "default")
        {
            for (int a = 0; a < dataItems.Count; a++)
            {
                bool foundFlag = false;
                //Loop through the column items within the table
                for (int b = 0; b < dataItems[a].Column.Count; b++)
                {
                    if (column.EqualsInvariant(dataItems[a].Column[b]))
                    {
                        foundFlag = true;
                        // The copy holds only the column-level lists, taken from index b.
                        // QueryName, GUIDValue and FriendlyName are left at their DataItem
                        // defaults.
                        return new DataItem
                        {
                            Align = { dataItems[a].Align[b] },
                            ColType = { dataItems[a].ColType[b] },
                            Column = { dataItems[a].Column[b] },
                            DashOnNull = { dataItems[a].DashOnNull[b] },
                            FormatString = { dataItems[a].FormatString[b] },
                            ImageUrl = { dataItems[a].ImageUrl[b] },
                            Visible = { dataItems[a].Visible[b] },
                            Title = { dataItems[a].Title[b] },
                        };
                    }
                }
                if (foundFlag == true)
                    break;
            }
        }
        return null;       
    }

    /// <summary>
    /// This reads forward until the reader sits on a node named "DataItem", so it also stops on the
    /// closing DataItem tag.
    /// </summary>
    private void LoadDataContents(XmlTextReader xmlRead, DataItem di)
    {
        //Read
        while (xmlRead.Name != "DataItem")
        {
            // Read runs before the tests, so the node the caller left the reader on is never
            // examined here.
            xmlRead.Read();
            //Setup the tags
            //Load the default information
            if (xmlRead.Name == "QueryName")
                di.QueryName = xmlRead["value"];

            //Set all Column information based on a ton of strings
            if (xmlRead.Name == "GetValues")
            {
                while (xmlRead.MoveToNextAttribute())
                {
                    if (xmlRead.Name == "queryName")
                    {
                        // A GetValues element copies every column setting from each earlier item
                        // whose QueryName matches after trimming. If several items match, their
                        // columns are all appended in order.
                        foreach (DataItem collectionItem in dataItems)
                        {
                            //manage the strings so no additional whitespace exists
                            if (collectionItem.QueryName.Trim().EqualsInvariant(xmlRead.Value.Trim()))
                            {
                                di.Column.AddRange(collectionItem.Column);
                                di.Title.AddRange(collectionItem.Title);
                                di.ColType.AddRange(collectionItem.ColType);
                                di.FormatString.AddRange(collectionItem.FormatString);
                                di.Align.AddRange(collectionItem.Align);
                                di.DashOnNull.AddRange(collectionItem.DashOnNull);
                                di.Visible.AddRange(collectionItem.Visible);
                                di.ImageUrl.AddRange(collectionItem.ImageUrl);
                            }
                        }
                    }
                }
            }

            // This is reset for each node, so a title only stands in for the generated title of a
            // "column" attribute on the same Value element.
            int titleLocationChanger = -1; //For column type tags, if the title tag exists, it replaces whats generated from the datasource

            //Set all Column information to the start type if searching default
            if (xmlRead.Name == "Value")
            {
                while (xmlRead.MoveToNextAttribute())
                {
                    if (xmlRead.Name == "column")
                    {
                        di.Column.Add(xmlRead.Value);
                        // This records where the generated "~ReportColTitle_" placeholder sits, so
                        // a later title attribute can replace it. A title read earlier is kept.
                        if (titleLocationChanger == -1)
                        {
                            di.Title.Add("~ReportColTitle_" + xmlRead.Value);
                            titleLocationChanger = di.Title.Count - 1;
                        }
                    }
                    //Set the Column Type associated with the reports
                    else if (xmlRead.Name == "coltype")
                    {
                        di.ColType.Add(xmlRead.Value);
                    }
                    else if (xmlRead.Name == "formatString") {
                        string format = xmlRead.Value.Trim();
                        di.FormatString.Add(format);
                    }
                    //Set the alignment of the rendered column
                    else if (xmlRead.Name == "align")
                    {
                        string algnVal = xmlRead.Value.Trim() == "" ? "left" : xmlRead.Value.Trim();
                        di.Align.Add(algnVal);
                    }
                    //Overwrite the default setting displayed in column titles
                    else if (xmlRead.Name == "title")
                    {
                        if (titleLocationChanger != -1)
                        {
                            // The placeholder is removed and the new title is appended at the end.
                            // This keeps the same position only because the placeholder was the
                            // last title added.
                            di.Title.RemoveAt(titleLocationChanger);
                        }

                        di.Title.Add(xmlRead.Value);
                        titleLocationChanger = di.Title.Count - 1;

                    }
                    //Set if nulls are written as '-' by default
                    else if (xmlRead.Name == "dashOnNull")
                    {
                        bool dashOnNull = true;
                        // A missing or unparsable value counts as true. For example, "yes" gives
                        // true.
                        di.DashOnNull.Add(bool.TryParse(xmlRead.Value, out dashOnNull) ? dashOnNull : true);
                    }
                    //Set if the column is visible within the table by default
                    else if (xmlRead.Name == "visible")
                    {
                        bool visible = true;
                        di.Visible.Add(bool.TryParse(xmlRead.Value, out visible) ? visible : true);
                    }
                    //Set if the column value should render as an image
                    else if (xmlRead.Name == "imageUrl")
                    {
                        di.ImageUrl.Add(xmlRead.Value);
                    }
                }
                // Padding after each Value element keeps all the parallel lists as long as Column,
                // so the next Value element's attributes line up by index.
                CheckDataItem(di, di.Column.Count);
            }
        }
    }

    /// <summary>
    /// tests if count of columns, titles, aligns, and types are the same, if not, will do
    /// </summary>
    private void CheckListCount()
    {
        for (int i = 0; i < dataItems.Count; i++)
        {
            int cColumn = dataItems[i].Column.Count;
            CheckDataItem(dataItems[i], cColumn);
        }
    }

    /// <summary>
    /// Each list that is shorter than cColumn is padded with a default. Lists that are longer are
    /// left as they are.
    /// </summary>
    private void CheckDataItem(DataItem item, int cColumn)
    {
        while (item.ColType.Count < cColumn)
            item.ColType.Add("STRING");

        while (item.FormatString.Count < cColumn)
            item.FormatString.Add("{0}");

        while (item.Align.Count < cColumn)
            item.Align.Add("left");

        while (item.Title.Count < cColumn)
            item.Title.Add("~ReportColTitle_" + item.Column[item.Title.Count - 1]);

        while (item.DashOnNull.Count < cColumn)
            item.DashOnNull.Add(true);

        while (item.Visible.Count < cColumn)
            item.Visible.Add(true);

        while (item.ImageUrl.Count < cColumn)
            item.ImageUrl.Add("");
    }
    #endregion Public Functions

    #region Properties

    public List<DataItem> DataItems {
        get { return dataItems; }
        set { dataItems = value; }
    }

    public string XmlFileUrl {
        get { return xmlFileUrl; }
        set { xmlFileUrl = value; }
    }

    #endregion Promeperties
}

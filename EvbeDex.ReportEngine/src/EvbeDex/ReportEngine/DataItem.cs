using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// A set of report columns as DataItems.xml describes them. The lists are parallel: index i of
    /// each list describes Column[i].
    /// </summary>
    public class DataItem
    {
        #region Private Members

        private string guidValue;
        private string friendlyName;
        private string queryName;
        private List<string> column;
        private List<string> title;
        private List<string> colType;
        private List<string> formatString;
        private List<string> align;
        private List<bool> dashOnNull;
        private List<bool> visible;
        private List<string> imageUrl;

        #endregion Private Members

        #region Constructors

        public DataItem()
        {
            guidValue = "";
            friendlyName = "";
            queryName = "";
            column = new List<string>();
            title = new List<string>();
            colType = new List<string>();
            formatString = new List<string>();
            align = new List<string>();
            dashOnNull = new List<bool>();
            visible = new List<bool>();
            imageUrl = new List<string>();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// A copy with its own lists, so a report can change its columns without changing the
        /// loaded item.
        /// </summary>
        public DataItem Copy()
        {
            DataItem di = new DataItem();
            di.guidValue = guidValue;
            di.friendlyName = friendlyName;
            di.queryName = queryName;
            di.column.AddRange(column);
            di.title.AddRange(title);
            di.colType.AddRange(colType);
            di.formatString.AddRange(formatString);
            di.align.AddRange(align);
            di.dashOnNull.AddRange(dashOnNull);
            di.visible.AddRange(visible);
            di.imageUrl.AddRange(imageUrl);
            return di;
        }

        #endregion Public Methods

        #region Properties

        public string GUIDValue
        {
            get { return guidValue; }
            set { guidValue = value; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        public string QueryName
        {
            get { return queryName; }
            set { queryName = value; }
        }

        public List<string> Column
        {
            get { return column; }
        }

        public List<string> Title
        {
            get { return title; }
        }

        public List<string> ColType
        {
            get { return colType; }
        }

        public List<string> FormatString
        {
            get { return formatString; }
        }

        public List<string> Align
        {
            get { return align; }
        }

        public List<bool> DashOnNull
        {
            get { return dashOnNull; }
        }

        public List<bool> Visible
        {
            get { return visible; }
        }

        public List<string> ImageUrl
        {
            get { return imageUrl; }
        }

        #endregion Properties
    }
}

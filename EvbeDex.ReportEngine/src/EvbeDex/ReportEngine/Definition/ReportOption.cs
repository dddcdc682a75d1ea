using System;
using System.Collections.Generic;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// One choice of the report console (MaxRows, Sort, SortOrder, Chart, Value1, Value2, GroupBy)
    /// and the values offered for it.
    /// </summary>
    public class ReportOption
    {
        #region Private Members

        private string name;
        private bool visible;
        private List<string> values;

        #endregion Private Members

        #region Constructors

        public ReportOption(string name, bool visible)
        {
            this.name = name;
            this.visible = visible;
            values = new List<string>();
        }

        #endregion Constructors

        #region Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public List<string> Values
        {
            get { return values; }
        }

        #endregion Properties
    }
}

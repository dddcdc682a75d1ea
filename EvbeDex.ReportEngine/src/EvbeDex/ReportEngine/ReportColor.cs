using System;
using System.Drawing;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// One colour of the colour wheel.
    /// </summary>
    public class ReportColor
    {
        #region Private Members

        private Color datColor;

        #endregion Private Members

        #region Constructors

        public ReportColor(Color datColor)
        {
            this.datColor = datColor;
        }

        #endregion Constructors

        #region Properties

        public Color DatColor
        {
            get { return datColor; }
            set { datColor = value; }
        }

        #endregion Properties
    }
}

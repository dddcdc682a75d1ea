using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace EvbeDex.ReportEngine
{
    /// <summary>
    /// The colours the charts use in turn, read from Colors.xml: one Color element with an html
    /// colour ("#4F81BD" or a name) in its value attribute for each colour.
    /// </summary>
    public class ColorWheel
    {
        #region Private Members

        private List<ReportColor> rptColors;

        #endregion Private Members

        #region Constructors

        public ColorWheel()
        {
            rptColors = new List<ReportColor>();
        }

        public ColorWheel(string xmlFile)
        {
            rptColors = new List<ReportColor>();
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFile);
            foreach (XmlElement el in doc.GetElementsByTagName("Color"))
            {
                rptColors.Add(new ReportColor(ColorTranslator.FromHtml(el.GetAttribute("value").Trim())));
            }
        }

        #endregion Constructors

        #region Properties

        public List<ReportColor> RptColors
        {
            get { return rptColors; }
        }

        #endregion Properties
    }
}

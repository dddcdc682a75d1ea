using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ReportEngine.Definition;

namespace EvbeDex.ReportEngine.Definition
{
    /// <summary>
    /// This class represents the definition of the summary made at the top of the report in sidebar.
    /// </summary>
    public class ReportTopSummary
    {
        #region private members
        string bodyText;
        string headText;
        List<string> summaryRows;
        #endregion private members

        #region public properties

        public string BodyText {
            get { return bodyText; }
            // Setting BodyText clears SummaryRows, and setting SummaryRows empties BodyText, so
            // only one of the two is kept at a time.
            set { bodyText = value; summaryRows.Clear();}
        }

        public string HeadText {
            get { return headText; }
            set { headText = value; }
        }

        public List<string> SummaryRows {
            get { return summaryRows; }
            set { summaryRows = value; bodyText = "";}
        }
        #endregion public properties

        public ReportTopSummary()
        {
            bodyText = "";
            headText = "";
            summaryRows = new List<string>();
        }

        /// <summary>
        /// This renders the top summary depending on its state of rows and definition. If
        /// both the body and summary rows are empty, only the table and its header are written.
        /// </summary>
        public string Render() {
            StringBuilder sb = new StringBuilder();

            sb.Append(@"<table class=""ReportSummaryTable"" cellpadding=""0"" cellspacing=""0"">");
            if (!String.IsNullOrEmpty(headText))
            {
                // headText, bodyText and rows are inserted as raw HTML without encoding.
                sb.Append(@"<tr><td class=""ReportSummaryHeader"">" + headText + @"</td></tr>");
            }
            // BodyText takes priority. The rows are written only when BodyText is empty.
            if (!String.IsNullOrEmpty(bodyText))
            {
                sb.Append(@"<tr><td>" + bodyText + "</td></tr>");
            }
            else if (summaryRows.Count > 0)
            {
                foreach (String rowItem in summaryRows)
                {
                    sb.Append(@"<tr><td>" + rowItem + @"</td></tr>");                       
                }
            }
            sb.Append(@"</table>");

            return sb.ToString();
        }

        public void GenerateSummaryHTML(List<SummaryItem> input)
        {
            StringBuilder renderer = new StringBuilder();
            foreach (SummaryItem summaryItem in input)
            {
                // Pairs with an empty right value are skipped. When none are left, BodyText is set
                // to empty, which also clears SummaryRows.
                if (summaryItem.RightValue.HasValue())
                {
                    renderer.AppendFormat(@"<div class=""ReportSummaryLine""><span class=""ReportSummaryLabel"">{0}: </span><span class=""ReportSummaryField"">{1}</span></div>", summaryItem.LeftValue, summaryItem.RightValue);
                }
            }
            if (renderer.Length > 0) BodyText = @"<div class=""ReportSummary"">" + renderer + @"</div>";
            else BodyText = String.Empty;
        }
    } //end class

    #region public classes

    public class SummaryItem
    {
        /// <summary>
        /// The label or "left" value to pair up in a key -> value setup
        /// </summary>
        public string LeftValue { get; set; }
        /// <summary>
        /// The value that would be displayed along with the LeftValue
        /// </summary>
        public string RightValue { get; set; }
        /// <summary>
        /// This is called on to set both values in the summary pair.
        /// </summary>
        public SummaryItem(string name, string val) {
            // Null becomes "" and surrounding whitespace is trimmed, so a value of only spaces
            // counts as empty.
            LeftValue = (name ?? "").Trim();
            RightValue = (val ?? "").Trim();
        }
    }


    #endregion public classes

}

/*
 * Creates or edits a scheduled e-mail report. A 'new' query value means create mode and an 'edit'
 * value holds the report guid; any other request is sent back to the list. On first load, one
 * raw-HTML checkbox is written per available report, with those in the edited report pre-checked.
 * Saving gathers the posted checkbox names, fills an EmailReport, adds or updates it remotely and
 * returns to the list.
 */
using System;

using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using EvbeDex.ZallaLio.Remoting;
using static EvbeDex.Web.ChartHelper;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.ChartRendering;
using QualeLio.UserControls;



namespace QualeLio.SystemAdmin.Reports
{
    public partial class frmEmailReport : CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            SaveImageButton.Click += new EventHandler(SaveImageButton_Click);
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }


        /// <summary>
        /// Item values are the enum member names, which SaveImageButton_Click parses back with
        /// Enum.Parse.
        /// </summary>
        private void SetLinks()
        {         
            ddFrequency.Items.Add(new ListItem(PageString("Daily"), EmailReportFrequency.Daily.ToString()));
            ddFrequency.Items.Add(new ListItem(PageString("Weekly"), EmailReportFrequency.Weekly.ToString()));
            ddFrequency.Items.Add(new ListItem(PageString("Monthly"), EmailReportFrequency.Monthly.ToString()));         
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            SetLinks();
            if (!IsPostBack)
            {
                if (Request.QueryString["new"] != null)
                {
                    ReportingReport[] currReports = RemoteWrapper.GetReportList(Global.CurrentUser);
                    foreach (ReportingReport r in currReports)
                    {
                        // Checkboxes are plain HTML rather than server controls, so their state
                        // returns only as form keys; name and id share the encoded 'chkRpt_'+guid
                        // so the label targets its box.
                        reportList.Text += string.Format("<input name=\"{0}\" id=\"{0}\" type=\"checkbox\"><label for=\"{0}\">{1}</label><br/>", HttpUtility.HtmlAttributeEncode("chkRpt_" + r.guid), HttpUtility.HtmlEncode(r.name));                        
                    }
                }
                else  if (Request.QueryString["edit"] != null)
                {
                    // Guids already in the edited report, used to pre-check boxes.
                    Dictionary<string, bool> checkedReports = new Dictionary<string, bool>();
                    string guid = Request.QueryString["edit"];
                    EmailReport oReport = RemoteWrapper.GetEmailReport(Global.CurrentUser, guid);
                    foreach (string r in oReport.reports)
                    {
                        checkedReports[r] = true;
                    }

                    txtMailFrom.Text = oReport.mailFrom;
                    txtMailTo.Text = oReport.sendTo;
                    txtReportName.Text = oReport.name;
                    ddFrequency.SelectedValue = oReport.freq.ToString();

                    ReportingReport[] currReports = RemoteWrapper.GetReportList(Global.CurrentUser);
                    foreach (ReportingReport r in currReports)
                    {
                        string check = "";
                        if (checkedReports.ContainsKey(r.guid)) check="checked=\"checked\"";
                        // Only reports whose guid is in the set get the checked attribute.
                        reportList.Text += string.Format("<input name=\"{0}\" id=\"{0}\" type=\"checkbox\" {2}><label for=\"{0}\">{1}</label><br/>", HttpUtility.HtmlAttributeEncode("chkRpt_" + r.guid), HttpUtility.HtmlEncode(r.name), check);                        
                    }                    
                }
                else
                    Response.Redirect("frmEmailReports.aspx");
            }
        }


        /// <summary>
        /// Unchecked HTML boxes are not posted, so each matching form key is a checked report; the
        /// guid is everything after the first seven characters, the length of 'chkRpt_'. Example:
        /// key 'chkRpt_ab12' yields 'ab12'.
        /// </summary>
        private void GetCheckedReports(ControlCollection cc, ref List<string> reports)
        {
            foreach (string f in Request.Form.Keys)
            {
                if (f.Contains("chkRpt_"))
                {
                    int index = f.IndexOf("chkRpt_");
                    string tmpreport = f.Substring(7);
                    reports.Add(tmpreport);
                }
            }
        }


        private void SaveImageButton_Click(object sender, EventArgs e)
        {
            // An empty name stops the save and shows the error without redirecting.
            if (txtReportName.Text == "")
            {
                ResultFailure = PageString("ErrorName");
                return;
            }

            EmailReport rpt = new EmailReport();

            rpt.name = txtReportName.Text;
            rpt.mailFrom = txtMailFrom.Text;
            // A fresh guid serves new reports; in edit mode it is replaced by the query-string
            // guid so the update targets the existing report.
            rpt.guid = Guid.NewGuid().ToString("n");
            rpt.freq = (EmailReportFrequency)Enum.Parse(typeof(EmailReportFrequency), ddFrequency.SelectedValue);
            rpt.sendTo = txtMailTo.Text;
             
            // Guids are appended with Add, so rpt.reports must already be a list on a new
            // EmailReport.
            GetCheckedReports(this.Controls, ref rpt.reports);

            if (Request.QueryString["new"] != null)
            {
                RemoteWrapper.AddEmailReport(Global.CurrentUser, rpt);
            }
            else if (Request.QueryString["edit"] != null)
            {
                rpt.guid = Request.QueryString["edit"];
                RemoteWrapper.UpdateEmailReport(Global.CurrentUser, rpt);
            }

            // Returns to the list in both modes.
            Response.Redirect("frmEmailReports.aspx");
        }
    }
}

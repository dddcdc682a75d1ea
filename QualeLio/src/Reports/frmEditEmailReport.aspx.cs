/*
 * Edits one scheduled email report. A first request fills the format and frequency lists, then
 * either loads the existing report named by the emailID query value or lists the custom reports
 * for a new one. Saving splits and checks the To and CC addresses, builds or reloads the
 * EmailReport and overwrites its fields from the form. It then calls ReportHelper to update or add
 * the report and goes back to the report list. The level query value, read through isUser, is
 * passed to every ReportHelper call and kept on the return address.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using QualeLio.HelperClasses;
using EvbeDex.Reports;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Common;

namespace QualeLio.Reports
{
    public partial class frmEditEmailReport : CustomPage
    {
        #region init

        /// <summary>
        /// True only when the level query value is exactly "user", case-sensitive; a missing, empty
        /// or other value gives false.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (String.IsNullOrEmpty(Request.QueryString["level"]))
                {
                    return false;
                }
                else if (Request.QueryString["level"] == "user")
                    return true;
                return false;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            ReportHelper.RedirectIfNotEnterprise(true);
            Title = GlobalString("@ScheduledEmailReports");
            chkCharts.Text = GlobalString("@EnableCharts");
            if(!IsPostBack)
            {
                // The values "0" and "1" are what drpEmailFormat_SelectedIndexChanged and the
                // saved emailFormat compare against; only "0" offers charts.
                drpEmailFormat.Items.Add(new ListItem(GlobalString("UserControls.Popups.frmEmailReport_HTMLPlain"), "0"));
                drpEmailFormat.Items.Add(new ListItem(GlobalString("UserControls.Popups.frmEmailReport_Plain"), "1"));

                // Values "1" to "3" must stay in step with GetFreq and GetFromFreq.
                drpFrequency.Items.Add(new ListItem(GlobalString("@Daily"), "1"));
                drpFrequency.Items.Add(new ListItem(GlobalString("@Weekly"), "2"));
                drpFrequency.Items.Add(new ListItem(GlobalString("@Monthly"), "3"));

                chkCharts.Checked = true;

                EmailReport emailReport;

                // The presence of emailID alone selects edit mode; SaveIcon_Click makes the same
                // test to choose update over add.
                if (Request.QueryString["emailID"] != null)
                {
                    UsedReportItem.Visible = true;

                    emailReport = ReportHelper.GetEmailReport(Request.QueryString["emailID"], isUser);
                    lblUsedItemContent.Text = emailReport.name;
                    txtTo.Text = emailReport.sendTo;
                    txtCC.Text = emailReport.sendCc;
                    
                    txtMessage.Text = emailReport.message;
                    txtSubject.Text = emailReport.subject;
                    chkCharts.Checked = emailReport.useCharts;
                    drpEmailFormat.SelectedValue = emailReport.emailFormat.ToString();
                    drpFrequency.SelectedValue = GetFromFreq(emailReport.frequency);

                    // Called with null arguments to bring the charts checkbox in line with the
                    // loaded format: any format other than "0" hides it and unchecks it.
                    drpEmailFormat_SelectedIndexChanged(null, null);

                }
                else
                {
                    ReportItem.Visible = true;


                    System.Collections.Generic.List<ListItem> theList = SortListItems();
                    // SortListItems always adds a header item, so a count of one means there are
                    // no custom reports; the list is still filled so the header shows.
                    if (theList.Count <= 1)
                    {
                        // No Custom Reports have been created
                        ResultFailure = PageString("RptNoCustom");
                    }
                    for (int i = 0; i < theList.Count; i++)
                    {
                        drpReportItem.Items.Add(theList[i]);
                    }

                    txtTo.Text = Global.CurrentUser.EmailAddress == "admin@" ? "" : Global.CurrentUser.EmailAddress;

                    

                    

                }

            }
        }
        #endregion

        #region sorting

        /// <summary>
        /// Returns the custom reports as list items sorted by name, behind a header item with an
        /// empty value. Each title gets the prefix "|-- " before sorting, and since every title
        /// shares it the order is the order of names: "Sales" and "Audit" become "|-- Audit" then
        /// "|-- Sales". SaveIcon_Click strips the prefix again and treats the header's empty value
        /// as no choice.
        /// </summary>
        private System.Collections.Generic.List<ListItem> SortListItems()
        {
            DataTable dtList = new DataTable();

            dtList.Columns.Add("Title", typeof(string));
            dtList.Columns.Add("ID", typeof(string));

            DataRow tempRow;
            
            CustomReport[] reportList = ReportHelper.GetCustomReports(Global.CurrentAdmin == null);

            for (int i = 0; i < reportList.Length; i++)
            {
                tempRow = dtList.NewRow();
                tempRow["Title"] = "|-- " + reportList[i].name;
                tempRow["ID"] = reportList[i].id;
                dtList.Rows.Add(tempRow);
            }
           
            DataRow[] sortedRows = dtList.Select("", "[Title] ASC");

            System.Collections.Generic.List<ListItem> returnList = new System.Collections.Generic.List<ListItem>();

            ListItem tempItem = new ListItem();
            tempItem.Text = GlobalString("@CustomReports");
            tempItem.Value = "";
            returnList.Add(tempItem);
            foreach (DataRow sortedRow in sortedRows)
            {
                tempItem = new ListItem();
                tempItem.Text = sortedRow["Title"].ToString();
                tempItem.Value = sortedRow["ID"].ToString();
                returnList.Add(tempItem);
            }           

            return returnList;
        }

        #endregion

        #region events

        protected void SaveIcon_Click(object sender, EventArgs e)
        {
            string[] emailTo = txtTo.Text.Replace(',', ' ').Replace(';', ' ').Replace("\"", " ").Replace('<', ' ').Replace('>', ' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            string[] emailCC = txtCC.Text.Replace(',', ' ').Replace(';', ' ').Replace("\"", " ").Replace('<', ' ').Replace('>', ' ').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            
            // Checked only while the report list is visible; in edit mode the report comes from
            // emailID instead.
            if (drpReportItem.Visible == true && drpReportItem.Items.Count <= 1)
            {
                // No Custom Reports have been created
                ResultFailure = PageString("RptNoCustom");
                return;
            }
            if (drpReportItem.Visible == true && drpReportItem.SelectedValue == "")
            {
                ResultFailure = PageString("RptItemNull");
                return;
            }
            

            if (emailTo.Length == 0)
            {
                ResultFailure = PageString("ToFieldNull");
                return;
            }
            for (int i = 0; i < emailTo.Length; i++)
            {
                if (!Parser.VerifyEmail(emailTo[i].Trim()))
                {
                    ResultFailure = PageString("ToFieldNull");
                    return;
                }
            }
            // CC is optional, and text made only of separators splits into no tokens and passes.
            if (txtCC.Text.Length > 0)
            {
                for (int i = 0; i < emailCC.Length; i++)
                {
                    if (!Parser.VerifyEmail(emailCC[i].Trim()))
                    {
                        ResultFailure = PageString("CCFieldNull");
                        return;
                    }
                }
            }


            if (drpReportItem.SelectedValue != "" || lblUsedItemContent.Text != "")
            {                                
               
                EmailReport emailReport = new EmailReport();

                // In edit mode the stored report is reloaded so that fields the form does not
                // show, such as idReport, are kept; in add mode only idReport comes from the list.
                if (Request.QueryString["emailID"] != null)
                {                               
                    emailReport = ReportHelper.GetEmailReport(Request.QueryString["emailID"], isUser);
                }
                else
                {
                    emailReport.idReport = drpReportItem.SelectedValue;
                }

                // Every editable field is blanked and then set again from the form. Nothing below
                // sets defaultDateRange, so a saved report ends with it empty.
                ClearValues(emailReport);
                emailReport.sendTo = txtTo.Text;
                emailReport.sendCc = txtCC.Text;                
                emailReport.message = txtMessage.Text;
                emailReport.subject = txtSubject.Text;
                emailReport.emailFormat = drpEmailFormat.SelectedValue;
                // A list value outside "1" to "3" maps to Daily.
                emailReport.frequency = GetFreq(drpFrequency.SelectedValue);
                    
                // In edit mode drpReportItem is never filled, so its count is zero and the label's
                // name is kept; otherwise the selected title loses its "|--" prefix.
                emailReport.name = (drpReportItem.Items.Count > 0) ? drpReportItem.SelectedItem.Text.Replace("|--", "").Trim() : lblUsedItemContent.Text;
                emailReport.useCharts = chkCharts.Checked;

                if (Request.QueryString["emailID"] != null)
                {
                    ReportHelper.UpdateEmailReport(emailReport, isUser); 
                }
                else
                {
                    ReportHelper.AddEmailReport(emailReport, isUser);
                }
                
                // level=user is added back only when isUser is true, so the list page opens in the
                // same scope.
                Response.Redirect(WebPath.VirtualAppPath + "Reports/frmEditEmailReports.aspx" + (isUser? "?level=user" : ""));
            }
            else
            {
                ResultFailure = GetPageResourceString("EmailErrorString");
            }

        }

        private EmailReportFrequency GetFreq(string selection)
        {
            switch (selection.ToLowerInvariant())
            {
                case "1":
                    return EmailReportFrequency.Daily;
                case "2":
                    return EmailReportFrequency.Weekly;
                case "3":
                    return EmailReportFrequency.Monthly;
                default:
                    return EmailReportFrequency.Daily;
            }
        }

        /// <summary>
        /// Inverse of GetFreq; any value other than the three returns null.
        /// </summary>
        private string GetFromFreq(EmailReportFrequency selection)
        {
            switch (selection)
            {
                case EmailReportFrequency.Daily:
                    return "1";
                case EmailReportFrequency.Weekly:
                    return "2";
                case EmailReportFrequency.Monthly:
                    return "3";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the text fields to empty strings and useCharts to false, and leaves idReport and
        /// frequency as they are.
        /// </summary>
        public void ClearValues(EmailReport emailReport)
        {
            emailReport.defaultDateRange = "";
            emailReport.emailFormat = "";
            emailReport.message = "";
            emailReport.name = "";
            emailReport.sendCc = "";            
            emailReport.sendTo = "";
            emailReport.subject = "";
            emailReport.useCharts = false;
        }

        protected void CancelIcon_Click(object sender, EventArgs e)
        {
            Response.Redirect(WebPath.VirtualAppPath + "Reports/frmEditEmailReports.aspx" + (isUser ? "?level=user" : ""));
        }

        #endregion

        /// <summary>
        /// Charts are offered only for format "0". Choosing another format also unchecks them, so
        /// useCharts saves as false.
        /// </summary>
        protected void drpEmailFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (drpEmailFormat.SelectedValue == "0")
            {
                chkCharts.Visible = true;
            }
            else
            {
                chkCharts.Visible = false;
                chkCharts.Checked = false;
            }
        }
    }
}

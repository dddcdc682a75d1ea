/*
 * Popup that emails one or more reports. On first load it stores a fresh GUID in a hidden field
 * and prefills the recipient. It also offers HTML or plain format and shows the name of the report
 * chosen by the reportType and reportID query values. SendEmail_Click checks recipients and the
 * recipient limit, builds the reports with the shared date range, group-by and any permitted
 * domain or user drill-down, then sends them. On failure it clears the session entry keyed by that
 * GUID. Each report's title gets the level it covers, and a level the user may not see redirects
 * to their mail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Reports;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ReportEngine.Mail;
using EvbeDex.ReportEngine;
using EvbeDex.ReportEngine.Definition;
using EvbeDex.Common;
using EvbeDex.Web;

namespace QualeLio.UserControls.Popups
{
    public partial class frmEmailReport : CustomPage
    {
        /// <summary>
        /// True only when level is exactly "user" (case-sensitive); a missing, empty or other value
        /// means admin-level reporting.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (String.IsNullOrEmpty(Request.QueryString["level"]))
                    return false;

                if (Request.QueryString["level"] == "user")
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Looked up through the user cache again on every access.
        /// </summary>
        private UserMailSettingsData UserSettingsData
        {
            get
            {
                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ReportHelper.RedirectIfNotEnterprise(isUser);

            this.Title = GlobalString("@EmailReports");
            chkCharts.Text = GlobalString("@EnableCharts");

            PopupStyle = PopupType.DataEntry;

            //Set no cache so it works with Back/Forward Cache (Firefox)
            AddNoCacheHeadItems();

            if (!IsPostBack)
            {
                // The 32-hex-digit GUID suffixes the "sendmail" session key that failed sends
                // clear, so each open popup has its own entry.
                HiddenGuid.Value = Guid.NewGuid().ToString("n");

                // The bare "admin@" address is not prefilled, which leaves the field empty.
                txtTo.Text = Global.CurrentUser.EmailAddress == "admin@" ? "" : Global.CurrentUser.EmailAddress;

                // Value "0" means HTML and "1" means plain; the send logic and the format change
                // handler test these values.
                drpEmailFormat.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("HTMLPlain"), "0"));
                drpEmailFormat.Items.Add(new System.Web.UI.WebControls.ListItem(PageString("Plain"), "1"));

                chkCharts.Checked = true;

                // reportType must be present. Each case passes reportID in a different argument
                // slot of DetermineEmailReportName, and an unknown type leaves the label empty.
                switch (Request.QueryString["reportType"].ToString())
                {
                    case "custom":
                        lblReportItemContent.Text = ReportHelper.DetermineEmailReportName(Request.QueryString["reportID"], "", "", isUser);
                        break;
                    case "favorite":
                        lblReportItemContent.Text = ReportHelper.DetermineEmailReportName("", Request.QueryString["reportID"], "", isUser);
                        break;
                    case "reportitem":
                        lblReportItemContent.Text = ReportHelper.DetermineEmailReportName("", "", Request.QueryString["reportID"], isUser);
                        break;
                }
            }

        }

        protected void SendEmail_Click(object sender, EventArgs e)
        {
            //Check To address exists
            if (txtTo.Text.Trim() == "")
            {
                ResultFailure = PageString("NoRecipients");
                return;
            }

            if (!VerifyInput())
            {
                this.Session["sendmail" + HiddenGuid.Value] = null;
                return;
            }

            // To and CC are counted together for the limit. An empty CC adds nothing, because only
            // tokens containing "@" survive parsing.
            string[] toAddresses = ParseAddresses(txtTo.Text + ", " + txtCC.Text);

            // System admins get a fixed cap of 500, and others use their domain's maxRecipients,
            // where zero or less means no limit.
            int maxRecips = 500;
            if (!Global.CurrentUser.securityFlags.IsSystemAdmin)
                maxRecips = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).maxRecipients;
            // Over the limit, the send is abandoned without a message.
            if (toAddresses.Length > maxRecips && maxRecips > 0)
            {
                this.Session["sendmail" + HiddenGuid.Value] = null;
                return;
            }

            try
            {
                // Charts are included only in HTML format with the checkbox ticked.
                bool showCharts = true;
                if (drpEmailFormat.SelectedValue == "1")
                    showCharts = false;
                if (!chkCharts.Checked)
                    showCharts = false;

                EmailReportSettings email = new EmailReportSettings();
                email.Body = txtMessage.Text;
                email.From = Global.CurrentUser.EmailAddress;
                email.FromName = Global.CurrentUser.UserName;
                email.CC = ParseAddresses(txtCC.Text);
                email.IncludeCharts = showCharts;
                email.Subject = txtSubject.Text;
                // To and CC are set separately on the message, while toAddresses holds both for
                // delivery.
                email.To = ParseAddresses(txtTo.Text);
                email.Format = drpEmailFormat.SelectedValue == "0" ? "html" : "plain";

                email.Reports = CreateReports();
                // Report styling comes from the current theme's reports stylesheet, mapped to a
                // file path.
                email.CssFilePath = Server.MapPath(WebPath.VirtualAppPath + "App_Themes/" + Page.Theme + "/CSS/SV5_Reports.css");

                ReportHelper.SendEmailMessage(toAddresses, EmailReportBuilder.BuildReportEmail(email), isUser);
            }
            catch (Exception ex)
            {
                this.Session["sendmail" + HiddenGuid.Value] = null;
                ResultFailure = ex.Message;
                return;
            }
            // Reached only on success, so the popup closes only after the message was handed off.
            InjectScript.Text = "<script type=\"text/javascript\">ClosePopup();</script>";
        }
        private string[] ParseAddresses(string emails)
        {
            return (from key in emails.Replace(',', ' ').Replace(';', ' ').Replace("\"", " ").Replace('<', ' ').Replace('>', ' ').Split(' ')
                    where key.IndexOf("@") != -1
                    select key).ToArray<string>();
        }

        private List<Report> CreateReports()
        {
            List<Report> reports = new List<Report>();
            Dictionary<string, object> Vars = new Dictionary<string, object>();

            Vars.Add("StartDate", ReportUpdater.StartDate);
            Vars.Add("EndDate", ReportUpdater.EndDate);
            Vars.Add("GroupBy", ReportUpdater.GroupBy);

            // Another domain or user is reported only for those frmViewReport lets drill to it.
            bool mayDrill = Global.CurrentUser.securityFlags.IsSystemAdmin || Global.IsImpersonating;
            if (Request.QueryString["domain"] != null && mayDrill)
                Vars.Add("ImpDomainName", Request.QueryString["domain"]);
            // A domain admin without drill rights may report only a user whose StripDomain result
            // matches their own domain.
            if (Request.QueryString["user"] != null && (mayDrill || Global.CurrentUser.securityFlags.IsDomainAdmin
                && string.Equals(EvbeDex.Common.Parser.StripDomain(Request.QueryString["user"]), Global.CurrentUser.domain, StringComparison.OrdinalIgnoreCase)))
                Vars.Add("ImpUserEmail", Request.QueryString["user"]);

            // "custom" expands to a list of reports, and the other types add one each; an unknown
            // type yields no reports and sends an empty email.
            switch (Request.QueryString["reportType"].ToString())
            {
                case "custom":
                    reports = ReportHelper.CreateCustomReportList(Request.QueryString["reportID"], Vars, Page.Theme, isUser);
                    break;
                case "favorite":
                    reports.Add(ReportHelper.CreateFavoriteReport(Request.QueryString["reportID"], Vars, Page.Theme, isUser, true));
                    break;
                case "reportitem":
                    reports.Add(ReportUpdater.UpdateReportConfig(ReportingEngine.GetReport(Request.QueryString["reportID"].ToString(), Vars, Page.Theme)));
                    break;
            }

            foreach (Report rep in reports)
            {
                // The title gets the covered level, such as "@System", a domain name or a user
                // address.
                string reportLevel = DetermineReportLevel(rep.UsedDefinition.ReportID);
                rep.AppendLevelToTitle(reportLevel);

                // A failure building the date-range summary is ignored, so the report is still
                // sent without it.
                try
                {
                    string StartDate = ReportUpdater.StartDate.ToShortDateString();
                    string EndDate = ReportUpdater.EndDate.ToShortDateString();

                    List<SummaryItem> summaryItems = new List<SummaryItem>()
                    {
                        new EvbeDex.ReportEngine.Definition.SummaryItem(GlobalString("@DateRange"), string.Format(GlobalString("@DateRangeValue"), StartDate, EndDate))
                    };

                    rep.PreSummary.GenerateSummaryHTML(summaryItems);
                }
                catch
                {
                }
            }

            return reports;
        }
        private string DetermineReportLevel(string rptId)
        {
            // A report with no reportLevel variable gets an empty level and no title suffix.
            string reportLevel = ReportingEngine.GetCustomVariables(rptId).ContainsKey("reportLevel") ? ReportingEngine.GetCustomVariables(rptId)["reportLevel"] : "";
            if (reportLevel.ToLowerInvariant() == "systemadmin" || reportLevel.ToLowerInvariant() == "systeadmindashboard")
            {
                // Anyone else is redirected to their mail page, and Response.Redirect with one
                // argument ends the request.
                if (Global.CurrentUser.securityFlags.IsSystemAdmin || Global.IsImpersonating)
                    return GlobalString("@System");
                Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
            }
            else if (reportLevel.ToLowerInvariant() == "domainadmin")
            {
                // An explicit domain query value wins, and a system admin without one is
                // redirected.
                if (Request.QueryString["domain"] != null)
                    return Request.QueryString["domain"];
                else if (!Global.CurrentUser.securityFlags.IsSystemAdmin)
                    return Global.CurrentUser.domain;
                Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
            }
            else if (reportLevel.ToLowerInvariant() == "user")
            {
                if (Request.QueryString["user"] != null)
                    return Request.QueryString["user"] + "@" + LastDomainName;
                else if (!Global.CurrentUser.securityFlags.IsSystemAdmin || !Global.IsImpersonating)
                    return Global.CurrentUser.EmailAddress;
                // Only a system admin who is impersonating and gave no user query value reaches
                // this redirect.
                Response.Redirect(WebPath.VirtualAppPath + "Main/" + UserInformation.UsersMailPage);
            }
            return "";
        }
        /// <summary>
        /// Backed by session state, and returns "" when nothing has been stored.
        /// </summary>
        public string LastDomainName
        {
            get
            {
                if (Session["LastDomainReportName"] != null)
                    return Session["LastDomainReportName"].ToString();
                return "";
            }
            set
            {
                Session["LastDomainReportName"] = value;
            }
        }
        /// <summary>
        /// Switching to plain hides and unticks the charts box so charts cannot be sent; switching
        /// back shows it still unticked.
        /// </summary>
        protected void drpEmailFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (drpEmailFormat.SelectedValue == "0")
                chkCharts.Visible = true;
            else
            {
                chkCharts.Visible = false;
                chkCharts.Checked = false;
            }
        }

    }
}

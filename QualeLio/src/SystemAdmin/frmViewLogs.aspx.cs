using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Web;
using EvbeDex.Common;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
    public partial class frmViewLogs : CustomPage
    {
        /// <summary>
        /// Sets up the page and the events of its buttons.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            btnDownload.Click += btnDownload_Click;
            btnSearch.Click += btnSearch_Click;
            base.OnInit(e);
        }

        /// <summary>
        /// Setups the page, including datepicker values and defaults
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            RadHelperMail.Setup(dtDate, this);
            if (!IsPostBack)
            {
                // Defaults are set only on the first load so the user's choices survive postbacks.
                dtDate.SelectedDate = DateTime.Today;
                ddType.Items.Clear();
                ddType.Items.Add(new ListItem(GlobalString("@SMTP"), "smtpLog"));
				ddType.Items.Add(new ListItem(GlobalString("@Delivery"), "delivery"));
                // IMAP logs are offered only outside the lite version.
                if (!QualeLio.HelperClasses.Licensing.Licensing.IsLiteVersion)                
                    ddType.Items.Add(new ListItem(GlobalString("@IMAP"), "imapLog"));                                
                ddType.Items.Add(new ListItem(GlobalString("@POP"), "popLog"));
            }
        }

        /// <summary>
        /// Downloads a .zip of the log file of the selected type for that date.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnDownload_Click(object sender, EventArgs e)
        {
            // With no date picked, the server's current day is used.
            DateTime theDate = dtDate.SelectedDate != null ? dtDate.SelectedDate.Value : DateTime.Today;
            string type = ddType.SelectedValue;
            byte[] logFile = RemoteWrapper.GetLogFile(Global.CurrentAdmin, theDate, type); //remote call
            // An empty array is treated as no log file for that day and type.
            if (logFile.Length == 0) //exit check - remote call failed if no length.
            {
                txtResults.Text = "";
                ResultFailure = PageString("NoFileFound");
                return;
            }
            // The name is the date as yyyy.MM.dd, a dash, the log type and ".zip", for example
            // "<date>-delivery.zip".
            string fileName = String.Format("{0:yyyy.MM.dd}-{1}.zip", theDate, type); //setup our filename
            // Headers and content are cleared so nothing of the page precedes the zip, and Close
            // ends the response so no page markup follows it.
            Context.Response.BufferOutput = false;
            //send the response out with the data about to be thrown.
            Context.Response.Clear();
            Context.Response.ClearContent();
            Context.Response.ClearHeaders();
            Context.Response.ContentType = "application/octet-stream";
            Context.Response.AddHeader("content-disposition", String.Format("attachment; filename=\"{0}\"", fileName));
            Context.Response.BinaryWrite(logFile);
            Context.Response.Flush();
            Context.Response.Close();
        }

        /// <summary>
        /// Removes the output.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnBack_Click(object sender, EventArgs e)
        {
            txtResults.Text = "";
        }

        /// <summary>
        /// Search the current log files and display the results.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnSearch_Click(object sender, EventArgs e)
        {
            DateTime theDate = dtDate.SelectedDate != null ? dtDate.SelectedDate.Value : DateTime.Today;
            string type = ddType.SelectedValue;
            string txt = txtSearchString.Text;
            bool related = chkRelated.Checked;
            // The search text is sent in lower case. The string "filenotfound" is the marker for a
            // missing log file rather than a search hit.
            Session["LogSearchResults"] = RemoteWrapper.SearchLogFile(Global.CurrentAdmin, theDate, type, txt.ToLowerInvariant(), related);
            //set success or failure messages
            if ((string)Session["LogSearchResults"] == "filenotfound")
            {
                txtResults.Text = "";
                ResultFailure = PageString("NoFileFound");
                return;
            }
            else if (String.IsNullOrEmpty((string)Session["LogSearchResults"]))
            {
                txtResults.Text = "";
                ResultFailure = PageString("NoResults");
            }
            else
            {
                //Add results to the textbox.
                txtResults.Text = (string)Session["LogSearchResults"];
                tblResults.Visible = true;
                // A result of exactly 1048576 characters (1024 × 1024) is taken as cut off at the
                // limit. The text is still shown, along with a warning.
                if (((string)Session["LogSearchResults"]).Length == 1048576)
                {
                    ResultFailure = PageString("LimitedTo1MB");
                }
            }
        }
    }
}

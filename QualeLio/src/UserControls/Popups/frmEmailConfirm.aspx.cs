/*
 * Confirmation popup that sends a batch of email reports whose ids are held in session state.
 * Loading shows how many reports are queued; confirming sends each one, closes the popup through
 * injected script, and clears the queue.
 */
using System;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Reports;
using QualeLio.HelperClasses;

namespace QualeLio.UserControls.Popups
{
    public class frmEmailConfirm : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon ConfirmButton;
        protected System.Web.UI.WebControls.Label InjectScript;
        protected System.Web.UI.WebControls.Label lblConfirm;

        #region public member variables

        /// <summary>
        /// True only when the level query value is exactly "user"; a missing or any other value
        /// gives false. It is passed to every report send.
        /// </summary>
        public bool isUser
        {
            get
            {
                if (String.IsNullOrEmpty(Request.QueryString["level"])) { return false; }
                if (Request.QueryString["level"] == "user") { return true; }
                return false;
            }
        }

        #endregion

        #region Form Initialization

        protected override void OnInit(EventArgs e)
        {
            ConfirmButton.Click += new EventHandler(ConfirmButton_Click);

            base.OnInit(e);
        }

        #endregion

        #region form events

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@Message");
            PopupStyle = PopupType.Confirmation;
            

            // The confirm button is shown only when a queue exists in session.
            if (EmailIDList != null)
            {
                lblConfirm.Text = string.Format(GlobalString("@EmailList"), EmailIDList.Count);

                ConfirmButton.Visible = true;
            }
        }


        protected void ConfirmButton_Click(object sender, EventArgs e)
        {
            if (EmailIDList != null)
            {
                foreach (string id in EmailIDList)
                {
                    EvbeDex.Reports.ReportHelper.SendEmailReport(id, isUser);
                }
                InjectScript.Text = "<script>ClosePopup();</script>";
            }
            // The queue is cleared even when it was null, so a second confirm sends nothing.
            EmailIDList = null;
        }
        #endregion

        /// <summary>
        /// The queue lives in session under EmailToSendIDList, so it survives the popup's
        /// postbacks; null means nothing is queued.
        /// </summary>
        public List<string> EmailIDList
        {
            get { return (List<string>)Session["EmailToSendIDList"]; }
            set { Session["EmailToSendIDList"] = value; }
        }
    }
}

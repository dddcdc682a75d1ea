/*
 * Shows the signed-in user's message and storage totals for a date range chosen with two popup
 * calendars. On first load, and again whenever the report button is clicked, it checks the dates
 * and then fills the labels. The message counts come from a remote stats request. The used space
 * comes from a disk-space call. The junk and deleted folder sizes come from a recursive folder
 * listing. Failures are reported through ResultFailure and leave the labels as they were.
 */
using System;

using QualeLio.HelperClasses;
using QualeLio.UserControls;

using EvbeDex;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Main
{
	public class frmMyStatistics : QualeLio.HelperClasses.CustomPage
	{
        private const string PAGE_ReceivedMessages = "ReceivedMessages";
        private const string PAGE_SentMessages = "SentMessages";
        private const string PAGE_BandwidthReceived = "BandwidthReceived";
        private const string PAGE_BandwidthSent = "BandwidthSent";
        private const string PAGE_SpaceUsed = "SpaceUsed";
        private const string PAGE_ErrorInvalidDates = "ErrorInvalidDates";
        private const string PAGE_ErrorDateInFuture = "ErrorDateInFuture";

		protected EvbeDex.Web.Controls.ButtonBarIcon GetReportButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel5;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected PopupCalendar calStartDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected QualeLio.UserControls.PopupCalendar calEndDate;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.Label MessagesReceivedLabel;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.Label MessagesSentLabel;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected System.Web.UI.WebControls.Label SpaceUsedLabel;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
		protected System.Web.UI.WebControls.Label JunkSpaceUsedLabel;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel12;
		protected System.Web.UI.WebControls.Label DeletedSpaceUsedLabel;

        /// <summary>
        /// Hooks the button and load handlers before base initialization runs, so both are in place
        /// for the first Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            GetReportButton.Click += new EventHandler(GetReportButton_Click);
            Load += new EventHandler(Page_Load);

            base.OnInit(e);
        }

		private void Page_Load(object sender, EventArgs e)
		{
            // Only the first request gets the default range, which runs from seven days ago to
            // today. Postbacks keep the user's picks, and the button handler regenerates the
            // report.
            if (!IsPostBack)
            {
                calEndDate.DateValue = DateTime.Now.Date.ToShortDateString();
                calStartDate.DateValue = DateTime.Now.Date.AddDays(-7).ToShortDateString();

                GenerateDataGrid();
            }
		}

		/// <summary>
		/// Returns false and sets a localized error when either date does not parse or the end date
		/// is later than now. A reversed range is corrected rather than rejected.
		/// </summary>
		private bool VerifyDates()
		{
		    DateTime startDate, endDate;
			try
			{
                startDate = DateTime.Parse(calStartDate.DateValue);
                endDate = DateTime.Parse(calEndDate.DateValue);
			}
			catch
			{
				ResultFailure = GlobalString("@ErrorNoDates");
				return false;
			}
			
			// The swap is written back to the calendars because GenerateDataGrid parses the
			// calendar values again instead of using these locals.
			if (startDate > endDate)
			{
				calStartDate.DateValue = endDate.ToShortDateString();
				calEndDate.DateValue = startDate.ToShortDateString();
				DateTime swap = startDate;
				startDate = endDate;
				endDate = swap;
			}
			
			// Both dates are whole days at midnight, so today as the end date is never in the
			// future. Tomorrow is rejected.
			if (endDate > System.DateTime.Now)
			{
				ResultFailure = GlobalString("@ErrorDateInFuture");
				return false;
			}

			return true;
		}

		private void GenerateDataGrid()
		{
            // When validation fails, no remote calls are made and the labels keep their previous
            // text.
            if (!VerifyDates())
                return;

            // the user's totals from the start of the first day to the end of the last
            UserStatRequest request = new UserStatRequest();
            request.startDate = DateTime.Parse(calStartDate.DateValue);
            // Widens the end to the last millisecond of that day. For example, an end date of the
            // 10th becomes the 10th at 23:59:59.999, so the whole last day is counted.
            request.endDate = DateTime.Parse(calEndDate.DateValue).AddDays(1).AddMilliseconds(-1);
            request.types = new UserStatType[] { UserStatType.MessagesIn, UserStatType.MessagesOut };
            // Each result item is matched by its type. A type missing from the results leaves its
            // label unchanged.
            foreach (UserStatResultItem item in RemoteWrapper.GetTotalStatsForUser(Global.CurrentUser, Global.CurrentUser.EmailAddress, request).results)
            {
                if (item.type == UserStatType.MessagesIn)
                    MessagesReceivedLabel.Text = item.total.ToString();
                else if (item.type == UserStatType.MessagesOut)
                    MessagesSentLabel.Text = item.total.ToString();
            }
            SpaceUsedLabel.Text = Utility.GetStatsString(RemoteWrapper.GetDiskSpaceForUser(Global.CurrentUser, Global.CurrentUser.EmailAddress).diskSpace, GlobalString("@KB"));

            Folder[] folders = RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            // Folders are matched by name, compared in lower case. If several folders match, the
            // last one in the list sets the label.
            foreach (Folder folder in folders)
            {
                if (folder.Name.ToLowerInvariant() == "junk e-mail")
                {
                    JunkSpaceUsedLabel.Text = Utility.GetStatsString(folder.Size, GlobalString("@KB"));
                    // The junk size and its caption are made visible here, and only when a
                    // matching folder is found.
                    JunkSpaceUsedLabel.Visible = true;
                    Globalizedlabel11.Visible = true;
                }

                if (folder.Name.ToLowerInvariant() == "deleted items")
                {
                    DeletedSpaceUsedLabel.Text = Utility.GetStatsString(folder.Size, GlobalString("@KB"));
                }
            }
		}

        /// <summary>
        /// Regenerates the report from the current calendar values on each click.
        /// </summary>
        void GetReportButton_Click(object sender, EventArgs e)
        {
            GenerateDataGrid();
        }
	}
}

/*
 * Server-wide settings page for the system administrator. On the first request it reads the global
 * mail settings and admin login through RemoteWrapper into the tab controls. On save it validates
 * the input, writes the edited values onto a freshly read settings object, and then tries to
 * change the admin password. A validation failure stops the save and reports through
 * ResultFailure, and a separate button asks the server to flush its DNS cache. Values that need to
 * survive postbacks but have no control, such as the original log path, are kept in view state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Net;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using Telerik.WebControls;
using QualeLio.HelperClasses;

namespace QualeLio.SystemAdmin
{
	public class frmGeneralSettings : QualeLio.HelperClasses.CustomPage
	{
		protected ButtonBarIcon  SaveTextImageButton;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.Tab Tab4;
		protected Telerik.WebControls.Tab Tab5;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView PageViewAdmin;
		protected Telerik.WebControls.PageView PageViewMailHandling;
		protected Telerik.WebControls.PageView PageViewSpool;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtAdminUsername;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.TextBox txtAdminPassword;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
		protected System.Web.UI.WebControls.TextBox txtNewPassword;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel13;
		protected System.Web.UI.WebControls.TextBox txtConfirmNewPassword;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel18;
		protected System.Web.UI.WebControls.TextBox txtRows;
		protected EvbeDex.Web.Controls.WarningMessage HostNameWarningMessage;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtHostName;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
		protected System.Web.UI.WebControls.TextBox txtPostmasterMailbox;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected System.Web.UI.WebControls.TextBox DNS1;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel23;
		protected System.Web.UI.WebControls.TextBox DNS2;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel17;
		protected System.Web.UI.WebControls.TextBox txtServerURL;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkRedirectOnLogout;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkAllowDomainsToOverride;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel21;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtSpoolPath;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtSubSpools;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtDeliveryDelay;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel22;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel12;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtTimeBetweenRetries;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel19;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtAttemptsBeforeDNSBounce;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtSpoolExecutableCmdLine;
		protected System.Web.UI.WebControls.CheckBox chkLaunchSpoolExecutable;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtCommandLineTimeout;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel28;
		protected Telerik.WebControls.PageView PageViewStatistics;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel20;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtAutoCleanServerStatFiles;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel33;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkAutoCleanServerStatFiles;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel24;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtAutoCleanDomainStatFiles;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel31;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkAutoCleanDomainStatFiles;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel27;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtAutoCleanUserStatFiles;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel29;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkAutoCleanUserStatFiles;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnFlushDNS;

		override protected void OnInit(EventArgs e)
		{
			// Handlers are attached during Init so they are in place before Load and the postback
			// click events are raised; SaveTextImageButton_Click is not attached here.
			this.Load += new EventHandler (frmGeneralSettings_Load);
			btnFlushDNS.Click += new EventHandler(btnFlushDNS_Click);
			base.OnInit(e);
		}

		private void btnFlushDNS_Click(object sender, EventArgs e)
		{
			ResultSuccess = GlobalString("@DNSCacheFlushed");
			// Runs the flush under the current admin account after setting a fixed success
			// message.
			RemoteWrapper.FlushDNS(Global.CurrentAdmin);
		}

		private void frmGeneralSettings_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@GeneralSettings");
			SetLinks();

			// Controls are filled only on the first request; on postbacks they keep the posted
			// values, which a reload here would overwrite before the save handler reads them.
			if (!IsPostBack)
			{
				RadHelper.Setup(TabStrip, MP1, this);
				FillLists();

				string adminName, adminPassword;
				RemoteWrapper.GetSysAdminLogin(Global.CurrentUser, out adminName, out adminPassword);
				txtAdminUsername.Text = adminName;
				// The password box is left blank so the stored password never reaches the page; on
				// save a blank box counts as no change.
				txtAdminPassword.Text = "";

				EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				txtHostName.Text = data.hostName;
				DNS1.Text = data.dns1;
				DNS2.Text = data.dns2;
				txtRows.Text = data.rowsPerPage.ToString();
				int iInterval = data.relayInterval;
				// relayInterval is in milliseconds and the box shows whole seconds rounded up,
				// with a floor of 1: 1500 ms shows 2 and 0 ms shows 1. Saving multiplies by 1000,
				// so 1500 comes back as 2000.
				iInterval = (int)System.Math.Ceiling(iInterval / 1000d);
				if (iInterval < 1)
					iInterval = 1;
				txtDeliveryDelay.Text = iInterval.ToString();
				txtAttemptsBeforeDNSBounce.Text = data.attemptsBeforeDNSBounce.ToString();

				// Kept in view state because no control holds the log path.
				OriginalLogPath = data.logPath;

				txtPostmasterMailbox.Text = data.postMasterMailbox;
				txtTimeBetweenRetries.Text = data.relayRetryTimes;
				chkLaunchSpoolExecutable.Checked = data.runExecutableOnSpoolMessages;
				txtSpoolExecutableCmdLine.Text = data.spoolExecutableCmdLine;
				txtSpoolPath.Text = data.spoolPath;
				txtCommandLineTimeout.Text = data.spoolExecutableTimeOut.ToString();
				txtSubSpools.Text = data.spoolSubSpools.ToString();
				txtServerURL.Text = data.serverUrl;
				chkAllowDomainsToOverride.Checked = data.allowDomainsToOverrideUrl;
				chkRedirectOnLogout.Checked = data.redirectOnLogout;

				txtAutoCleanServerStatFiles.Text = data.statCleanerAutoDeleteServerStatsMonths.ToString();
				txtAutoCleanDomainStatFiles.Text = data.statCleanerAutoDeleteDomainStatsMonths.ToString();
				txtAutoCleanUserStatFiles.Text = data.statCleanerAutoDeleteUserStatsMonths.ToString();
				chkAutoCleanServerStatFiles.Checked = data.statCleanerAutoDeleteServerStats;
				chkAutoCleanDomainStatFiles.Checked = data.statCleanerAutoDeleteDomainStats;
				chkAutoCleanUserStatFiles.Checked = data.statCleanerAutoDeleteUserStats;
			}
		}
		public void FillLists()
		{
		}
		public void SetLinks()
		{
			// Runs on every request, postbacks included, because it is called outside the
			// IsPostBack check.
			chkLaunchSpoolExecutable.Text = GlobalString("@Enabled");
		}
		public string BadHostName {get{return PageString("WarningBadHostName");}}
		 
		/// <summary>
		/// Backed by view state under a fixed key; reads as an empty string when nothing was
		/// stored.
		/// </summary>
		private string OriginalLogPath
		{
			get 
			{	
				object obj = this.ViewState["_OriginalLogPath"];
				if(obj == null)
					return string.Empty;
				else
					return (string)obj;
			}
			set 
			{this.ViewState["_OriginalLogPath"] = value;}
		}

		protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			// Checks run in order: username, retry list, VerifyInput, then each DNS entry; the
			// first failure sets ResultFailure and returns before anything is written.
			bool adminPasswordSaved = true;
			bool adminConfirmed = true;
			int[] relayRetryTimes = null;
			
            // A username containing '@' stops the save with NoEmailUsername before any other
            // check.
            if (txtAdminUsername.Text.Contains("@"))
            {
                ResultFailure = PageString("NoEmailUsername");
                return;
            }

			// Check retry times
			try
			{
				// "60, 300,900" becomes {60, 300, 900}; an empty box splits into one empty entry
				// and a trailing comma adds one, and either makes Int32.Parse throw, which reports
				// InvalidRetryTimes.
				string[] retryTimes = txtTimeBetweenRetries.Text.Split(',');
				relayRetryTimes = new int[retryTimes.Length];
				for (int i = 0; i < retryTimes.Length; i++)
					relayRetryTimes[i] = Int32.Parse(retryTimes[i].Trim());
			}
			catch
			{
				ResultFailure = PageString("InvalidRetryTimes");
				return;
			}
			
			// Verify textbox input
			if (!VerifyInput())
				return;
			
			// Check IP addresses
			if (DNS1.Text.Trim().Length > 0)
			{
				// IPAddress.Parse throws on text it cannot parse, which becomes an invalid-input
				// message naming the field; blank entries skip the check and are saved empty.
				try
				{
					IPAddress addr = IPAddress.Parse(DNS1.Text.Trim());
				}
				catch
				{
					ResultFailure = string.Format(GlobalString("@ErrorInvalidInput"), PageString("DNS1"));
					return;
				}
			}
			if (DNS2.Text.Trim().Length > 0)
			{
				try
				{
					IPAddress addr = IPAddress.Parse(DNS2.Text.Trim());
				}
				catch
				{
					ResultFailure = string.Format(GlobalString("@ErrorInvalidInput"), PageString("DNS2"));
					return;
				}
			}

			// Save all of the information
			try
			{
				// Settings are read fresh and only this form's fields are overwritten, so values
				// the page does not show, such as the log path, keep what the server has.
				EvbeDex.ZallaLio.Remoting.GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				data.hostName = txtHostName.Text;
				data.dns1 = DNS1.Text.Trim();
				data.dns2 = DNS2.Text.Trim();
				// Seconds back to milliseconds: 2 becomes 2000.
				data.relayInterval = System.Convert.ToInt32(txtDeliveryDelay.Text) * 1000;
				data.attemptsBeforeDNSBounce = System.Convert.ToInt32(txtAttemptsBeforeDNSBounce.Text);
				int rowsPerPage = 20;
				int.TryParse(txtRows.Text, out rowsPerPage);
				data.rowsPerPage = rowsPerPage;
				data.postMasterMailbox = txtPostmasterMailbox.Text;
				data.relayRetryTimes = "";
				// The parsed numbers are joined again with ", " and the trailing separator is
				// trimmed, so "60,300 " is stored as "60, 300".
				foreach (int iRetryTime in relayRetryTimes)
					data.relayRetryTimes += iRetryTime + ", ";
				data.relayRetryTimes = data.relayRetryTimes.Trim(new char[] { ',', ' ' });
				data.runExecutableOnSpoolMessages = chkLaunchSpoolExecutable.Checked;
				data.spoolExecutableCmdLine = txtSpoolExecutableCmdLine.Text;
				data.spoolPath = txtSpoolPath.Text;
				// Int32.Parse and Convert.ToInt32 throw on non-numeric text; the catch below turns
				// that into FailedToSaveSettings.
				data.spoolExecutableTimeOut = Int32.Parse(txtCommandLineTimeout.Text);
				data.spoolSubSpools = Int32.Parse(txtSubSpools.Text);
				// A timeout below 1 is raised to 1.
				if (data.spoolExecutableTimeOut < 1)
					data.spoolExecutableTimeOut = 1;
				data.serverUrl = txtServerURL.Text;
				data.allowDomainsToOverrideUrl = chkAllowDomainsToOverride.Checked;
				data.redirectOnLogout = chkRedirectOnLogout.Checked;
				data.statCleanerAutoDeleteServerStatsMonths = Int32.Parse(txtAutoCleanServerStatFiles.Text);
				data.statCleanerAutoDeleteServerStats = chkAutoCleanServerStatFiles.Checked;
				data.statCleanerAutoDeleteDomainStatsMonths = Int32.Parse(txtAutoCleanDomainStatFiles.Text);
				data.statCleanerAutoDeleteDomainStats = chkAutoCleanDomainStatFiles.Checked;
				data.statCleanerAutoDeleteUserStatsMonths = Int32.Parse(txtAutoCleanUserStatFiles.Text);
				data.statCleanerAutoDeleteUserStats = chkAutoCleanUserStatFiles.Checked;

				// The settings are stored before the password step, so an exception in that step
				// leaves them saved while the page reports FailedToSaveSettings.
				RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);

				string adminName, adminOldPassword;
				// The current password is fetched only to compare it with the old password the
				// admin typed.
				RemoteWrapper.GetSysAdminLogin(Global.CurrentUser, out adminName, out adminOldPassword);

				// Verify old password entered
				if (txtAdminPassword.Text != adminOldPassword)
					adminPasswordSaved = false;
				
				// Check to see if new passwords are the same
				if (txtNewPassword.Text != txtConfirmNewPassword.Text)
				{
					// A mismatch between the two new boxes clears both flags, which later selects
					// the confirm-mismatch message.
					adminConfirmed = false;
					adminPasswordSaved = false;
				}

				// Need to change password to be valid 
				if (txtNewPassword.Text.Length < 1)
					adminPasswordSaved = false;
				
				// Actually save the admin
				if (adminPasswordSaved)
					adminPasswordSaved = RemoteWrapper.SetSysAdminLogin(Global.CurrentUser, txtAdminUsername.Text, txtNewPassword.Text);
				
				// Handle case if admin is unchanged.
				if (txtAdminPassword.Text.Length == 0 && txtNewPassword.Text.Length == 0 && txtConfirmNewPassword.Text.Length == 0)
					adminPasswordSaved = true;

				// With all three password boxes empty the step counts as successful, so saving
				// only other settings shows no password warning.
				ResultSuccess = GlobalString("@SettingsSaved");
			}
			catch
			{
				ResultFailure = GlobalString("@FailedToSaveSettings");
				return;
			}
			ResultFailure = "";

			// Show error messages if there is a password problem
			if (!adminPasswordSaved)
			{
				// A confirm mismatch takes precedence; any other cause, such as a wrong old
				// password, an empty new one or the server refusing, gives the not-saved warning.
				if (!adminConfirmed)
					ResultFailure = PageString("WarningConfirmNotMatch");
				else
					ResultFailure = PageString("WarningAdminPWNotSaved");
			}
		}
	}
}

/*
 * Edits the global virus scanning settings: the ClamAV connection, the executable scanner with its
 * action and quarantine path, and a command line scanner. LoadSettings copies two remote settings
 * objects into the controls on the first request. SaveSettings fetches both objects again, copies
 * the controls over them and writes them back, so fields the page does not show are kept. Tabs 1
 * to 3 follow the three enable checkboxes, and the update button clears the ClamAV definitions
 * date so that the page shows the updating text.
 */
namespace QualeLio.SystemAdmin
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Telerik.WebControls;
	using EvbeDex.Web;
	using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses;

	public class frmVirusAdministration : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected Telerik.WebControls.Tab Tab3;
		protected Telerik.WebControls.Tab Tab4;
		protected System.Web.UI.UpdatePanel UpdatePanel2;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView OptionsTab;
		protected System.Web.UI.WebControls.CheckBox chkClamEnabled;
		protected System.Web.UI.WebControls.CheckBox chkEnabled;
		protected System.Web.UI.WebControls.CheckBox chkCommandEnabled;
		protected Telerik.WebControls.PageView ClamTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
		protected System.Web.UI.WebControls.TextBox txtClamIPAddress;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
		protected System.Web.UI.WebControls.TextBox txtClamPort;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkClamRemote;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.TextBox txtClamTimeout;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
		protected System.Web.UI.WebControls.TextBox txtClamFailures;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel15;
		protected System.Web.UI.WebControls.Literal litLastUpdate;
		protected System.Web.UI.WebControls.Literal litUpdate;
		protected QualeLio.UserControls.SkinTextImageButton btnUpdate;
		protected Telerik.WebControls.PageView ServiceTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.TextBox txtPath;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.DropDownList lstAction;
		protected Telerik.WebControls.PageView CommandTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel14;
		protected System.Web.UI.WebControls.TextBox txtCommandLine;

		#region Initialization
		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(frmVirusAdministration_Load);
			chkClamEnabled.CheckedChanged += new EventHandler(chkClamEnabled_CheckedChanged);
			chkEnabled.CheckedChanged += new EventHandler(chkEnabled_CheckedChanged);
			chkCommandEnabled.CheckedChanged += new EventHandler(chkCommandEnabled_CheckedChanged);	
			base.OnInit(e);
		}
		#endregion
		
		/// <summary>
		/// Labels are set on every request, but lists and stored values load only on the first, so
		/// later postbacks keep the user's edits. This handler only ever enables tabs; the
		/// CheckedChanged handlers turn them off.
		/// </summary>
		protected void frmVirusAdministration_Load(object sender, System.EventArgs e)
		{
			SetLinks();

			if (!IsPostBack)
			{
				RadHelper.Setup(TabStrip, MP1, this);

				FillLists();

				LoadSettings();
			}

			if (chkClamEnabled.Checked) TabStrip.Tabs[1].Enabled = true;
			if (chkEnabled.Checked) TabStrip.Tabs[2].Enabled = true;
			if (chkCommandEnabled.Checked) TabStrip.Tabs[3].Enabled = true;
		}

		#region FillLists
		/// <summary>
		/// This function populates the dropdown boxes of the page so entries are accurate to the system.
		/// </summary>
		public void FillLists()
		{
			// LoadSettings and SaveSettings use the selected index cast to the action enum, not
			// the item value, so this order must match the enum: index 0 delete, index 1 inform
			// sender.
			lstAction.Items.Add(new ListItem(GlobalString("@Delete"),"0"));
			lstAction.Items.Add(new ListItem(PageString("Action_InformSender"),"1"));		

			lstAction.SelectedIndex = 0;
		}
		#endregion

		#region SetLinks
		/// <summary>
		/// This function sets the user interface controls based on the language files accessed.
		/// </summary>
		public void SetLinks()
		{
			chkClamEnabled.Text = PageString("ClamAVEnabled");
			chkEnabled.Text = PageString("RealTimeEnabled");
			chkCommandEnabled.Text = PageString("CommandLineEnabled");
		}
		#endregion

		#region LoadSettings
		private void LoadSettings()
		{
			GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			SpamSettingsData spamData = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

			// Only the Executable scanner type counts as enabled, and saving with the box
			// unchecked writes Disabled, so any other stored type is replaced.
			chkEnabled.Checked = (data.virusScanner == VirusScannerType.Executable);
			lstAction.SelectedIndex = (int)data.virusAction;
			txtPath.Text = data.virusQuarentineDirectory;
			txtCommandLine.Text = data.virusCommandPath;
			chkCommandEnabled.Checked = data.virusCommandEnabled;

			txtClamFailures.Text = spamData.spamCheckClamDFailuresBeforeRestart.ToString();
			// The timeout is stored in milliseconds and shown in whole seconds, so 2500 shows as
			// 2; SaveSettings multiplies by 1000 again.
			txtClamTimeout.Text = (spamData.spamCheckClamDTimeout/1000).ToString();
			txtClamIPAddress.Text = spamData.spamCheckClamDIP;
			txtClamPort.Text = spamData.spamCheckClamDPort.ToString();
			chkClamEnabled.Checked = spamData.spamCheckClamDEnabled;
			chkClamRemote.Checked = spamData.spamCheckClamDRemote;

			// The update button appears only for a local, enabled ClamAV. A definitions date in
			// year 1900 or earlier, such as the DateTime.MinValue set by btnUpdate_Click, shows
			// the updating text instead of a date.
			if (!spamData.spamCheckClamDEnabled || spamData.spamCheckClamDRemote)
			{
				litLastUpdate.Text = PageString("DisabledOrRemote");
				btnUpdate.Visible = false;
			}
			else if (spamData.spamCheckClamDVirusDefs.Year > 1900)
				litLastUpdate.Text = spamData.spamCheckClamDVirusDefs.ToString();
			else
				litLastUpdate.Text = PageString("Updating");
		}
		#endregion
		
		#region SaveSettings
		/// <summary>
		/// This function saves the current user interface settings for the virus administration page.
		/// </summary>
		private void SaveSettings()
		{
			GlobalMailSettingsData data = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

			// Save mail settings
			if (chkEnabled.Checked) 
				data.virusScanner = VirusScannerType.Executable;
			else
				data.virusScanner = VirusScannerType.Disabled;

			data.virusAction = (VirusActionOption)lstAction.SelectedIndex;
			data.virusQuarentineDirectory = txtPath.Text;
			data.virusCommandPath = txtCommandLine.Text;
			data.virusCommandEnabled = chkCommandEnabled.Checked;
			RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, data);

			// Save for SmarterSpam Settings
			SpamSettingsData spam = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			spam.spamCheckClamDIP = txtClamIPAddress.Text;
			// Parsing runs in order, so the first bad value also stops the ones after it: a bad
			// timeout leaves failures and port at their stored values even when they are valid.
			try
			{
				spam.spamCheckClamDTimeout = int.Parse(txtClamTimeout.Text)*1000;
				spam.spamCheckClamDFailuresBeforeRestart = int.Parse(txtClamFailures.Text);
				spam.spamCheckClamDPort = int.Parse(txtClamPort.Text);
			}
			catch
			{
				// values that could not be parsed keep their stored settings
			}
			spam.spamCheckClamDEnabled = chkClamEnabled.Checked;
			spam.spamCheckClamDRemote = chkClamRemote.Checked;
			RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, spam);
		}
		#endregion

		/// <summary>
		/// Clears the definitions date and reloads the controls, which sends LoadSettings to its
		/// updating-text branch.
		/// </summary>
		protected void btnUpdate_Click(object sender, System.EventArgs e)
		{
			SpamSettingsData spam = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
			spam.spamCheckClamDVirusDefs = DateTime.MinValue;
			RemoteWrapper.SetGlobalSpamSettings(Global.CurrentUser, spam);
			LoadSettings();
		}

		/// <summary>
		/// Failures in either save are reported and logged. Mail settings are written before spam
		/// settings, so a failure in the second call can leave the first one saved.
		/// </summary>
		protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				SaveSettings();
				ResultSuccess = GlobalString("@SettingsSaved");
			}
			catch (Exception ex)
			{
				ResultFailure = GlobalString("@FailedToSaveSettings");
				Utility.LogError(ex, "Failed to save virus settings.");
			}
		}
		
		#region Disable Tabs
		/// <summary>
		/// The three handlers turn tabs 1, 2 and 3 on or off with their checkbox, which covers the
		/// disabling that the load handler never does.
		/// </summary>
		protected void chkClamEnabled_CheckedChanged(object sender, EventArgs e)
		{
			TabStrip.Tabs[1].Enabled = chkClamEnabled.Checked;
		}

		protected void chkEnabled_CheckedChanged(object sender, EventArgs e)
		{
			TabStrip.Tabs[2].Enabled = chkEnabled.Checked;
		}

		protected void chkCommandEnabled_CheckedChanged(object sender, EventArgs e)
		{
			TabStrip.Tabs[3].Enabled = chkCommandEnabled.Checked;
		}
		#endregion
	}
}

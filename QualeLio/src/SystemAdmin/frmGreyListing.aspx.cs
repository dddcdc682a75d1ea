/*
 * Edits the server-wide greylisting settings held in the global mail settings object reached
 * through RemoteWrapper. On the first request SetFields copies the stored flags and periods into
 * the controls. On save, btnSave_Click fetches a fresh copy, overwrites only the greylisting
 * fields from the controls and writes the whole object back, so the other mail settings keep their
 * stored values.
 */
namespace QualeLio.SystemAdmin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using EvbeDex.ZallaLio.Remoting;

	public partial class frmGreyListing : QualeLio.HelperClasses.CustomPage
	{
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

			base.OnInit(e);
		}

		protected void Page_Load(object sender, EventArgs e)
		{ 
			this.Title = GlobalString("@Greylisting");
			this.SetLabels();
			// Fields are filled only on the first request, so a postback keeps the values the user
			// typed instead of reloading the stored ones before btnSave_Click reads them.
			if (!this.IsPostBack)
				this.SetFields();
		}

		private void SetLabels()
		{
			this.chkEnabled.Text = GlobalString("@EnableGreylisting");
			this.chkUserOverride.Text = PageString("AllowUserDisable");
		}

		private void SetFields()
		{
			GlobalMailSettingsData globalMailSettings = QualeLio.HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			this.chkUserOverride.Checked = globalMailSettings.greyList_UserOverrideEnabled;
			this.chkEnabled.Checked = globalMailSettings.greyList_Enabled;
			this.txtBlockPeriod.Text = globalMailSettings.greyList_BlockPeriodInMinutes.ToString();
			this.txtPassPeriod.Text = globalMailSettings.greyList_PassedMessageExpirationInMinutes.ToString();
			this.txtRecordExpiration.Text = globalMailSettings.greyList_RecordExpirationInDays.ToString();
			this.chkGreyListSmartHost.Checked = globalMailSettings.greyList_Smarthost;
		}

		private bool ValidateInput()
		{
			//Return true if validated
			return true;
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (this.ValidateInput())
			{
				GlobalMailSettingsData globalMailSettings = QualeLio.HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
				globalMailSettings.greyList_Enabled = this.chkEnabled.Checked;
				// The per-user override can only be on while greylisting is enabled: with Enabled
				// unchecked and the override box checked, false is saved.
				globalMailSettings.greyList_UserOverrideEnabled = false;
				if(this.chkEnabled.Checked)
					globalMailSettings.greyList_UserOverrideEnabled = this.chkUserOverride.Checked;
				globalMailSettings.greyList_Smarthost = this.chkGreyListSmartHost.Checked;
				// Each period box must hold an integer once trimmed; int.Parse throws on anything
				// else before SetGlobalMailSettings runs, so nothing is saved.
				globalMailSettings.greyList_BlockPeriodInMinutes = int.Parse(txtBlockPeriod.Text.Trim());
				globalMailSettings.greyList_PassedMessageExpirationInMinutes = int.Parse(txtPassPeriod.Text.Trim());
				globalMailSettings.greyList_RecordExpirationInDays = int.Parse(txtRecordExpiration.Text.Trim());
				QualeLio.HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, globalMailSettings);
				ResultSuccess = GlobalString("@SettingsSaved");
			}
		}
	}
}

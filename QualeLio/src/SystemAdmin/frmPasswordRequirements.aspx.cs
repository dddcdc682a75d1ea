/*
 * Shows and saves the system-wide password rules: a minimum length and whether it applies,
 * required capital, lowercase, digit and symbol characters, not matching the username, and a
 * switch that disables the strength checks. The values live in the global mail settings, which are
 * read and written whole through the GlobalSettings property.
 */
namespace QualeLio.SystemAdmin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using EvbeDex.Common;
	using EvbeDex.Web.Controls;
	
	using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses;

	public class frmPasswordRequirements : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel15;
		protected EvbeDex.Web.Controls.ValidatedTextBox txtPassLength;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkPassLength;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkNumber;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkCapital;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkLower;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkSymbol;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkSameAsUsername;
		protected EvbeDex.Web.Controls.GlobalizedCheckbox chkPasswordRequirements;
	
		protected override void OnInit(EventArgs e)
		{
			SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			base.OnInit(e);
		}		
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Title = GlobalString("@PasswordRequirements");
			if (!IsPostBack)
			{
				// Settings are loaded only on the first request, so postbacks keep what the
				// administrator typed.
				ShowSettings();
			}
		}
		
		/// <summary>
		/// Every GlobalSettings read here is a separate call to
		/// RemoteWrapper.GetGlobalMailSettings.
		/// </summary>
		private void ShowSettings()
		{
			txtPassLength.Text = GlobalSettings.passLength.ToString();
			chkPassLength.Checked = GlobalSettings.passLengthEnabled;
			chkCapital.Checked = GlobalSettings.passCapital;
			chkLower.Checked = GlobalSettings.passLower;
			chkNumber.Checked = GlobalSettings.passNumber;
			chkSymbol.Checked = GlobalSettings.passSymbol;
			chkSameAsUsername.Checked = GlobalSettings.passNotUsername;
			// This box is checked when strength checking is disabled, the reverse sense of the
			// other boxes.
			chkPasswordRequirements.Checked = GlobalSettings.disablePassStrength;
		}
		
		protected void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{
			// The whole settings object is read, changed and written back, so global settings that
			// this page does not show keep their stored values.
			GlobalMailSettingsData settings = GlobalSettings;
			try 
			{
				// Any text that does not parse as an integer, such as "" or "abc", saves a length
				// of 6.
				settings.passLength = Int32.Parse(txtPassLength.Text);
			} 
			catch 
			{
				settings.passLength = 6;
			}
			settings.passLengthEnabled = chkPassLength.Checked;
			settings.passCapital = chkCapital.Checked;
			settings.passLower = chkLower.Checked;
			settings.passNumber = chkNumber.Checked;
			settings.passSymbol = chkSymbol.Checked;
			settings.passNotUsername = chkSameAsUsername.Checked;
			settings.disablePassStrength = chkPasswordRequirements.Checked;
			
			GlobalSettings = settings;
			ResultSuccess = GlobalString("@SettingsSaved");
		}

		/// <summary>
		/// Nothing is cached: get fetches fresh settings from RemoteWrapper every time, and set
		/// sends the whole object to SetGlobalMailSettings.
		/// </summary>
		public GlobalMailSettingsData GlobalSettings
		{
			get
			{
				return HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
			}
			set
			{
				HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, value);
			}
		}
	}
}

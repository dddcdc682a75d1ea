/*
 * Edits the current user's auto-responder: whether it is on, the subject, an HTML or plain-text
 * body, a once-per-day-per-sender limit and a direct-mail-only option. On the first request the
 * stored settings are loaded into the controls, and the format dropdown decides whether the rich
 * editor or the plain text box is shown. Saving checks the visible body and subject, writes a
 * UserAutoResponseData through RemoteWrapper and then reloads the stored values into the form. The
 * second tab is enabled only while the responder is enabled.
 */
namespace QualeLio.Main
{
	using System;
	using Telerik.WebControls;
	using EvbeDex.Web;
	using EvbeDex.Common.Text;
	using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses;
	
	public class frmMyAutoResponder : CustomPage
	{
		private const string PAGE_EnableAutoResponder = "EnableAutoResponder";
		private const string PAGE_LimitResponsesOnceDaily = "LimitResponsesOnceDaily";

		protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
		protected System.Web.UI.UpdatePanel Update2;
		protected Telerik.WebControls.RadTabStrip TabStrip;
		protected Telerik.WebControls.Tab Tab1;
		protected Telerik.WebControls.Tab Tab2;
		protected System.Web.UI.UpdatePanel Update1;
		protected Telerik.WebControls.RadMultiPage MP1;
		protected Telerik.WebControls.PageView OptionsTab;
		protected System.Web.UI.WebControls.CheckBox chkEnabled;
		protected System.Web.UI.WebControls.Label lblAutoRespondOnDirectMailOnly;
		protected System.Web.UI.WebControls.CheckBox chkAutoRespondOnDirectMailOnly;
		protected System.Web.UI.WebControls.CheckBox chkLimit;
		protected PageView SetupTab;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
		protected System.Web.UI.WebControls.TextBox txtSubject;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
		protected System.Web.UI.WebControls.DropDownList drpOptions;
		protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
		protected System.Web.UI.WebControls.TextBox txtBody;
		protected Telerik.WebControls.RadEditor RadAutoResponse;
		
		/// <summary>
		/// Backing field for UserSettings; it stays null until the property is first read.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.UserMailSettingsData userSettings;

		protected override void OnInit(EventArgs e)
		{
			Load += new System.EventHandler(this.frmMyAutoResponder_Load);
			SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
			drpOptions.SelectedIndexChanged += new System.EventHandler(drpOptions_SelectedIndexChanged);
			PreRender += new System.EventHandler(frmMyAutoResponder_PreRender);
			chkEnabled.CheckedChanged += new System.EventHandler(chkEnabled_CheckChanged);
			base.OnInit(e);
		}

		
		private void frmMyAutoResponder_Load(object sender, System.EventArgs e)
		{
			SetLinks();			
			
			if (!IsPostBack)
			{
				EvbeDex.Web.RadHelper.Setup(TabStrip,MP1,this);
				// The second tab starts disabled, and LoadSettings then enables it if the stored
				// responder is on.
				TabStrip.Tabs[1].Enabled = false;
				LoadSettings();
				
				// Must run after LoadSettings, because which editor is visible depends on the
				// dropdown value that LoadSettings sets.
				SetupComposeArea(UserSettings);
			}
		}
		
		/// <summary>
		/// Fetched from RemoteWrapper at most once per request and then kept in userSettings.
		/// </summary>
		private EvbeDex.ZallaLio.Remoting.UserMailSettingsData UserSettings
		{
			get
			{
				if (userSettings == null)
					userSettings = HelperClasses.RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				return userSettings;
			}
		}
		
		public void SetLinks()
		{
			chkEnabled.Text = PageString(PAGE_EnableAutoResponder);
			chkLimit.Text = PageString(PAGE_LimitResponsesOnceDaily);
			chkAutoRespondOnDirectMailOnly.Text = PageString("AutoRespondOnDirectMailOnly");

			// Format items are added only on the first request, so postbacks do not add them a
			// second time; the captions above are set on every request.
			if (!IsPostBack)
			{
				drpOptions.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@HTML"),"html"));
				drpOptions.Items.Add(new System.Web.UI.WebControls.ListItem(GlobalString("@PlainText"),"plain"));
			}
		}

		
		private void SaveSettings()
		{
			string body = "";
			bool isHtml = false;
			// Only the body of the selected format is saved, and the other editor's content is
			// ignored.
			if (drpOptions.SelectedValue == "html")
			{
				body = RadAutoResponse.Html;
				isHtml = true;
			}
			else
			{
				body = txtBody.Text;
			}
				
			EvbeDex.ZallaLio.Remoting.UserAutoResponseData info = new EvbeDex.ZallaLio.Remoting.UserAutoResponseData(
				chkEnabled.Checked,
				txtSubject.Text,body,isHtml,RestrictionType
				);
			info.autoRespondOnDirectMailOnly = chkAutoRespondOnDirectMailOnly.Checked;

			HelperClasses.RemoteWrapper.SetUsersAutoResponseSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress,info);
		}

		
		private void LoadSettings()
		{
			EvbeDex.ZallaLio.Remoting.UserAutoResponseData info = HelperClasses.RemoteWrapper.GetUsersAutoResponseSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
			EvbeDex.ZallaLio.Remoting.DomainSettingsData domainSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

			// The limit checkbox is hidden unless the domain's allowUnlimitedAutoResponders flag
			// is set.
			if (!domainSettings.allowUnlimitedAutoResponders)
				chkLimit.Visible = false;

			chkEnabled.Checked = info.Enabled;
			chkAutoRespondOnDirectMailOnly.Checked = info.autoRespondOnDirectMailOnly;
			txtSubject.Text = info.Subject;
			// Both editors are filled so the text survives a format switch: the plain box gets
			// HTML converted to plain text, and the rich editor always gets the body as stored.
			if (info.IsHTML)
			{
				txtBody.Text = HtmlConverter.HtmlToPlainText(info.Body);
				RadAutoResponse.Html = info.Body;
			}
			else
			{
				txtBody.Text = info.Body;
				RadAutoResponse.Html = info.Body;
			}

			drpOptions.SelectedValue = (info.IsHTML) ? "html" : "plain";
			TabStrip.Tabs[1].Enabled = chkEnabled.Checked;
			// Sets chkLimit through the RestrictionType setter.
			RestrictionType = info.Restriction;
		}
		
		private void SetupComposeArea(EvbeDex.ZallaLio.Remoting.UserMailSettingsData settings)
		{
			HelperClasses.RadHelperMail.Setup(RadAutoResponse,this,Request.Browser);
					
			if (drpOptions.SelectedValue == "html")
			{
				txtBody.Visible = false;
				RadAutoResponse.Visible = true;
			}
			else
			{
				// In plain mode the save button's NavigateURL is cleared and the text box is shown
				// at 10 rows.
				SaveTextImageButton.NavigateURL = "";
				txtBody.Visible = true;
				RadAutoResponse.Visible = false;
				txtBody.Rows = 10;
			}
		}
		
		private void frmMyAutoResponder_PreRender(object sender, System.EventArgs e)
		{
		}		
	
		private void SaveTextImageButton_Click(object sender, System.EventArgs e)
		{		
			string body;
			if (drpOptions.SelectedValue == "html")
			{
				body = RadAutoResponse.Html;
			}
			else
			{
				body = txtBody.Text;
			}

			if (chkEnabled.Checked)
			{
				// Only while the responder is on does a body that is empty or just "<br>" count as
				// missing; a disabled responder may be saved with no body or subject.
				if (body.Length < 1 || body == "<br>")
				{
					ResultFailure = PageString("NoBodyText");
					return;
				}
			}
			if (chkEnabled.Checked && txtSubject.Text.Length < 1) 
			{
				ResultFailure = PageString("NoSubjectText");
				return;
			}
			SaveSettings();
			// Reloading after the save puts the stored values back into the form.
			LoadSettings();
			ResultSuccess = GlobalString("@SettingsSaved");			
		}

		/// <summary>
		/// Changing the format only swaps which editor is visible; the content already in both
		/// stays.
		/// </summary>
		protected void drpOptions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetupComposeArea(UserSettings);
		}

		private void chkEnabled_CheckChanged(object sender, System.EventArgs e)
		{
			TabStrip.Tabs[1].Enabled = chkEnabled.Checked;
		}

		/// <summary>
		/// Maps the limit checkbox to a restriction: checked gives OncePerDayPerSender and
		/// unchecked gives None. Setting any other value unchecks the box.
		/// </summary>
		private AutoResponseRestrictionType RestrictionType
		{
			get
			{
				if (chkLimit.Checked)
				{
					return AutoResponseRestrictionType.OncePerDayPerSender;
				}
				return AutoResponseRestrictionType.None;			
			}
			set
			{
				chkLimit.Checked = value == AutoResponseRestrictionType.OncePerDayPerSender;
			}
		}
	}
}

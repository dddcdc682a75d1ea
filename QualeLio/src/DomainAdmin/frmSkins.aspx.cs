/*
 * Lets a domain administrator choose the domain's default skin from the folders under the physical
 * skin path, and choose whether users may override it. The DomainMailSettings property fetches the
 * domain settings once per request. On first load they fill the dropdown and checkbox. On save the
 * chosen values are written back through the remote wrapper. A skin cookie is then set, the
 * session theme cleared and the page reloaded by redirect.
 */
using System;
using QualeLio.HelperClasses;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.Web.Controls;

namespace QualeLio.DomainAdmin {
	public class frmSkins : HelperClasses.CustomPage {
        protected QualeLio.UserControls.SkinTextImageButton SaveTextImageButton;
        protected System.Web.UI.HtmlControls.HtmlTable tblSkinning;
        protected System.Web.UI.WebControls.CheckBox chkEnableUserOverride;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
        protected System.Web.UI.WebControls.DropDownList lstSkins;
        
		/// <summary>
		/// Cache for one page instance; it stays null until DomainMailSettings is first read, so
		/// the remote fetch happens at most once per request.
		/// </summary>
		private DomainSettingsData domainMailSettings = null;
		private DomainSettingsData DomainMailSettings {
			get {
				if(domainMailSettings == null)
					domainMailSettings = HelperClasses.RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
				return domainMailSettings;
			}
		}
        

        protected override void OnInit(EventArgs e) {
            this.Load += new System.EventHandler(this.frmSkins_Load);
            base.OnInit(e);
        }

		private void frmSkins_Load(object sender, System.EventArgs e) {
			// SetLinks runs on every request so the checkbox caption also appears after a
			// postback, while LoadSkins runs only on first load so it does not overwrite the
			// posted selection.
			SetLinks();

			if (!IsPostBack) 
				LoadSkins();
		}

		private void LoadSkins(){
            // This fixed first entry stays selected when no folder matches the stored skin, and
            // its text is what gets saved as defaultSkin if the administrator picks it.
            lstSkins.Items.Add(new ListItem("Use Server Default", "Use Server Default"));
			string [] skins = System.IO.Directory.GetDirectories(WebPath.PhysicalSkinPath);
			int ind;
			string dirName;

			foreach (string dir in skins){
				// Takes the folder name after the last path separator.
				ind = dir.LastIndexOfAny(new char[] { '\\', '/' });
				dirName = dir.Substring(ind + 1);

                lstSkins.Items.Add(new ListItem(dirName, dirName));
			}

			// sets the selected value of the dropdown menu to the domain default skin.
            foreach (ListItem item in lstSkins.Items){
				// Matching is done on Text, and every item's text equals its value, so assigning
				// the text to SelectedValue selects this same item.
				if (item.Text == DomainMailSettings.defaultSkin){
					lstSkins.SelectedValue = item.Text;
					break;
				}
			}

			chkEnableUserOverride.Checked = DomainMailSettings.allowSkinSettingForUsers;
		}

		private void SetLinks(){
			chkEnableUserOverride.Text= PageString("AllowUserOverride");
		}

		protected void SaveTextImageButton_Click(object sender, System.EventArgs e){
			DomainMailSettings.allowSkinSettingForUsers = chkEnableUserOverride.Checked;
			// The setting stores the item's Text while the cookie below uses its Value; both are
			// the same string for every item LoadSkins adds.
			DomainMailSettings.defaultSkin = lstSkins.SelectedItem.Text;
			HelperClasses.RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, DomainMailSettings);

			// Update cookie
			HttpCookie skinCk = new HttpCookie("SMSkin", lstSkins.SelectedItem.Value);
			skinCk.Expires = System.DateTime.Now.AddDays(10);
			Response.Cookies.Add(skinCk);
			Session["Theme"] = null; // Force reload

			// Refresh page
			Response.Redirect("frmSkins.aspx");
		}
	}
}

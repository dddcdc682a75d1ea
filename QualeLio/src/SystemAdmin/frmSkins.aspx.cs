/*
 * Shows and saves the default skin and the domain override flag held in the global mail settings.
 * On first load it fills the skin list and checkbox from settings fetched once per request; on
 * save it writes both back, puts the chosen skin in a cookie, clears the session theme and reloads
 * the parent page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;

namespace QualeLio.SystemAdmin
{
    public class frmSkins : HelperClasses.CustomPage
    {
        protected ButtonBarIcon SaveTextImageButton;
        protected HtmlTable tblSkinning;
        protected GlobalizedLabel Globalizedlabel8;
        protected DropDownList lstSkins;
        protected CheckBox chkEnableDomainOverride;

        private GlobalMailSettingsData globalMailSettings;
        /// <summary>
        /// Fetched on first access and then cached, so the load step and the click handler in one
        /// request share a single settings object.
        /// </summary>
        private GlobalMailSettingsData GlobalMailSettings { get { return globalMailSettings ?? (globalMailSettings = HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser)); } }

        protected override void OnInit(EventArgs e)
        {
            this.Load += frmSkins_Load;
            base.OnInit(e);
        }

        private void frmSkins_Load(object sender, EventArgs e)
        {
            SetLinks();
            // On postbacks the controls keep their posted values; refilling would add every skin
            // again and reset the choice.
            if (!IsPostBack)
                LoadSkins();
        }

        private void LoadSkins()
        {
            string[] skins = SkinXml.GetV5Skins();
            foreach (string skin in skins)
                lstSkins.Items.Add(new ListItem(skin, skin));

            foreach (ListItem item in lstSkins.Items)
            {
                // Exact, case-sensitive match; with no match the list keeps its first item
                // selected.
                if (item.Text == GlobalMailSettings.defaultSkin)
                {
                    lstSkins.SelectedValue = item.Text;
                    break;
                }
            }

            chkEnableDomainOverride.Checked = GlobalMailSettings.allowSkinSettingForDomains;
        }

        private void SetLinks()
        {
            chkEnableDomainOverride.Text = PageString("AllowDomainOverride");
        }
        
        protected void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            //Write back to settings
            GlobalMailSettings.allowSkinSettingForDomains = chkEnableDomainOverride.Checked;
            GlobalMailSettings.defaultSkin = lstSkins.SelectedItem.Text;
            HelperClasses.RemoteWrapper.SetGlobalMailSettings(Global.CurrentUser, GlobalMailSettings);
            HttpCookie skinCookie = new HttpCookie("SM5Skin", lstSkins.SelectedItem.Value);
            // The cookie lasts ten days from the server's local time.
            skinCookie.Expires = DateTime.Now.AddDays(10);
            Response.Cookies.Add(skinCookie);
            Session["Theme"] = null;
            ResultSuccess = GlobalString("@SettingsSaved");

            if (Session["Theme"] == null)
                ScriptManager.RegisterClientScriptBlock(Page, GetType(), "reload", "parent.document.location.reload(true);", true);
        }
    }
}

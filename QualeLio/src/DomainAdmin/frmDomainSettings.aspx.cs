/*
 * Builds and saves a domain's general settings page with three tabs: skin, logout redirect and
 * calendar sharing. On the first load, DisplaySettings reads the global mail settings and this
 * domain's settings, and shows each tab only when the server or the licence allows it. Toggling
 * the override checkbox posts back and swaps between the editable redirect row and a read-only
 * line describing the server default. Saving reads the domain settings again, overwrites the
 * fields this page edits, writes them back, and reloads the page when the skin choice changed.
 */
namespace QualeLio.DomainAdmin
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using QualeLio.HelperClasses;
    using EvbeDex.ZallaLio.Remoting;
    using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using Telerik.WebControls;

    public class frmDomainSettings : CustomPage
    {
        protected ButtonBarIcon SaveTextImageButton;

        protected RadTabStrip TabStrip;
        protected Tab tabSkin;
        protected Tab tabRedirect;
        protected Tab tabSharing;
        protected RadMultiPage MP1;
        protected PageView PageViewSkin;
        protected System.Web.UI.HtmlControls.HtmlTable tblSkinning;
        protected GlobalizedLabel Globalizedlabel8;
        protected DropDownList lstDomainSkins;
        protected GlobalizedCheckbox chkEnableUserOverride;
        protected PageView PageViewRedirect;
        protected GlobalizedCheckbox chkOverride;
        protected System.Web.UI.HtmlControls.HtmlTableRow trDefaults;
        protected GlobalizedLabel Globalizedlabel6;
        protected Label lblDefaults;
        protected System.Web.UI.HtmlControls.HtmlTableRow trSettings;
        protected GlobalizedLabel GL1;
        protected ValidatedTextBox txtDomainUrl;
        protected GlobalizedCheckbox chkRedirect;
        protected PageView PageViewSharing;
        protected GlobalizedCheckbox chkAllowAvailability;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.frmDomainSettings_Load);
            this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
            this.chkOverride.CheckedChanged += new System.EventHandler(this.chkOverride_CheckedChanged);

            base.OnInit(e);
        }

        private void frmDomainSettings_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@GeneralSettings");
            
            // Setup and population run only on the first GET, so on a postback the controls keep
            // the values the user posted instead of being reset from the server.
            if (!this.Page.IsPostBack)
            {
                RadHelper.Setup(TabStrip, MP1, this.Page);
                DisplaySettings();
            }
        }

        public void chkOverride_CheckedChanged(object sender, EventArgs e)
        {
            // The server settings are fetched on every toggle, so the default line and the
            // prefilled URL always reflect the current global values.
            GlobalMailSettingsData serverSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);

            if (chkOverride.Checked)
            {
                trSettings.Visible = true;
                trDefaults.Visible = false;
                // Turning the override on prefills the fields from the server's URL and redirect
                // flag, not from the domain's stored values, giving the admin the default as a
                // starting point.
                txtDomainUrl.Text = serverSettings.serverUrl;
                chkRedirect.Checked = serverSettings.redirectOnLogout;
            }
            else
            {
                trSettings.Visible = false;
                trDefaults.Visible = true;
                if (serverSettings.redirectOnLogout)
                    lblDefaults.Text = string.Format(PageString("RedirectTo"), serverSettings.serverUrl);
                else
                    lblDefaults.Text = PageString("DoNotRedirect");
            }

            // Both selections are set to index 1 together so the strip and the multipage stay in
            // step and the page stays on the second tab after the postback.
            TabStrip.SelectedIndex = 1;
            MP1.SelectedIndex = 1;
        }

        public void SaveTextImageButton_Click(object sender, EventArgs e)
        {
            // The current settings object is fetched and only selected fields are overwritten, so
            // fields this page does not show keep their stored values when it is written back.
            DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            domainSettings.publicAvailability = chkAllowAvailability.Checked;
            domainSettings.overrideRedirect = chkOverride.Checked;
            domainSettings.redirectOnLogout = chkRedirect.Checked;
            domainSettings.domainUrl = txtDomainUrl.Text;

            bool changedSkin = false;
            // With no item selected, for example when the skin tab was hidden and the list never
            // filled, the skin fields are left untouched.
            if (lstDomainSkins.SelectedItem != null)
            {
                // A change is recorded only when either the default skin or the user-override flag
                // differs from what is stored.
                if (domainSettings.defaultSkin != lstDomainSkins.SelectedItem.Value || domainSettings.allowSkinSettingForUsers != chkEnableUserOverride.Checked)
                {
                    domainSettings.defaultSkin = lstDomainSkins.SelectedItem.Value;
                    domainSettings.allowSkinSettingForUsers = chkEnableUserOverride.Checked;
                    // Clears the session's "Theme" entry so the skin is not taken from that value
                    // on the next request.
                    Session["Theme"] = null;
                    changedSkin = true;
                }
            }

            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, domainSettings);

            ResultSuccess = GlobalString("@SettingsSaved");
            // The redirect only happens after the save call has returned, so a failed save never
            // reloads the page.
            if (changedSkin)
                Response.Redirect("frmDomainSettings.aspx");
        }

        private void DisplaySettings()
        {
            GlobalMailSettingsData serverSettings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
            
            // The sharing tab needs both the domain's shared-calendar flag and enterprise
            // functionality; otherwise the availability checkbox is left at its default.
            if (domainSettings.sharedCalendars && CustomMailPage.HasEnterpriseFunctionality)
            {
                tabSharing.Visible = true;
                chkAllowAvailability.Checked = domainSettings.publicAvailability;
            }
            else
            {
                tabSharing.Visible = false;
            }

            if (serverSettings.allowDomainsToOverrideUrl)
            {
                tabRedirect.Visible = true;
                chkOverride.Checked = domainSettings.overrideRedirect;
                // Mirrors chkOverride_CheckedChanged, except that an override already in force
                // shows the domain's own URL and flag.
                if (domainSettings.overrideRedirect)
                {
                    trSettings.Visible = true;
                    trDefaults.Visible = false;
                    txtDomainUrl.Text = domainSettings.domainUrl;
                    chkRedirect.Checked = domainSettings.redirectOnLogout;
                }
                else
                {
                    trSettings.Visible = false;
                    trDefaults.Visible = true;
                    if (serverSettings.redirectOnLogout)
                        lblDefaults.Text = string.Format(PageString("RedirectTo"),serverSettings.serverUrl);
                    else
                        lblDefaults.Text = PageString("DoNotRedirect");
                }
            }
            else
            {
                tabRedirect.Visible = false;
            }
            if (serverSettings.allowSkinSettingForDomains && !QualeLio.HelperClasses.Licensing.Licensing.IsLiteVersion)
            {
                tabSkin.Visible = true;
                chkEnableUserOverride.Checked = domainSettings.allowSkinSettingForUsers;
                // The first entry stands for the server default and is always present ahead of the
                // skin names.
                lstDomainSkins.Items.Add(new ListItem(PageString("UseServerDefault"), "Use Server Default"));

                string[] skins = SkinXml.GetV5Skins();
                foreach (string skin in skins)
                    lstDomainSkins.Items.Add(new ListItem(skin, skin));

                // Skins are matched by their text; skin items use the same string for text and
                // value, so setting SelectedValue to the text selects that item.
                foreach (ListItem item in lstDomainSkins.Items)
                {
                    if (item.Text == domainSettings.defaultSkin)
                    {
                        lstDomainSkins.SelectedValue = item.Text;
                        break;
                    }
                }
            }
            else
            {
                tabSkin.Visible = false;
            }
            
            // Selects the first visible tab in both controls; if every tab is hidden the selection
            // is left unchanged.
            for (int i = 0; i < TabStrip.Tabs.Count; i++)
            {
                if (TabStrip.Tabs[i].Visible)
                {
                    TabStrip.SelectedIndex = i;
                    MP1.SelectedIndex = i;
                    break;
                }
            }
        }
    }
}

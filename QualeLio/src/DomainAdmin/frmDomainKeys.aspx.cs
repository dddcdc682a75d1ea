/*
 * Lets a domain administrator set up DomainKeys signing for the current user's domain: turn it on
 * or off, choose a selector and canonicalization, generate an RSA key pair, and test the published
 * DNS record. On the first request, Page_Load fetches the domain settings, redirects away if
 * signing is not permitted, fills the lists, and shows any stored public key as a DNS name and
 * value pair. Save and Generate each fetch the settings again, change some fields and write the
 * whole object back through RemoteWrapper. Tabs 1 and 2 are enabled only while the enable checkbox
 * is checked.
 */
using EvbeDex.ZallaLio.DomainKeys;
using System;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using EvbeDex.Web;
using Telerik.WebControls;

namespace QualeLio.DomainAdmin
{
    public class frmDomainKeys : CustomPage
    {
        protected ButtonBarIcon SaveImageButton;
        protected HtmlGenericControl GridButtons;
        protected ButtonBarIcon GenerateImageButton;
        protected ButtonBarIcon TestDnsButton;
        protected UpdatePanel Update2;
        protected RadTabStrip TabStrip;
        protected Tab Tab1;
        protected Tab Tab2;
        protected Tab Tab3;
        protected UpdatePanel UpdatePanel1;
        protected RadMultiPage MP1;
        protected PageView OptionsTab;
        protected CheckBox chkEnabled;
        protected PageView CertificateTab;
        protected GlobalizedLabel GLOBALIZEDLABEL4;
        protected TextBox txtSelector;
        protected GlobalizedLabel GLOBALIZEDLABEL2;
        protected DropDownList lstKeySize;
        protected Label lblDomainKeyDnsNote;
        protected GlobalizedLabel GLOBALIZEDLABEL3;
        protected TextBox txtDnsName;
        protected GlobalizedLabel GLOBALIZEDLABEL1;
        protected TextBox txtDnsValue;
        protected PageView SigningTab;
        protected GlobalizedLabel GLOBALIZEDLABEL6;
        protected DropDownList lstCanonicalization;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(Page_Load);
            this.SaveImageButton.Click += new EventHandler(SaveImageButton_Click);
            this.GenerateImageButton.Click += new EventHandler(GenerateImageButton_Click);
            this.TestDnsButton.Click += new EventHandler(TestDnsButton_Click);
            this.chkEnabled.CheckedChanged += new EventHandler(chkEnabled_CheckChanged);
            base.OnInit(e);
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.Title = GlobalString("@DomainKeys");

            // Lists and fields are filled only on the first request; postbacks keep the posted
            // values and do not reload settings here.
            if (!IsPostBack)
            {
                EvbeDex.Web.RadHelper.Setup(TabStrip, MP1, this);

                DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

                // enableDomainKeySigning decides whether the page may be used at all, while
                // enableDomainKeySigning_DA is the administrator's own on/off choice;
                // Response.Redirect(url) ends the response, so nothing below runs for a domain
                // without permission.
                if (!dsd.enableDomainKeySigning)
                    Response.Redirect(WebPath.VirtualAppPath + "Main/" + HelperClasses.UserInformation.UsersMailPage);

                InitializeControls(dsd);

                lblDomainKeyDnsNote.Text = PageString("DnsEntryNote");

                string publicKey = dsd.domainKeysSettings.publicKey.Trim();
                string selector = dsd.domainKeysSettings.selector.Trim();

                // When no public key is stored, the DNS name and value boxes stay empty and the
                // key size list keeps its largest entry selected.
                if (publicKey.Length > 0)
                {
                    // A stored key that cannot be parsed is ignored, leaving the DNS fields blank
                    // instead of failing the page.
                    try
                    {
                        RSACryptoServiceProvider rsaPublic = PemHelper.GetPublicRsaKeyFromPem(publicKey);

                        if (rsaPublic != null)
                            SetPublicKeyFields(publicKey, rsaPublic.KeySize, selector);
                    }
                    catch
                    {
                        // public data may not exist
                    }
                }

                // Runs after InitializeControls because setting SelectedValue needs the
                // canonicalization items to exist already.
                SetSigningValues(dsd);
            }
        }

        private void InitializeControls(DomainSettingsData dsd)
        {
            chkEnabled.Text = PageString("Enable");

            InitializeKeySizes();

            InitializeCanonicalization();

            // Both tabs start disabled when signing is off; chkEnabled_CheckChanged turns them
            // back on when the box is checked.
            if (!dsd.enableDomainKeySigning_DA)
            {
                TabStrip.Tabs[1].Enabled = false;
                TabStrip.Tabs[2].Enabled = false;
            }
        }

        private void SetSigningValues(DomainSettingsData dsd)
        {
            chkEnabled.Checked = dsd.enableDomainKeySigning_DA;

            txtSelector.Text = dsd.domainKeysSettings.selector;
            try
            {
                // Setting SelectedValue to a value that is not among "nofws" and "simple" throws,
                // and the catch keeps the default selection, the first item.
                lstCanonicalization.SelectedValue = dsd.domainKeysSettings.canonicalizationAlgorithm;
            }
            catch
            {
                // canonalization may not exist
            }
        }

        private void InitializeKeySizes()
        {
            // get max key size
            GlobalMailSettingsData gsd = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
            // With dkMaxKeySize 1024 the list becomes 512, 768, 1024 with 1024 selected; any
            // maximum below 768 still offers 512, so the list is never empty.
            int maxKeySize = gsd.dkMaxKeySize;

            // initialize the list of key sizes
            lstKeySize.Items.Add(new ListItem("512", "512"));
            if (maxKeySize >= 768)
                lstKeySize.Items.Add(new ListItem("768", "768"));
            if (maxKeySize >= 1024)
                lstKeySize.Items.Add(new ListItem("1024", "1024"));
            if (maxKeySize >= 1536)
                lstKeySize.Items.Add(new ListItem("1536", "1536"));
            if (maxKeySize >= 2048)
                lstKeySize.Items.Add(new ListItem("2048", "2048"));
            // the largest size offered is selected at first
            lstKeySize.SelectedIndex = lstKeySize.Items.Count - 1;
        }

        private void InitializeCanonicalization()
        {
            lstCanonicalization.Items.Add(new ListItem(PageString("nofws"), "nofws"));
            lstCanonicalization.Items.Add(new ListItem(PageString("simple"), "simple"));
        }

        private void SetPublicKeyFields(string publicKey, int keySize, string selector)
        {
            // compute the dns name from the selector
            string selectorText = selector.Length > 0 ? selector + "." : "";
            // Selector "mail" on domain example.com gives "mail._domainKey.example.com"; without a
            // selector the name is "_domainKey.example.com".
            string dnsName = string.Format("{0}_domainKey.{1}", selectorText, Global.CurrentUser.domain);

            // show name and value to user
            lblDomainKeyDnsNote.Text = PageString("DnsEntryNote");
            txtDnsName.Text = dnsName;
            // The record value is "p=" followed by the stored public key text exactly as kept in
            // settings.
            txtDnsValue.Text = string.Format("p={0}", publicKey);
            
            // sync key size setting
            try
            {
                // A key whose size is not offered, for example larger than the current maximum,
                // makes this throw, and the list keeps its current selection.
                lstKeySize.SelectedValue = keySize.ToString();
            }
            catch
            {
                // key size may not be a valid selection
            }
        }

        private void chkEnabled_CheckChanged(object sender, System.EventArgs e)
        {
            this.TabStrip.Tabs[1].Enabled = chkEnabled.Checked;
            this.TabStrip.Tabs[2].Enabled = chkEnabled.Checked;
        }

        protected void SaveImageButton_Click(object sender, System.EventArgs e)
        {
            // validay selector
            if (chkEnabled.Checked && txtSelector.Text.Trim().Length == 0)
            {
                ResultFailure = PageString("ErrorSelectorRequired");
                return;
            }

            // Settings are fetched fresh, so only the selector, canonicalization and enable flag
            // change; the stored keys are written back untouched.
            DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            // Returns without any message when the domain lacks permission.
            if (!dsd.enableDomainKeySigning)
                return;

            // The selector is stored as typed, while the DNS name below is built from the trimmed
            // text.
            dsd.domainKeysSettings.selector = txtSelector.Text;
            dsd.domainKeysSettings.canonicalizationAlgorithm = lstCanonicalization.SelectedValue;
            
            dsd.enableDomainKeySigning_DA = chkEnabled.Checked;

            // update public key computations from selector
            if (txtDnsName.Text.Length > 0)
            {
                // compute the dns name from the selector
                string selectorText = txtSelector.Text.Trim();
                // The name is rebuilt only when a key is already shown, so it follows a changed
                // selector; the value box is left as is.
                string selectorTrunc = selectorText.Length > 0 ? selectorText + "." : "";
                txtDnsName.Text = string.Format("{0}_domainKey.{1}", selectorTrunc, Global.CurrentUser.domain);
            }

            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, dsd);
            ResultSuccess = GlobalString("@SettingsSaved");
        }

        protected void GenerateImageButton_Click(object sender, System.EventArgs e)
        {
            // generate a key pair in rsa format
            int keySize = int.Parse(lstKeySize.SelectedValue);
            
            CspParameters cspParams = new CspParameters();
            
            // use machine keystore
            cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
            // Putting the key container in the machine key store means no loaded user profile is
            // needed to create the key.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize, cspParams);

            // convert the public and private rsa keys to pem;
            string privateKey = PemHelper.GetPemFromPrivateRsaKey(rsa);
            // Both PEM strings come from the same RSA instance, so the published public key
            // matches the stored private key.
            string publicKey = PemHelper.GetPemFromPublicRsaKey(rsa);

            // save key to settings
            DomainSettingsData dsd = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            // The key pair is already generated at this point; without permission it is discarded
            // and nothing is saved.
            if (!dsd.enableDomainKeySigning)
                return;

            string selector = txtSelector.Text.Trim();
            
            // Generating also saves the trimmed selector, but not the enable flag or the
            // canonicalization choice.
            dsd.domainKeysSettings.selector = selector;
            dsd.domainKeysSettings.privateKey = privateKey;
            dsd.domainKeysSettings.publicKey = publicKey;

            RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, dsd);

            // Shows the DNS entry for the new key, using the size that was just chosen.
            SetPublicKeyFields(publicKey, keySize, selector);
        }

        private void TestDnsButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Tests the trimmed selector and the value currently in the DNS value box, which
                // may not be the stored key if nothing has been shown or generated.
                if (RemoteWrapper.TestDomainKeyDns(
                    Global.CurrentUser,
                    Global.CurrentUser.domain,
                    txtSelector.Text.Trim(),
                    txtDnsValue.Text.Trim()))
                {
                    ResultSuccess = PageString("DnsTestSucceeded");
                }
                else
                {
                    ResultFailure = PageString("DnsTestFailed");
                }
            }
            catch
            {
                // Any exception from the remote test is reported the same way as a failed lookup.
                this.ResultFailure = this.PageString("DnsTestFailed");
            }
        }
    }
}

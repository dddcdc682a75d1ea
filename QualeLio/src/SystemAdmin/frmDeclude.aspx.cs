/*
 * On first load, reloads the product license and gathers the license key, site and user limits,
 * the mail host name and whether an optional component is installed, then packs them into a query
 * string appended to external trial and purchase pages opened through a script popup. The
 * resulting links and a link to the anti-spam settings page are formatted into the instruction
 * labels, and which labels are filled depends on the install check.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses.Licensing;


namespace QualeLio.SystemAdmin {
    public class frmDeclude : CustomPage
    {
        protected Label SplashLabel;
        protected GlobalizedLabel gl1;
        protected Label InstructionLabel1;
        protected Label InstructionLabel2;
        protected Label InstructionLabel3;
        protected GlobalizedLabel GlobalizedLabel1;

        override protected void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit so it is in place when the Load event
            // fires.
            Load += new EventHandler(this.frmDeclude_Load);
            base.OnInit(e);
        }

        private void frmDeclude_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@Declude");

            // Nothing is recomputed on postback, so the remote calls and license reload run once
            // per first visit.
            if (!IsPostBack)
            {
                // Reloading first makes the key and limits read below reflect the current license
                // state.
                Licensing.ReloadProductLicense();

                string key = Licensing.CurrentLicenseKey;
                int maxSites = Licensing.ProductLicense.MaxSites;
                int maxUsers = Licensing.ProductLicense.MaxUsers;

                GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser);
                string hostname = settings.hostName;

                bool decludeInstalled = RemoteWrapper.IsDecludeInstalled(Global.CurrentUser);

                // Sites, then "d", users, then "u", then "e" for Enterprise or "p" otherwise: 5
                // sites, 100 users on Enterprise gives "5d100ue".
                string smv = String.Format("{0}d{1}u{2}", maxSites, maxUsers, Licensing.Functionality == FunctionalityKeyType.Enterprise ? "e" : "p");

                // Key and host name are URL-encoded because they are free text, while the limits
                // string holds only numbers and letters.
                string variables = String.Format("?SMKEY={0}&SMV={1}&SMHOST={2}",
                    HttpUtility.UrlEncode(key),
                    smv,
                    HttpUtility.UrlEncode(hostname) );

                string tryUrl = String.Format("javascript:openpopup('http://www.declude.com/smartermail/smtry.asp{0}')", variables);
                string buyUrl = String.Format("javascript:openpopup('http://www.declude.com/smartermail/smbuy.asp{0}')", variables);

                string splash = PageString("Splash");
                // Both instructions use the same "BuyNow" format and differ only in the URL passed
                // in.
                string tryInstruction = String.Format(PageString("BuyNow"), tryUrl);
                string buyInstruction = String.Format(PageString("BuyNow"), buyUrl);
                string enableInstruction = String.Format("<a href=\"frmSpamAdministration.aspx\">{0}</a>", GlobalString("MENU_AntiSpam"));
                string enableInstruction2 = String.Format(PageString("EnableInstructions"), enableInstruction);
                
                SplashLabel.Text = splash;
                // Not installed shows try, buy and enable in three labels; installed drops the try
                // link, shifting buy and enable up and leaving InstructionLabel3 unset.
                if (!decludeInstalled)
                {
                    InstructionLabel1.Text = tryInstruction;
                    InstructionLabel2.Text = buyInstruction;
                    InstructionLabel3.Text = enableInstruction2;
                }
                else
                {
                    InstructionLabel1.Text = buyInstruction;
                    InstructionLabel2.Text = enableInstruction2;
                }
            }
        }
    }
}

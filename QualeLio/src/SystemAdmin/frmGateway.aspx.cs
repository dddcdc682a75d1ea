/*
 * Edits one gateway server record. On the first request the form is filled either from the gateway
 * fetched with the "guid" query value or with defaults for a new one. On save the form is copied
 * back into that record, or into a new one, checked, and then updated or added remotely before
 * redirecting to the list. Whether "guid" is present decides edit or add mode in SetLabels,
 * SetFields and the save handler alike. Lite licensing hides the authentication controls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Licensing;

namespace QualeLio.SystemAdmin
{
    public partial class frmGateway : CustomPage
    {
        /// <summary>
        /// InitializeComponent subscribes Page_Load and the save click here, which is before the
        /// Load event fires later in the page lifecycle.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();

            base.OnInit(e);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += Page_Load;
            SaveTextImageButton.Click += SaveTextImageButton_Click;
        }
        /// <summary>
        /// Labels and tab setup run on every request, but control values are filled only on the
        /// first request, so a postback keeps what the user typed.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Hiding the authentication controls does not stop the save handler from reading
            // chkRequireAuth and the auth text boxes.
            if (Licensing.IsLiteVersion)
            {
                chkRequireAuth.Visible = false;
                trRequireAuth.Visible = false;
                trRequireUser.Visible = false;
            }

            EvbeDex.Web.RadHelper.Setup(TabStrip, MP1, this);
            this.Title = GlobalString("@GatewayServers");
            SetLabels();
            if (!Page.IsPostBack)
            {
                InitializeControls();
                SetFields();
            }
        }
        private void SetLabels()
        {
            chkIsSmarterMailServer.Text = GlobalString("@SmarterMailGatewayMode");
            chkEnabled.Text = GlobalString("@Enabled");

            // Any "guid" value, even an empty one, selects the change-password wording.
            string queryGuid = Request.QueryString["guid"];
            if (queryGuid != null)
                Globalizedlabel4.Text = PageString("ChangeAdminPassword");
            else
                Globalizedlabel4.Text = PageString("AdminPassword");
        } 
        private void InitializeControls()
        {
            // Only the row is hidden without enterprise functionality; both lists are still
            // filled, so the save handler can read a selection.
            trPriorityRange.Visible = CustomMailPage.HasEnterpriseFunctionality;
            InitializePriorityList(lstPriorityLow);
            InitializePriorityList(lstPriorityHigh);
        }
        /// <summary>
        /// Adds the values 10 down to 1, and only 10, 5 and 1 get localized text; this must run
        /// before SetFields, because setting SelectedValue needs a matching item.
        /// </summary>
        private void InitializePriorityList(ListControl lstPriority)
        {
            lstPriority.Items.Add(new ListItem(GlobalString("@10Priority"), "10"));
            lstPriority.Items.Add(new ListItem("9", "9"));
            lstPriority.Items.Add(new ListItem("8", "8"));
            lstPriority.Items.Add(new ListItem("7", "7"));
            lstPriority.Items.Add(new ListItem("6", "6"));
            lstPriority.Items.Add(new ListItem(GlobalString("@5Priority"), "5"));
            lstPriority.Items.Add(new ListItem("4", "4"));
            lstPriority.Items.Add(new ListItem("3", "3"));
            lstPriority.Items.Add(new ListItem("2", "2"));
            lstPriority.Items.Add(new ListItem(GlobalString("@1Priority"), "1"));
        }
        private void SetFields()
        {
            string queryGuid = Request.QueryString["guid"];
            if (queryGuid != null)
            {
                // The stored password goes into the box; on save a blank box keeps the stored
                // password in edit mode.
                Gateway gt = RemoteWrapper.GetGateway(Global.CurrentUser, queryGuid);
                txtGatewayAddress.Text = gt.address;
                chkEnabled.Checked = gt.enabled;
                txtUserName.Text = gt.smUserName;
                txtPassword.Text = gt.smPassword;
                chkIsSmarterMailServer.Checked = gt.isZallaLioServer;
                txtSmarterMailUrl.Text = gt.smUrl;
                // The stored priorities must lie between 1 and 10 to match an item added by
                // InitializePriorityList.
                lstPriorityLow.SelectedValue = gt.priorityLow.ToString();
                lstPriorityHigh.SelectedValue = gt.priorityHigh.ToString();

                txtAuthPassword.Text = gt.authPassword;
                txtAuthUsername.Text = gt.authUsername;
                chkRequireAuth.Checked = gt.shouldAuthenticate;
            }
            else
            {
                // A new gateway defaults to the full range 1 to 10 and to enabled.
                lstPriorityLow.SelectedValue = "1";
                lstPriorityHigh.SelectedValue = "10";
                chkEnabled.Checked = true;
            }
        }

        private void SaveTextImageButton_Click(object sender, System.EventArgs e)
        {
            Gateway g = new Gateway();
            string queryGuid = Request.QueryString["guid"];
            // In edit mode the save starts from the stored record, so fields that are not on this
            // form keep their values.
            if (queryGuid != null)
                g = RemoteWrapper.GetGateway(Global.CurrentUser, queryGuid);

            g.address = txtGatewayAddress.Text.Trim();
            g.enabled = chkEnabled.Checked;
            g.isZallaLioServer = chkIsSmarterMailServer.Checked;
            g.smUserName = txtUserName.Text;
            g.smUrl = CleanURL(txtSmarterMailUrl.Text);

            g.shouldAuthenticate = chkRequireAuth.Checked;
            g.authUsername = txtAuthUsername.Text;
            g.authPassword = txtAuthPassword.Text;

            int intPriorityLow = 1;
            int intPriorityHigh = 10;

            int.TryParse(lstPriorityLow.SelectedValue, out intPriorityLow);
            int.TryParse(lstPriorityHigh.SelectedValue, out intPriorityHigh);

            // The range is ordered so that low is never above high; for example, low 8 and high 3
            // are saved as low 3 and high 8.
            bool swap = intPriorityLow > intPriorityHigh;
            g.priorityLow = swap ? intPriorityHigh : intPriorityLow;
            g.priorityHigh = swap ? intPriorityLow : intPriorityHigh;

            string pw = txtPassword.Text.Trim();

            // The checks run after the record is filled but before any remote call, so a failure
            // saves nothing and the page stays open with the message.
            if (g.address.Length == 0)
            {
                ResultFailure = PageString("ERROR_InvalidServerOrUsername");
                return;
            }
            // A user name is required only when the server-mode checkbox is ticked.
            if (chkIsSmarterMailServer.Checked && g.smUserName.Length == 0)
            {
                ResultFailure = PageString("NeedUsername");
                return;
            }

            if (queryGuid != null)
            {
                if (pw.Length > 0)
                    g.smPassword = pw;
                RemoteWrapper.UpdateGateway(Global.CurrentUser, g);
            }
            else
            {
                // A new gateway takes the password box as it is, even when it is blank.
                g.smPassword = pw;
                RemoteWrapper.AddGateway(Global.CurrentUser, g);
            }

            // The redirect is reached only after a successful add or update.
            Response.Redirect("frmGatewayList.aspx");
        }

        /// <summary>
        /// Trims the URL and then strips a trailing "/login.aspx" (11 characters) or
        /// "/default.aspx" (13 characters) without regard to case; a value that is only the suffix
        /// is returned unchanged because of the length checks.
        /// </summary>
        private string CleanURL(string p)
        {
            p = p.Trim();
            if (p.ToLowerInvariant().EndsWith("/login.aspx") && p.Length > 11)
                return p.Substring(0, p.Length - 11);
            if (p.ToLowerInvariant().EndsWith("/default.aspx") && p.Length > 13)
                return p.Substring(0, p.Length - 13);

            return p;

        }
    }
}

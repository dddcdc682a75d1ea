/*
 * Lets a domain user or an administrator list, add, rename and delete the aliases of the current
 * user's domain. Page_Load first checks access and sets up the grid's context menu. On the first
 * request it picks list mode or form mode from the "add" and "edit" query string values, then
 * binds the grid through LoadData. Saving adds the alias under the typed name, deletes the old
 * name when an edit changed it, and switches the page back to the list. The only state shared
 * between the two modes is the visibility of the grid, the buttons and the form table.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Collections.Generic;
using EvbeDex.HyperControls;

namespace QualeLio.DomainAdmin
{
    public class frmDomainAliases : QualeLio.HelperClasses.CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon AddAliasImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        protected System.Web.UI.HtmlControls.HtmlTable tblAdd;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
        protected EvbeDex.Web.Controls.ValidatedTextBox EditAliasName;
        protected System.Web.UI.HtmlControls.HtmlTableRow AddIPAddressRow;
        protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
        protected System.Web.UI.WebControls.Label PointsToLabel;
        protected System.Web.UI.HtmlControls.HtmlTableRow TrVerifyRecordRow;
        protected EvbeDex.Web.Controls.GlobalizedCheckbox EditCheckMx;

        /// <summary>
        /// The handlers are attached before base.OnInit, so Page_Load is hooked up before the Load
        /// phase and the click handlers are in place before postback events are raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            SaveTextImageButton.Click += new EventHandler(SaveTextImageButton_Click);
            btnDelete.Click += new EventHandler(btnDelete_Click);
            this.Load += new System.EventHandler(this.Page_Load);
            btnBack.Click += new EventHandler(btnBack_Click);

            base.OnInit(e);
        }

        #region Actions

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Checked rows are keyed by alias name because LoadData builds the checkbox column on
            // "Name". Each alias is deleted with its own remote call, and the grid is then rebound
            // so the deleted rows disappear.
            foreach (string uid in HyperGrid1.CheckedRows)
                RemoteWrapper.DeleteDomainAlias(Global.CurrentUser, uid);
            LoadData();
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
        }

        #endregion

        #region Page load

        private void Page_Load(object sender, System.EventArgs e)
        {
            Title = GlobalString("@DomainAliases");
            this.HyperContextMenu1.CreateMenu(this.HyperGrid1, null, new object[] {
                        this.btnEdit,
                        this.btnDelete
                    });

            // The domain-settings check applies only when there is no current admin; a user whose
            // domain hides the alias menu is sent to the logout page.
            if (Global.CurrentAdmin == null)
                if (!RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).showDomainAliasMenu)
                {
                    Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Logout.aspx");
                    return;
                }

            // The MX verification row is shown only while impersonating. Otherwise the checkbox is
            // hidden and forced on, and because Load runs before the save click, ordinary users
            // always pass true to AddDomainAlias.
            if (Global.IsImpersonating)
            {
                TrVerifyRecordRow.Visible = true;
            }
            else
            {
                TrVerifyRecordRow.Visible = false;
                EditCheckMx.Checked = true;
            }

            // Alias names must contain a dot, so "example.org" passes validation and "example"
            // does not.
            EditAliasName.CheckRequiredChars = true;
            EditAliasName.RequiredChars = new char[] { '.' };
            // The mode is chosen only on the first request; postbacks keep the visibility that
            // view state restored. If both "add" and "edit" are present, EditIfRequested runs
            // second and also prefills the name.
            if (!IsPostBack)
            {
                HyperGrid1.Visible = true;
                AddAliasImageButton.Visible = true;
                btnDelete.Visible = true;
                tblAdd.Visible = false;
                SaveTextImageButton.Visible = false;
                CancelTextImageButton.Visible = false;

                AddIfRequested();
                EditIfRequested();

                LoadData();
            }

            // While impersonating, the domain is appended to the title, and the back button is
            // shown only when "add" is absent or equal to "false".
            if (Global.IsImpersonating)
            {
                Title = GlobalString("@DomainAliases") + " [" + Global.CurrentUser.domain + "]";
                if (Request.QueryString["add"] == null || Request.QueryString["add"] == "false")
                {
                    btnBack.Visible = true;
                }
            }
        }

        /// <summary>
        /// Any non-empty "add" value hides the grid and its buttons and shows the entry table with
        /// Save and Cancel.
        /// </summary>
        public void AddIfRequested()
        {
            string add = Request.QueryString["add"];
            if (add == null || add == "")
                return;

            HyperGrid1.Visible = false;
            AddAliasImageButton.Visible = false;
            btnDelete.Visible = false;
            btnEdit.Visible = false;
            tblAdd.Visible = true;
            SaveTextImageButton.Visible = true;
            CancelTextImageButton.Visible = true;
        }

        /// <summary>
        /// The "edit" value is the alias being renamed. It stays in the query string, so the save
        /// handler can read it again and delete the old name.
        /// </summary>
        public void EditIfRequested()
        {
            string edit = Request.QueryString["edit"];
            if (edit == null || edit == "")
                return;

            HyperGrid1.Visible = false;
            AddAliasImageButton.Visible = false;
            btnDelete.Visible = false;
            btnEdit.Visible = false;
            tblAdd.Visible = true;
            SaveTextImageButton.Visible = true;
            CancelTextImageButton.Visible = true;
            EditAliasName.Text = edit;
        }

        /// <summary>
        /// The columns are cleared and rebuilt on every bind. The Url column is the double-click
        /// target, the Delete key runs the delete button's script, and PointsToLabel shows the
        /// current domain as the alias target.
        /// </summary>
        public void LoadData()
        {
            PointsToLabel.Text = Global.CurrentUser.domain;

            DomainAliasData[] aliases = RemoteWrapper.GetDomainAliases(Global.CurrentUser, Global.CurrentUser.domain);

            HyperGrid1.Columns.Clear();
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("Name"));
            HyperGrid1.Columns.Add(new HGDataColumn("Name", PageString("DomainAliasName")));
            HyperGrid1.Columns.Add(new HGDataColumn("DomainName", PageString("ActualDomainName")));
            HGUrlColumn urlColumn = new HGUrlColumn("Url");
            HyperGrid1.Columns.Add(urlColumn);
            HyperGrid1.DoubleClickUrlColumn = urlColumn;
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();
            HyperGrid1.DataSource = new List<DomainAliasData>(aliases);
            HyperGrid1.DataBind();
        }

        #endregion

        #region data saving

        private void SaveTextImageButton_Click(object sender, System.EventArgs e)
        {
            if (!VerifyInput())
            {
                ResultFailure = PageString("InvalidAlias");
                return;
            }

            try
            {
                string editAlias = Request.QueryString["edit"];
                // The new alias is added before the old one is removed, so a failed add throws to
                // the outer catch and leaves the old alias in place.
                RemoteWrapper.AddDomainAlias(Global.CurrentUser, EditAliasName.Text, Global.CurrentUser.domain, EditCheckMx.Checked);
                try
                {
                    // The comparison is trimmed and case-insensitive. Editing "Mail.Example.org"
                    // to "mail.example.org " deletes nothing, because both resolve to the same
                    // alias. A failed delete is ignored so the page still returns to the list.
                    if (editAlias != null && editAlias != "" && editAlias.Trim().ToLowerInvariant() != EditAliasName.Text.Trim().ToLowerInvariant())
                    {
                        RemoteWrapper.DeleteDomainAlias(Global.CurrentUser, editAlias);
                    }
                }
                catch { }
                HyperGrid1.Visible = true;
                AddAliasImageButton.Visible = true;
                btnDelete.Visible = true;
                tblAdd.Visible = false;
                SaveTextImageButton.Visible = false;
                CancelTextImageButton.Visible = false;
                LoadData();
            }
            catch (Exception err)
            {
                // On failure the remote error message is shown and the form stays visible, because
                // the visibility lines above are skipped.
                ResultFailure = err.Message;
            }
        }

        #endregion
    }
}

/*
 * Shows a share that another user offers and lets the current user connect to it under a chosen
 * friendly name. Page_Load reads the owner, the id and the sharing item type from the query
 * string, fetches the share into m_conn through RemoteWrapper, and fills the read-only labels. On
 * the first request only, it also seeds the friendly-name box. btnConnect_Click runs later in the
 * same postback, after Page_Load has rebuilt m_conn. It stores the trimmed name on the share, asks
 * RemoteWrapper to connect, and goes to the shares list on success.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvbeDex.ZallaLio.Remoting;
using Telerik.WebControls;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting.Sharing;
using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;

namespace QualeLio.Main.Sharing
{
    public class frmMappedFolder : CustomPage
    {
        #region Webform Setup

        /// <summary>
        /// Handlers are attached before base.OnInit, so the Load handler is in place before the
        /// load phase begins.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            this.txtFolderFriendlyName.TextChanged += new System.EventHandler(this.txtFolderFriendlyName_TextChanged);
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        #endregion

        //members
        private ShareConnectorData m_conn = null;
        /// <summary>
        /// Filled only for Folder shares, where it holds the owner's FolderInfo; for every other
        /// share type it stays null.
        /// </summary>
        private object m_item = null;

        protected ButtonBarIcon btnConnect;
        protected ButtonBarIcon btnCancel;
        protected GlobalizedLabel lblFolderTypeLabel;
        protected Label lblFolderType;
        protected GlobalizedLabel lblFolderUsernameLabel;
        protected Label lblFolderUsername;
        protected GlobalizedLabel lblFolderOriginalNameLabel;
        protected Label lblFolderOriginalName;
        protected GlobalizedLabel lblFolderAccessLabel;
        protected Label lblFolderAccess;
        protected GlobalizedLabel lblFolderFriendlyNameLabel;
        protected TextBox txtFolderFriendlyName;

        #region Page Layout

        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@MappedResources");
            btnCancel.NavigateURL = GetReturnPath();

            SharingItem item;
            string username = Request.QueryString["owner"];
            string itemId = Request.QueryString["id"];

            // If the item type, the owner or the id is missing from the query, the user is sent
            // back; passing true ends the response, so nothing below runs.
            if (!WebHelper.Current.GetSharingItemFromQuery(out item) || username == null || itemId == null)
                Response.Redirect(GetReturnPath(), true);

            //get the share object
            try
            {
                // Page objects are created per request, so m_conn is fetched again on every
                // request, postbacks included; btnConnect_Click depends on this field being set
                // here.
                m_conn = RemoteWrapper.GetAvailableShare(Global.CurrentUser, username, item, itemId);
                if (m_conn == null)
                    Response.Redirect(GetReturnPath(), true);
            }
            catch (Exception ex)
            {
                // When the lookup throws, m_conn stays null and the labels are left unfilled; a
                // later Connect click then returns without calling the server.
                ResultFailure = PageString("Error_NoFolderInfo") + "<br/>" + ex.Message;
                return;
            }

            //populate fields
            UserData owner = RemoteWrapper.GetUser(Global.CurrentUser, m_conn.OwnerUsername + "@" + Global.CurrentUser.domain);
            string displayName;
            if (owner.fullName != null && owner.fullName.Length > 0)
            {
                displayName = owner.userName;
            }
            else
                displayName = owner.userName;

            // The type label's resource key is "@" plus the ShareType text, so every ShareType
            // value needs a matching global string; Notes replaces it with "@Notes" below.
            lblFolderType.Text = GlobalString("@" + m_conn.ShareType);
            lblFolderUsername.Text = displayName;
            switch (m_conn.ShareType)
            {
                case SharingItem.AddressBook:
                    lblFolderOriginalName.Text = GlobalString("@MyContacts");
                    break;
                case SharingItem.Calendar:
                    lblFolderOriginalName.Text = GlobalString("@MyCalendar");
                    break;
                case SharingItem.Folder:
                    // Folder shares have no fixed display name, so the owner's folder info is
                    // fetched and its stored name is converted back to display form with
                    // UnTranslate.
                    m_item = RemoteWrapper.GetFolderInfo(Global.CurrentUser, owner.EmailAddress, m_conn.ItemID);
                    lblFolderOriginalName.Text = EvbeDex.Common.Text.FolderNameTranslater.UnTranslate((m_item as FolderInfo).Name);
                    break;
                case SharingItem.Tasks:
                    lblFolderOriginalName.Text = GlobalString("@MyTasks");
                    break;
                case SharingItem.Notes:
                    lblFolderOriginalName.Text = GlobalString("@MyNotes");
                    lblFolderType.Text = GlobalString("@Notes");
                    break;
                // Other share types leave the original-name label as it is, which decides which
                // friendly-name branch is taken below.
                default:
                    break;
            }
            // The access label's resource key is built the same way, as "@Sharing_" plus the
            // Access value.
            lblFolderAccess.Text = GlobalString("@Sharing_" + m_conn.Access);
            
            //set friendly name if not post back
            if (!IsPostBack)
            {
                // Runs only on the first load, so text the user typed survives postbacks. A share
                // with no saved name gets the page template filled with the original name, or with
                // the type name when the original name is empty, plus the owner; a saved name is
                // shown as it is.
                if (m_conn.FriendlyName == null && lblFolderOriginalName.Text.Length > 0)
                    txtFolderFriendlyName.Text = string.Format(PageString("FriendlyNameTemplate"), EvbeDex.Common.Text.FolderNameTranslater.UnTranslate(lblFolderOriginalName.Text), m_conn.OwnerUsername);
                else if (m_conn.FriendlyName == null)
                    txtFolderFriendlyName.Text = string.Format(PageString("FriendlyNameTemplate"), GlobalString("@" + m_conn.ShareType), m_conn.OwnerUsername);
                else
                    txtFolderFriendlyName.Text = m_conn.FriendlyName;
            }
        }

        #endregion

        /// <summary>
        /// Runs after Page_Load in the same postback, so m_conn reflects the share just fetched.
        /// </summary>
        private void btnConnect_Click(object sender, System.EventArgs e)
        {
            //validate friendly name
            if (txtFolderFriendlyName.Text.Trim().Length == 0)
            {
                ResultFailure = PageString("NoName");
                return;
            }

            //add
            if (m_conn == null)
                return;
            // Reached only when Page_Load loaded the share; the trimmed name is stored on it
            // before it is sent to ConnectToShare.
            m_conn.FriendlyName = txtFolderFriendlyName.Text.Trim();
            bool success = false;
            try
            {
                // A thrown exception leaves success false, so the failure branch below also
                // handles errors.
                success = RemoteWrapper.ConnectToShare(Global.CurrentUser, m_conn);
            }
            catch (Exception ex)
            {
                ResultFailure = PageString("Error_NotConnected") + "<br/>" + ex.Message;
            }

            //show result
            if (!success)
            {
                // A false result, whether returned or left after an exception, keeps the user on
                // this page with a failure message instead of redirecting.
                ResultFailure = PageString("Error_NotConnected");
                return;
            }

            //redirect back to list page
            Response.Redirect("frmMyShares.aspx?reload=true", true);
        }

        private void txtFolderFriendlyName_TextChanged(object sender, EventArgs e)
        {
        }




    }
}

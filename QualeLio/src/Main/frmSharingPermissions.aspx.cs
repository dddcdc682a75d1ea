/*
 * An ASP.NET page lists the users and groups a shared item is shared with, along with each one's
 * access level, and lets the user add, edit or remove those entries. Page_Load reads the sharing
 * item and data string from the query string on every request. On the first request it calls
 * SetForm, which turns RemoteWrapper.GetShareUsers into a DataTable bound to HyperGrid1. The add
 * buttons and the per-row edit and remove links all go to frmSharingPeople.aspx. DeleteIcon_Click
 * removes the checked rows and rebuilds the grid. The URL builders and handlers read m_item and
 * m_data, so they depend on Page_Load having filled them first.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Common;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web;
using Telerik.WebControls;
using QualeLio.HelperClasses;
using EvbeDex.Web.Controls;

namespace QualeLio.Main
{
    public class frmSharingPermissions : QualeLio.HelperClasses.CustomPage
    {
        /// <summary>
        /// Sharing item parsed from the query string on each load; passed to the remote calls and
        /// written as type= in every generated URL.
        /// </summary>
        private SharingItem m_item;
        /// <summary>
        /// Share data string from the query string; passed to the remote calls and URL-encoded as
        /// data= in every generated URL.
        /// </summary>
        private string m_data;
        private string m_ReturnPath;

        protected ButtonBarIcon btnAddUser;
        protected ButtonBarIcon btnAddGroup;
        protected ButtonBarEditIcon EditIcon;
        protected ButtonBarDeleteIcon DeleteIcon;
        protected ButtonBarIcon btnBack;
        protected HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UP1;
        protected HyperGrid HyperGrid1;
        
        protected override void OnInit(EventArgs e)
        {
            btnAddUser.Click += btnAddUser_Click;
            btnAddGroup.Click += btnAddGroup_Click;
            Load += Page_Load;
            base.OnInit(e);
        }

        void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@SharedResources");

            // Builds the grid's right-click menu from the edit and delete icons.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, EditIcon, DeleteIcon);

            m_ReturnPath = GetReturnPath();

            // If the query string wasn't valid, boot back to login
            if (QualeLio.HelperClasses.Sharing.WebHelper.Current.GetSharingItemFromQuery(out m_item) == false ||
                         QualeLio.HelperClasses.Sharing.WebHelper.Current.GetDataFromQuery(out m_data) == false)
            {
                // Response.Redirect with only a URL ends the request, so nothing below runs
                // without a valid item and data.
                Response.Redirect(WebPath.VirtualAppPath);
            }

            // On postbacks the grid is not rebuilt here; DeleteIcon_Click and
            // HyperGrid1_RegenerateGrid call SetForm themselves.
            if (!IsPostBack)
            {
                btnBack.NavigateURL = "frmMySharedResources.aspx";

                // Any failure while building the grid, such as from the remote call, sends the
                // client to the application root.
                try
                {
                    // Set the form based on the settings we loaded.
                    SetForm(m_item, m_data);
                }
                catch (Exception)
                {
                    // If there is an error that is thrown on the form attempting to load, 
                    // send the client back to the application root
                    Response.Redirect(WebPath.VirtualAppPath);
                }
            }
        }

        /// <summary>
        /// Adds the items to the grid.
        /// </summary>
        /// <param name="sharingItem">The sharing item.</param>
        /// <param name="shareID">The share ID.</param>
        private void SetForm(SharingItem sharingItem, string shareID)
        {
            ShowGridFooter = true;
            // Columns are cleared first because SetForm runs again after deletes and
            // regenerations, and would otherwise add duplicate columns.
            HyperGrid1.Columns.Clear();

            // Formats the row's EditUrl into the Main folder, so a relative
            // "frmSharingPeople.aspx?mode=edit..." becomes VirtualAppPath +
            // "Main/frmSharingPeople.aspx?mode=edit..."; double-clicking a row follows it.
            HGUrlColumn nameUrlCol = new HGUrlColumn("EditUrl", WebPath.VirtualAppPath + "Main/{0}");
            HyperGrid1.Columns.Add(nameUrlCol);
            HyperGrid1.DoubleClickUrlColumn = nameUrlCol;

            // The checkbox column's values are the GUID strings that CheckedRows hands back to
            // DeleteShare, so their "true|"/"false|" format must match its parsing.
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("GUID"));
            HyperGrid1.AddColumn(new HGDataColumn("Image", string.Empty)).CssClass = "SmallImage";
            HyperGrid1.Columns.Add(new HGDataColumn("Name", GlobalString("@EmailAddress")));
            HyperGrid1.Columns.Add(new HGDataColumn("Permission", GlobalString("@Access")));

            DataTable data = new DataTable();
            data.Columns.Add("ID");
            data.Columns.Add("GUID");
            data.Columns.Add("Type");
            data.Columns.Add("Image");
            data.Columns.Add("Name");
            data.Columns.Add("Permission");
            data.Columns.Add("RemoveLink");
            data.Columns.Add("EditURL");

            foreach (ShareUser entry in RemoteWrapper.GetShareUsers(Global.CurrentUser, sharingItem, shareID))
            {
                DataRow row = data.NewRow();

                if (entry.User != null)
                    {
                        row["ID"] = entry.User.EmailAddress;
                        // The "true|" prefix marks a user, keyed by user name; DeleteShare passes
                        // the group flag only when the prefix is "false".
                        row["GUID"] = "true|" + entry.User.userName;
                        row["Type"] = "U";
                        row["Name"] = entry.User.EmailAddress;
                        row["Image"] = "<img src=\"" + SkinPath + "Images/16x16/userGreen.gif\" />";
                        string delUrl = BuildDeleteShareEntryPath(true, entry.User.userName);
                        // The name ends up inside a JavaScript string in an onclick attribute, so
                        // it goes through EncodeConfirmText before formatting.
                        string delConfirm = string.Format(PageString("DeleteConfirmation"), EncodeConfirmText(entry.User.userName));
                        row["RemoveLink"] = string.Format("<a href=\"{0}\" onclick=\"javascript: return confirm('{1}');\">{2}</a>", delUrl, delConfirm, GlobalString("@Remove"));
                        row["EditUrl"] = BuildEditShareEntryPath(true, entry.User.userName);
                        // The localized access label comes from a resource key built from the enum
                        // name, so an access value X reads key "@Sharing_X".
                        row["Permission"] = GlobalString("@Sharing_" + entry.Access.ToString());
                    }
                    else if (entry.Group != null)
                    {
                        string gname = entry.Group.name;
                        // Built-in Administrator and Everyone groups show localized names instead
                        // of their stored name, and the delete prompt uses the same shown name.
                        if (entry.Group.type == UserGroupType.Administrator)
                        {
                            gname = GlobalString("@AdministratorGroup");
                        }
                        else if (entry.Group.type == UserGroupType.Everyone)
                        {
                            gname = GlobalString("@EveryoneGroup");
                        }
                        row["ID"] = entry.Group.guid;
                        // Groups are keyed by guid, so edit, delete and checkbox values carry the
                        // guid, not the shown name.
                        row["GUID"] = "false|" + entry.Group.guid;
                        row["Type"] = "U";
                        row["Name"] = gname;
                        row["Image"] = "<img src=\"" + SkinPath + "Images/16x16/group.gif\" />";
                        string delUrl = BuildDeleteShareEntryPath(false, entry.Group.guid);
                        string delConfirm = string.Format(PageString("DeleteConfirmation"), EncodeConfirmText(gname));
                        row["RemoveLink"] = string.Format("<a href=\"{0}\" onclick=\"javascript: return confirm('{1}');\">{2}</a>", delUrl, delConfirm, GlobalString("@Remove"));
                        row["EditUrl"] = BuildEditShareEntryPath(false, entry.Group.guid);
                        row["Permission"] = GlobalString("@Sharing_" + entry.Access.ToString());
                    }


                data.Rows.Add(row);
            }

            HyperGrid1.DataSource = data;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Handles the Click event of the btnAddUser control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnAddUser_Click(object sender, EventArgs e)
        {
            // Sends the user to the add form in user mode; the group button does the same with
            // people=group.
            string redirectUrl = BuildAddShareEntryPath(true);
            Response.Redirect(redirectUrl);
        }

        /// <summary>
        /// Handles the Click event of the btnAddGroup control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnAddGroup_Click(object sender, EventArgs e)
        {
            string redirectUrl = BuildAddShareEntryPath(false);
            Response.Redirect(redirectUrl);
        }

        private static string EncodeConfirmText(string text)
        {
            // Null text yields an empty confirm message rather than an exception.
            if (text == null)
                return string.Empty;
            // Backslashes are escaped first so the backslashes added for quotes and line breaks
            // are not doubled again; e.g. a\b becomes a\\b.
            string js = text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
            // Attribute encoding protects the surrounding onclick="..." quotes, and the browser
            // decodes the attribute before the script runs, so the JavaScript escapes stay intact.
            return HttpUtility.HtmlAttributeEncode(js);
        }

        private string BuildAddShareEntryPath(bool isTypeUser)
        {
            // Past page variables
            string strPeople = isTypeUser ? "user" : "group";
            // Only data and, in the edit and delete builders, id are URL-encoded; the current page
            // path and query are appended as the return path so frmSharingPeople can come back
            // here.
            string redirectUrl = string.Format("frmSharingPeople.aspx?mode=add&people={0}&type={1}&data={2}", strPeople, m_item.ToString(), HttpUtility.UrlEncode(m_data));
            string urlWithReturnPath = AppendReturnPath(redirectUrl, PagePathAndQuery);

            return urlWithReturnPath;
        }

        private string BuildEditShareEntryPath(bool isTypeUser, string id)
        {
            // Past page variables
            string strPeople = isTypeUser ? "user" : "group";
            string redirectUrl = string.Format("frmSharingPeople.aspx?mode=edit&people={0}&id={1}&type={2}&data={3}", strPeople, HttpUtility.UrlEncode(id), m_item.ToString(), HttpUtility.UrlEncode(m_data));
            string urlWithReturnPath = AppendReturnPath(redirectUrl, PagePathAndQuery);

            return urlWithReturnPath;
        }

        private string BuildDeleteShareEntryPath(bool isTypeUser, string id)
        {
            // Past page variables
            string strPeople = isTypeUser ? "user" : "group";
            // Unlike add and edit, the delete URL also carries a token from GetDeleteToken for the
            // target page.
            string redirectUrl = string.Format("frmSharingPeople.aspx?mode=delete&people={0}&id={1}&type={2}&data={3}&tok={4}", strPeople, HttpUtility.UrlEncode(id), m_item.ToString(), HttpUtility.UrlEncode(m_data), GetDeleteToken("frmSharingPeople"));
            string urlWithReturnPath = AppendReturnPath(redirectUrl, PagePathAndQuery);

            return urlWithReturnPath;
        }

        /// <summary>
        /// Handles the OnClick event of the EditIcon control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void EditIcon_Click(object sender, EventArgs e)
        {
        }

        private void DeleteShare(string delID)
        {
            try
            {
                // Splits at the first '|' only, so "false|abc" gives type "false" and id "abc",
                // and later '|' characters stay in the id. With no '|', IndexOf returns -1 and
                // Substring throws, which the catch turns into the failure message.
                int seperatorLoc = delID.IndexOf('|');
                string type = delID.Substring(0, seperatorLoc);
                string id = delID.Substring(seperatorLoc + 1);
                RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, m_item, m_data, (type == "false"), id);
            }
            catch
            {
                // The failure is reported without stopping the loop in DeleteIcon_Click, so later
                // checked entries are still tried; each failure sets the same message.
                ResultFailure = "Could not remove share-user.";
            }
        }

        /// <summary>
        /// Handles the OnClick event of the DeleteIcon control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            // The checked values are copied to an array before any remote removals run.
            string[] DelIDs = this.HyperGrid1.CheckedRows.ToArray();
            foreach (string DelID in DelIDs)
            {
                DeleteShare(DelID);
            }

            // Rebuilds the grid from the remote list so removed entries disappear and the
            // checkboxes reset.
            SetForm(m_item, m_data);
        }

        /// <summary>
        /// Handles the RegenerateGrid event of the HyperGrid1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            // The grid asks for regeneration, for example on its own postbacks, and the rows are
            // reloaded from the remote list.
            SetForm(m_item, m_data);
        }
    }
}

/*
 * Adds, edits or removes who a resource is shared with. The resource kind, its data, the mode and
 * whether the target is a user or a group are all read from the query string through WebHelper.
 * Page_Load parses these on every request, postbacks included, before the save button's click
 * handler runs, so the handler can rely on m_mode and, in edit mode, on m_shareuser. Add mode
 * lists users and not-yet-shared groups, edit mode shows a single share entry, and delete mode
 * removes that entry during the load. Saves go through RemoteWrapper.ShareItem and then redirect.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using QualeLio.HelperClasses;
using QualeLio.HelperClasses.Sharing;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web.Controls;

namespace QualeLio.Main
{
    public partial class frmSharingPeople : CustomPage
    {

        #region Members

        /// <summary>
        /// Together with m_data, this identifies the shared resource. For folders, m_data is the
        /// folder name passed on from frmSelectResource.
        /// </summary>
        SharingItem m_item;
        string m_data;

        /// <summary>
        /// True when the "id" query value names a user, false when it names a group.
        /// </summary>
        bool m_PeopleIsUser;

        string m_ReturnPath;

        QualeLio.HelperClasses.Sharing.WebHelper.Mode m_mode;
        /// <summary>
        /// The share entry loaded in edit mode. EditAndSave reuses it in the same request.
        /// </summary>
        ShareUser m_shareuser;

        #endregion

        #region Overrides

        protected override void OnInit(EventArgs e)
        {
            btnSaveSharing.Click += new EventHandler(btnSaveSharing_Click);
            this.Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Standard page load function
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@SharedResources");

            m_ReturnPath = GetReturnPath();

            // If any required query value cannot be read, the user goes back to the return path
            // and the response ends.
            if (!WebHelper.Current.GetSharingItemFromQuery(out m_item) ||
                !WebHelper.Current.GetDataFromQuery(out m_data) ||
                !WebHelper.Current.GetMode(out m_mode) ||
                !WebHelper.Current.IsPeopleUser(out m_PeopleIsUser))
                Response.Redirect(m_ReturnPath, true);

            // In the wizard flow, cancel returns to the list of shared resources instead of the
            // return path.
            if (Request.QueryString["wiz"] != null)
                btnCancelSharing.NavigateURL = "frmMySharedResources.aspx";
            else
                btnCancelSharing.NavigateURL = m_ReturnPath;

            SetLabels();

            try
            {
                // The access dropdown starts at None on the first load. Edit mode then refills it
                // with the entry's current access.
                if (!IsPostBack)
                    SetPermissionsDropdown(ShareAccess.None);

                // Delete mode runs the removal straight from the page load, only when the query
                // carries the session's delete token that frmSharingPermissions puts in its links;
                // without it the user is sent back and nothing is removed.
                switch (m_mode)
                {
                    case WebHelper.Mode.Add:
                        SetForm_AddMode();
                        break;
                    case WebHelper.Mode.Edit:
                        SetForm_EditMode();
                        break;
                    case WebHelper.Mode.Delete:
                        if (Request.QueryString["tok"] != GetDeleteToken("frmSharingPeople"))
                            Response.Redirect(m_ReturnPath, true);
                        DeleteShare();
                        break;
                    default:
                        SetForm_AddMode();
                        break;
                }
            }
            catch { Response.Redirect(m_ReturnPath, true); }
        }

        /// <summary>
        /// Sets the text of the form's labels
        /// </summary>
        private void SetLabels()
        {
            lblUsers.Text = GlobalString("@Users");
            lblDomainGroups.Text = GlobalString("@Groups");
            lblPermissions.Text = GlobalString("@Access");
        }

        /// <summary>
        /// Sets the form up for the AddMode, where you add your resource to a new user.
        /// </summary>
        private void SetForm_AddMode()
        {
            //Set controls that are hidden or shown based on this mode.
            trEditMode.Visible = false;

            // The lists are filled only on the first load. On postback the ListBoxes keep their
            // items and selections for AddAndSave.
            if (!IsPostBack)
            {
                #region Groups

                // Fill the Group List Box
                UserGroupCollection ugc = RemoteWrapper.GetUserGroupCollection(Global.CurrentUser, Global.CurrentUser.domain);

                //Add everyone
                listGroups.Items.Add(new ListItem(GlobalString("@EveryoneGroup"), ugc.everyoneGroup.guid));
                
                //Add admin
                listGroups.Items.Add(new ListItem(GlobalString("@AdministratorGroup"), ugc.adminGroup.guid));
                
                //Add all others
                bool exsists;
                // The everyone and administrator groups are always offered. A custom group is left
                // out when a share entry for this resource already names it, with guids compared
                // case-insensitively. Note that the share list is fetched again for each custom
                // group.
                foreach(UserGroup ug in ugc.customUserGroups)
                {
                    exsists = false;
                    foreach (ShareUser su in RemoteWrapper.GetShareUsers(Global.CurrentUser, m_item, m_data))
                    {
                        if (su.Group != null && su.Group.guid.ToLowerInvariant() == ug.guid.ToLowerInvariant())
                        {
                            exsists = true;
                            break;
                        }
                    }
                    if (!exsists)
                        listGroups.Items.Add(new ListItem(ug.name, ug.guid));
                }

                #endregion

                #region Users

                //Add all the users into the userlist
                SortedList<string, UserData> sl = new SortedList<string, UserData>();
                // Keying by user name sorts the list and keeps one entry per name, with the last
                // one listed winning.
                foreach (UserData ud in RemoteWrapper.ListUsers(Global.CurrentUser, Global.CurrentUser.domain))
                    sl[ud.UserName] = ud;

                foreach (string username in sl.Keys)
                {
                    UserData ud = sl[username];
                    listUsers.Items.Add(new ListItem(ud.UserName + "  (" + ud.fullName + ")", ud.UserName));
                }

                #endregion
            }
        }

        private void AddAndSave()
        {
            ShareAccess shareaccess = GetSelectedShareAccess();

            System.Collections.ArrayList users = new System.Collections.ArrayList();
            try
            {
                if (radUser.Checked)
                {
                    string email;
                    foreach (ListItem li in listUsers.Items)
                    {
                        if (li.Selected)
                        {
                            // A value with no "@" after its first character gets the current
                            // user's domain appended, so "ann" becomes "ann@" followed by that
                            // domain.
                            email = (li.Value.IndexOf("@") > 0) ? li.Value : li.Value + "@" + Global.CurrentUser.domain;
                            users.Add(new ShareUser(RemoteWrapper.GetUser(Global.CurrentUser, email), shareaccess));
                        }
                    }
                }
                else
                {
                    // When the user radio is not checked, the selected group guids are resolved to
                    // groups instead.
                    foreach (ListItem li in listGroups.Items)
                    {
                        if (li.Selected)
                            users.Add(new ShareUser(RemoteWrapper.GetUserGroup(Global.CurrentUser, Global.CurrentUser.domain, li.Value), shareaccess));
                    }
                }

                // Every selected user or group is shared in one call, all at the same access level
                // chosen in the dropdown.
                RemoteWrapper.ShareItem(Global.CurrentUser, m_item, m_data, users.ToArray(typeof(ShareUser)) as ShareUser[]);

                // After saving, the wizard returns to the shared resources list; otherwise the
                // permissions page for this resource opens.
                if (Request.QueryString["wiz"] != null)
                    Response.Redirect("frmMySharedResources.aspx");
                else
                    Response.Redirect("frmSharingPermissions.aspx?type=" + m_item.ToString() + "&data=" + HttpUtility.UrlEncode(m_data));
            }
            catch (Exception e)
            {
                ResultFailure = "Could not share item: " + e.Message;
            }
        }

        private void SetForm_EditMode()
        {
            try
            {
                trAddMode.Visible = false;
                trEditMode.Visible = true;

                if (m_PeopleIsUser)
                {
                    // The "id" query value names the user or group, and the last argument selects
                    // a group lookup. This runs on every load, so m_shareuser is set before the
                    // save handler runs.
                    m_shareuser = RemoteWrapper.GetShareUser(Global.CurrentUser, m_item, m_data, Request.QueryString["id"], false);
                    if (m_shareuser == null || m_shareuser.User == null)
                    {
                        ResultFailure = "User does not exist.";
                        return;
                    }
                    lblSharedWithTitle.Text = GlobalString("@Username");
                    lblSharedWithValue.Text = m_shareuser.User.userName;
                }
                else
                {
                    m_shareuser = RemoteWrapper.GetShareUser(Global.CurrentUser, m_item, m_data, Request.QueryString["id"], true);
                    if (m_shareuser == null || m_shareuser.Group == null)
                    {
                        ResultFailure = "Group does not exist.";
                        return;
                    }
                    lblSharedWithTitle.Text = GlobalString("@Group");
                    lblSharedWithValue.Text = m_shareuser.Group.name;
                }

                // On postback the dropdown keeps the newly chosen access instead of being reset to
                // the stored one.
                if (!IsPostBack)
                    SetPermissionsDropdown(m_shareuser.Access);
            }
            catch (Exception e)
            {
                ResultFailure = "Could not find share user: " + e.Message;
            }
        }

        private void EditAndSave()
        {
            try
            {
                ShareAccess shareaccess = GetSelectedShareAccess();

                // Rebuilds the entry from the loaded user or group with the new access, then sends
                // it alone through the same ShareItem call that adding uses.
                ShareUser shareuser = null;
                if (m_PeopleIsUser)
                    shareuser = new ShareUser(m_shareuser.User, shareaccess);
                else
                    shareuser = new ShareUser(m_shareuser.Group, shareaccess);

                RemoteWrapper.ShareItem(Global.CurrentUser, m_item, m_data, new ShareUser[] { shareuser });

                Response.Redirect(m_ReturnPath, true);
            }
            catch (Exception e)
            {
                ResultFailure = "Could not save share user: " + e.Message;
            }
        }

        private void btnSaveSharing_Click(object sender, EventArgs e)
        {
            // Only Edit and Add can save; any other mode throws.
            if (m_mode == WebHelper.Mode.Edit)
            {
                EditAndSave();
                return;
            }

            if (m_mode == WebHelper.Mode.Add)
            {
                AddAndSave();
                return;
            }
            throw new Exception("Mode not supported");
        }

        /// <summary>
        /// Deletes the shareusers from the shared item
        /// </summary>
        private void DeleteShare()
        {
            try
            {
                string un = Request.QueryString["id"];
                // The fourth argument flags a group, hence the negated m_PeopleIsUser. On failure
                // the message is shown and no redirect happens.
                RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, m_item, m_data, !m_PeopleIsUser, un);
            }
            catch
            {
                ResultFailure = "Could not remove share-user.";
                return;
            }
            Response.Redirect(GetReturnPath(), true);
        }

        private void SetPermissionsDropdown(ShareAccess access)
        {
            ddPermissions.Items.Clear();

            // Lists every ShareAccess value, offering Read only when the resource is a calendar.
            foreach (ShareAccess a in Enum.GetValues(typeof(ShareAccess)))
            {
                if (m_item != SharingItem.Calendar)
                {
                    if (a == ShareAccess.Read)
                        continue;
                }

                // The item value is the enum's integer and the label is looked up under
                // "@Sharing_" plus the enum name. The value equal to access becomes the selection.
                string svalue = ((int)a).ToString();
                ListItem li = new ListItem(GlobalString("@Sharing_" + a.ToString()), svalue);

                ddPermissions.Items.Add(li);

                if (access == a)
                    ddPermissions.SelectedValue = svalue;

            }
        }

        private ShareAccess GetSelectedShareAccess()
        {
            // Parses the posted integer string back into the enum, which relies on
            // SetPermissionsDropdown storing integer values.
            return (ShareAccess)Convert.ToInt32(ddPermissions.SelectedValue);
        }

        #endregion
    }
}

/*
 * Lists the current user's shared resources in a grid and lets them stop sharing a resource by
 * removing every share user from it. On the first load, BuildGrid asks the remote wrapper whether
 * each fixed item (address book, calendar, notes, tasks) and each of the user's folders is shared,
 * and adds one row per shared resource through BuildRow. Each row's TypeData value is either the
 * sharing type name or "Folder|" plus the folder name, and it doubles as the row's checkbox value.
 * DeleteIcon_Click passes the checked values to DoDelete and then rebuilds the grid.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.Main
{
    public class frmMySharedResources : QualeLio.HelperClasses.CustomPage
    {
        protected ButtonBarIcon btnAddShare;
        protected ButtonBarEditIcon EditIcon;
        protected ButtonBarDeleteIcon DeleteIcon;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        protected override void OnInit(EventArgs e)
        {
            this.Load += new EventHandler(frmMySharedResources_Load);
            base.OnInit(e);
        }
        void frmMySharedResources_Load(object sender, EventArgs e)
        {
            this.Title = GlobalString("@SharedResources");

            // The context menu is attached on every load, postbacks included, because it is not
            // kept between requests the way the grid data is.
            HyperContextMenu1.CreateMenu(HyperGrid1, null, EditIcon, DeleteIcon);

            // On postbacks the grid is not rebuilt here; only DeleteIcon_Click and
            // HyperGrid1_RegenerateGrid rebuild it.
            if (!IsPostBack)
            {
                BuildGrid();
            }
        }

        /// <summary>
        /// delID is a TypeData value written by BuildRow: a bare type name such as "Calendar" keeps
        /// an empty name, while "Folder|Inbox" splits into type "Folder" and name "Inbox". A value
        /// that splits into anything other than two parts, such as "Folder|a|b", returns without
        /// removing anything.
        /// </summary>
        private void DoDelete(string delID)
        {
            string id = delID;
            string guid = id;
            string name = "";
            if (id.Contains("|"))
            {
                string[] splitVals = id.Split('|');
                if (splitVals.Length != 2)
                    return;

                guid = splitVals[0];
                name = splitVals[1];
            }
            // guid holds the type part here, and Enum.Parse is case-sensitive in this call, so the
            // text must match a SharingItem name exactly or it throws.
            EvbeDex.ZallaLio.Remoting.Sharing.SharingItem type = (EvbeDex.ZallaLio.Remoting.Sharing.SharingItem)Enum.Parse(typeof(EvbeDex.ZallaLio.Remoting.Sharing.SharingItem), guid);
            EvbeDex.ZallaLio.Remoting.Sharing.ShareUser[] users = HelperClasses.RemoteWrapper.GetShareUsers(Global.CurrentUser, type, name);
            foreach (EvbeDex.ZallaLio.Remoting.Sharing.ShareUser su in users)
            {
                // A share user with no User is treated as a group entry, removed by its group guid
                // with the group flag true; all others are removed by user name.
                if (su.User == null)
                    HelperClasses.RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, type, name, true, su.Group.guid);
                else
                    HelperClasses.RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, type, name, false, su.User.userName);
            }
        }

        private void BuildGrid()
        {
            ShowGridFooter = true;

            HyperGrid1.Columns.Clear();
            // Each row's EditUrl is filled into "Main/{0}", so
            // "frmSharingPermissions.aspx?type=Calendar&data=" becomes a link under the
            // application root, also opened on double-click.
            HGUrlColumn linkColumn = new HGUrlColumn("EditUrl", EvbeDex.Web.WebPath.VirtualAppPath + "Main/{0}");
            HyperGrid1.Columns.Add(linkColumn);
            HyperGrid1.DoubleClickUrlColumn = linkColumn;
            // The checkbox column is bound to TypeData, so HyperGrid1.CheckedRows yields exactly
            // the values DoDelete expects.
            HyperGrid1.Columns.Add(new HGCheckBoxColumn("TypeData"));
            HyperGrid1.AddColumn(new HGDataColumn("Image", string.Empty)).CssClass = "SmallImage";
            HyperGrid1.AddColumn(new HGDataColumn("Name", GlobalString("@Resource")));
            HyperGrid1.AddColumn(new HGDataColumn("Resource", GlobalString("@Type"))).HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            HGNumberColumn numPermissionsColumn = new HGNumberColumn("NumPermissions", GlobalString("@NumPermissions"));
            numPermissionsColumn.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            HyperGrid1.Columns.Add(numPermissionsColumn);

            // Column names must match the names BuildRow writes; dr["EditUrl"] resolves to the
            // "EditURL" column because DataTable column lookup falls back to ignoring case when no
            // name matches exactly.
            DataTable table = new DataTable();
            table.Columns.Add("Image");
            table.Columns.Add("Name");
            table.Columns.Add("Resource");
            table.Columns.Add("NumPermissions");
            table.Columns.Add("TypeData");
            table.Columns.Add("RemoveLink");
            table.Columns.Add("EditURL");


            // The four fixed items are checked with an empty name; only folders pass a name to
            // IsItemShared.
            bool contactssharing = HelperClasses.RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.AddressBook, "");
            if (contactssharing)
                BuildRow(table, GlobalString("@MyContacts"), "contacts.gif", GlobalString("@Contacts"), SharingItem.AddressBook.ToString(), "type=AddressBook&data=");

            bool calendarsharing = HelperClasses.RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Calendar, "");
            if (calendarsharing)
                BuildRow(table, GlobalString("@MyCalendar"), "calendar.gif", GlobalString("@Calendar"), SharingItem.Calendar.ToString(), "type=Calendar&data=");

            bool notessharing = HelperClasses.RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Notes, "");
            if (notessharing)
                BuildRow(table, GlobalString("@MyNotes"), "notes.gif", GlobalString("@Notes"), SharingItem.Notes.ToString(), "type=Notes&data=");

            bool taskssharing = HelperClasses.RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Tasks, "");
            if (taskssharing)
                BuildRow(table, GlobalString("@MyTasks"), "tasks.gif", GlobalString("@Tasks"), SharingItem.Tasks.ToString(), "type=Tasks&data=");

            // Every folder costs one IsItemShared call, plus a GetShareUsers call inside BuildRow
            // if it is shared.
            EvbeDex.ZallaLio.Remoting.Folder[] folders = HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
            foreach (EvbeDex.ZallaLio.Remoting.Folder folder in folders)
            {
                bool foldersharing = HelperClasses.RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Folder, folder.Name);
                // The folder name is URL-encoded in the edit query, and the translated name is
                // passed as the display text while the raw name still drives the confirmation and
                // the share lookup.
                if (foldersharing)
                    BuildRow(table, folder.Name, "folder.gif", GlobalString("@Folder"), SharingItem.Folder.ToString() + "|" + folder.Name, "type=Folder&data=" + HttpUtility.UrlEncode(folder.Name), folder.TranslatedName);
            }

            HyperGrid1.DataSource = table;
            HyperGrid1.DataBind();
        }

        /// <summary>
        /// Recovers the sharing type from the edit query: for "type=Notes&amp;data=", the start is
        /// 0 + 5 = 5 and the length is IndexOf("&amp;data=") 10 - 5 = 5, giving "Notes", which is
        /// parsed ignoring case. The edit string must contain "type=" before "&amp;data=". The
        /// permission count is the number of share users for that type under an empty name.
        /// </summary>
        private void BuildRow(DataTable dt, string name, string image, string resource, string delete, string edit)
        {
            DataRow dr = dt.NewRow();
            dr["Name"] = name;
            dr["Image"] = "<img src=\"" + SkinPath + "Images/16x16/" + image + "\" />";
            dr["Resource"] = resource;
            dr["TypeData"] = delete;

            string linkUrl = "frmMySharedResources.aspx?delete=" + delete;
            // The name is escaped before being placed in the single-quoted confirm() string.
            string js = string.Format(PageString("DeleteConfirmation"), EvbeDex.Common.TextHelper.EscapeString(name));
            dr["RemoveLink"] = string.Format("<a href=\"{0}\" onclick=\"javascript: return confirm('{1}');\">{2}</a>", linkUrl, js, PageString("Remove"));

            dr["EditUrl"] = "frmSharingPermissions.aspx?" + edit;
            string strType = edit.Substring(edit.IndexOf("type=") + "type=".Length, edit.IndexOf("&data=") - (edit.IndexOf("type=") + "type=".Length));
            SharingItem type = (SharingItem)Enum.Parse(typeof(SharingItem), strType, true);
            dr["NumPermissions"] = HelperClasses.RemoteWrapper.GetShareUsers(Global.CurrentUser, type, string.Empty).Length;
            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Same as the other overload, except the grid shows the translated name while the raw name
        /// is used for the confirmation text and for GetShareUsers, so a folder's count is taken
        /// for that folder.
        /// </summary>
        private void BuildRow(DataTable dt, string name, string image, string resource, string delete, string edit, string translated)
        {
            DataRow dr = dt.NewRow();
            dr["Name"] = translated;
            dr["Image"] = "<img src=\"" + SkinPath + "Images/16x16/" + image + "\" />";
            dr["Resource"] = resource;
            dr["TypeData"] = delete;

            string linkUrl = "frmMySharedResources.aspx?delete=" + delete;
            string js = string.Format(PageString("DeleteConfirmation"), EvbeDex.Common.TextHelper.EscapeString(name));
            dr["RemoveLink"] = string.Format("<a href=\"{0}\" onclick=\"javascript: return confirm('{1}');\">{2}</a>", linkUrl, js, PageString("Remove"));

            dr["EditUrl"] = "frmSharingPermissions.aspx?" + edit;
            string strType = edit.Substring(edit.IndexOf("type=") + "type=".Length, edit.IndexOf("&data=") - (edit.IndexOf("type=") + "type=".Length));
            SharingItem type = (SharingItem)Enum.Parse(typeof(SharingItem), strType, true);
            dr["NumPermissions"] = HelperClasses.RemoteWrapper.GetShareUsers(Global.CurrentUser, type, name).Length;
            dt.Rows.Add(dr);
        }


        protected void btnAddShare_Click(object sender, EventArgs e)
        {
            Response.Redirect("frmSelectResource.aspx");
        }
        protected void EditIcon_Click(object sender, EventArgs e)
        {
        }
        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            // Each checked value is removed in turn, and the grid is rebuilt afterwards so the
            // removed rows disappear in the same response.
            foreach (string id in HyperGrid1.CheckedRows)
                DoDelete(id);
            BuildGrid();
        }

        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            BuildGrid();
        }
    }
}

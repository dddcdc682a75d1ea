/*
 * Lists the current domain's custom user groups in a grid and deletes the groups ticked in it.
 * Page_Load builds the context menu on every request but fills the grid only on the first one.
 * btnDelete_Click removes each checked group through RemoteWrapper and then calls PopulateGrid
 * again, so the grid is rebuilt from the server's data. PopulateGrid defines the columns, loads
 * the group collection and binds a DataTable made by newTable. JsString escapes group names placed
 * in the inline confirmation script.
 */
namespace QualeLio.DomainAdmin
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data;
    using System.Text;
    using EvbeDex.ZallaLio.Remoting;
	using QualeLio.HelperClasses;

    public class frmUserGroups : CustomPage
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon AddUserGroupButton;
        protected EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
        protected EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        #region overridden methods
        protected override void OnInit(EventArgs e)
        {
			Load += new EventHandler(this.Page_Load);
			btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            base.OnInit(e);
        }
        #endregion

        #region Event Handlers
        private void Page_Load(object sender, EventArgs e)
        {
            Title = GlobalString("@UserGroups");
            HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);
            if (!IsPostBack) PopulateGrid();
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // CheckedRows holds values of the "uid" checkbox column, which PopulateGrid fills with
            // group guids. With nothing checked, no remote call is made but the grid is still
            // rebuilt.
            foreach (string guid in HyperGrid1.CheckedRows) 
            {
                RemoteWrapper.RemoveUserGroup(Global.CurrentUser, Global.CurrentUser.domain, guid);
            }

            PopulateGrid();
        }

        private void PopulateGrid()
        {
            // Add columns
            HyperGrid1.Columns.Clear();

            // CheckBoxColumn must be first if present
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("uid"));
            HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("name", GlobalString("@Name")));
            EvbeDex.HyperControls.HGDataColumn count = new EvbeDex.HyperControls.HGDataColumn("UserCount", GlobalString("@Users"));
            count.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
			HyperGrid1.Columns.Add(count);
            EvbeDex.HyperControls.HGUrlColumn url = new EvbeDex.HyperControls.HGUrlColumn("url");
            HyperGrid1.Columns.Add(url);
            // Double-clicking a row opens that row's "url" value, which stays empty for protected
            // groups.
            HyperGrid1.DoubleClickUrlColumn = url;
            // Pressing Delete in the grid triggers the same script command as btnDelete.
            HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

            UserGroupCollection ug = RemoteWrapper.GetUserGroupCollection(Global.CurrentUser, Global.CurrentUser.domain);
            // Only customUserGroups are listed. Any other groups the collection holds are not
            // shown.
            UserGroup[] ugs = ug.customUserGroups;

            DataTable table = newTable();
            foreach (UserGroup group in ugs)
            {
                DataRow row = table.NewRow();

                // Do not allow delete of system-protected categories
                // Example: Administrator Users Group
                string sUrl = "frmUserGroup.aspx?edit=" + group.guid;
                row["uid"] = group.guid;
                row["name"] = group.name;
                // The member count is stored as text because newTable's columns are strings, so 3
                // member names give "3".
                row["UserCount"] = group.userNames.Length;

                // Protected groups, such as the administrators group, get neither a delete link
                // nor an edit URL.
                if(!group.IsProtected)
                {
                    // The return path is this list with its current query string, so the delete
                    // page can come back to the same view.
                    string sUrlDelete = AppendReturnPath("frmUserGroup.aspx?deletegroup=" + group.guid, "frmUserGroups.aspx" + this.Request.Url.Query);
                    // The group name goes through JsString before it enters the single-quoted
                    // confirm() argument, and the link URL is HTML-attribute encoded.
                    row["delete"] = "<a href=\"" + HttpUtility.HtmlAttributeEncode(sUrlDelete) + "\" onclick=\"javascript: return confirm('" + JsString(String.Format(PageString("DeleteConfirmation"), group.name)) + "');\">" + GlobalString("@Delete") + "</a>";

                    row["url"] = sUrl;
                }
                

                table.Rows.Add(row);
            }
            DataView view = table.DefaultView;
            HyperGrid1.DataSource = view;
		    HyperGrid1.DataBind();
        }

        private static string JsString(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ')
                    sb.Append(c);
                else
                    sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            return sb.ToString();
        }

        private DataTable newTable()
        {   
            // Columns added by name are typed as string. The names must match the row keys and
            // grid column fields used in PopulateGrid.
            return new DataTable("UserGroups") { Columns = { "name", "delete", "url", "uid", "UserCount" } };
        }
        #endregion
    }
}

using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QualeLio.HelperClasses;
// Purpose: To allow the domain admin to read mailing list informtion and to edit it	
namespace QualeLio.DomainAdmin
{
	/// <summary>
	/// Page listing the current domain's mailing lists with subscriber counts; non-domain-admins
	/// see only lists they moderate.
	/// </summary>
	public class frmLists : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon AddListImageButton;
		protected EvbeDex.Web.Controls.ButtonBarEditIcon EditIcon;
		protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
		protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
		protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;	
		#region " Web Form Designer Generated Code "

		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
		protected System.Web.UI.UpdatePanel UP1;

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			Load += this.frmLists_Load;
			btnBack.Click += new EventHandler(btnBack_Click);
			base.OnInit(e);
		}

		#endregion

		private void frmLists_Load(object sender, System.EventArgs e)
		{
			if (Global.IsImpersonating)
			{
				Title = GlobalString("@MailingLists") + " [" + Global.CurrentUser.domain + "]";
				btnBack.Visible = true;
			}
			else
				Title = GlobalString("@MailingLists");

			HyperContextMenu1.CreateMenu(HyperGrid1, null, EditIcon, DeleteIcon);

			//	Check Authentication
			if (Global.CurrentAdmin == null && RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain).showListMenu == false)
			{
				Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "Logout.aspx");
				return;
			}

			if (!Global.CurrentUser.securityFlags.IsDomainAdmin)
				AddListImageButton.Visible = false;

			if (IsPostBack == false)
			{
				LoadInfo();
			}
		}
		protected void btnBack_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(EvbeDex.Web.WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
		}

		private void LoadInfo()
		{
			DataTable dt = GetData();

			DataView dv = dt.DefaultView;
			// This sort is set on the view, but the grid is bound to the table itself, so the rows
			// keep the table's order.
			dv.Sort = SortString;

			HyperGrid1.Columns.Clear();
			// The double-click URL column and the checkbox column both read from row fields; the
			// checkbox key is the URL-encoded list name, which DeleteList receives.
			EvbeDex.HyperControls.HGUrlColumn hgUrlCol = new EvbeDex.HyperControls.HGUrlColumn("editurl", EvbeDex.Web.WebPath.VirtualAppPath + "DomainAdmin/{0}");
			HyperGrid1.Columns.Add(hgUrlCol);
			HyperGrid1.DoubleClickUrlColumn = hgUrlCol;
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("name"));
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGImageColumn("imgLink", SkinImages + "Misc/{0}"));
			
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("name", PageString("ListName")));
			HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("moderator", PageString("Moderator"))).HorizontalAlign = HorizontalAlign.Center;
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("description", GlobalString("@Description"))); 
			EvbeDex.HyperControls.HGNumberColumn HgNumCol = new EvbeDex.HyperControls.HGNumberColumn("numSubscribers", GlobalString("@Subscribers"));
			HgNumCol.HorizontalAlign = HorizontalAlign.Center;
			HyperGrid1.Columns.Add(HgNumCol);
			EvbeDex.HyperControls.HGNumberColumn numDigestSubs = new EvbeDex.HyperControls.HGNumberColumn("numDigestSubs", GlobalString("@DigestSubscribers"));
			numDigestSubs.HorizontalAlign = HorizontalAlign.Center;
			HyperGrid1.Columns.Add(numDigestSubs);
			
			HyperGrid1.DataSource = dt;
			HyperGrid1.DataBind();			
		}

		private DataTable GetData()
		{
			#region "code to get mailing list names"

			EvbeDex.ZallaLio.Remoting.MailListListingItem[] mailingLists = RemoteWrapper.GetMailListNames(Global.CurrentUser, Global.CurrentUser.domain);
			
			#endregion
			//if we are not a domain administrator, filter out any lists that it should not have access to see
			if (!Global.CurrentUser.securityFlags.IsDomainAdmin)
			{
				//get alias from username
				string usersAlias = Global.CurrentUser.userName.Trim().ToLowerInvariant();
				ArrayList aliasArray = new ArrayList();

				foreach (EvbeDex.ZallaLio.Remoting.MailListListingItem mailList in mailingLists)
				{
					//filter out any lists that don't have the admin as a moderator
					if (EvbeDex.Common.Parser.StripUserName(mailList.moderator).ToLowerInvariant() == usersAlias)
						aliasArray.Add (mailList);
				}

				//set the new filtered mailing lists
				mailingLists = (EvbeDex.ZallaLio.Remoting.MailListListingItem[])aliasArray.ToArray(typeof(EvbeDex.ZallaLio.Remoting.MailListListingItem));
			}

			#region "setup datatable schema"

			DataTable Temp = new DataTable("data");
			Temp.Columns.Add("img", typeof(string));
			Temp.Columns.Add("imgLink", typeof(string));
			Temp.Columns.Add("name", typeof(string));
			Temp.Columns.Add("moderator", typeof(string));
			Temp.Columns.Add("description", typeof(string));
			Temp.Columns.Add("editurl", typeof(string));
			Temp.Columns.Add("numSubscribers", typeof(int));
			Temp.Columns.Add("numDigestSubs", typeof(int));

			#endregion
			//loop through the lists and add them to the datatable for display
			foreach (EvbeDex.ZallaLio.Remoting.MailListListingItem mailList in mailingLists)
			{
				DataRow Temprow = Temp.NewRow();
				Temprow["img"] = SkinImages + "Misc/List.gif";

				
				if (mailList.disabled == false)
					Temprow["imgLink"] = "Green.gif";
				else
					Temprow["imgLink"] = "Red.gif";
				
				// listName is built but never stored in a row; the name column gets the plain
				// encoded name.
				string listName = string.Format("{0}{1}", mailList.name, mailList.disabled == false ? string.Empty : "  <font class=DataGridRed>(" + GlobalString("@ItemDisabled") + ")</font>");
				
				// Stored URL-encoded because this value becomes the checkbox key handed back
				// through CheckedRows.
				Temprow["name"] = HttpUtility.UrlEncode(mailList.name);
				// Keeps only the part before '@'; a moderator with no '@' is shown unchanged.
				Temprow["moderator"] = mailList.moderator.Split('@')[0];
				Temprow["description"] = mailList.description;
				
				//if this is for a domainadmin, or server admin the link will have domain information in it as the list name is the long address
				Temprow["editurl"] = "frmListSettings.aspx?listname=" + HttpUtility.UrlEncode(mailList.name);

				// Both branches build a string and throw it away, so no delete link is stored in
				// the row.
				if (mailList.name.IndexOf('@') != -1)
					string.Format("frmLists.aspx?deletelist={0}", HttpUtility.UrlEncode(mailList.name)); 
				else
					string.Format("frmLists.aspx?deletelist={0}", HttpUtility.UrlEncode(mailList.name + "@" + Global.CurrentUser.domain));
				// Each list makes two remote calls to count subscribers, so loading n lists takes
				// 2n calls. ConvertListToLong appends the domain only when the name has no '@'.
				Temprow["numSubscribers"] = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, ConvertListToLong(mailList.name), ListTypes.ListSubscribers).Length;
				Temprow["numDigestSubs"] = RemoteWrapper.GetMailListSubscribers(Global.CurrentUser, ConvertListToLong(mailList.name), ListTypes.DigestSubscribers).Length;

				Temp.Rows.Add(Temprow);
			}						
			return Temp;
		}

		#region "Datagrid Sorting"

		/// <summary>
		/// Sort expression kept in ViewState; it defaults to "name" on first read.
		/// </summary>
		private string SortString
		{
			get
			{
				if (ViewState["__SortString"] == null)
					ViewState["__SortString"] = "name";
				return ViewState["__SortString"].ToString();
			}
			// Setting the same column again (case-insensitive) adds " desc". Since the stored
			// value then ends in " desc", a third click no longer matches and goes back to
			// ascending.
			set
			{                
				string currSort = (string)ViewState["__SortString"];
				if (currSort != null && value.ToLowerInvariant() == currSort.ToLowerInvariant())
				{
					ViewState["__SortString"] = value + " desc";					
				}
				else
				{
					ViewState["__SortString"] = value;
				}
			}
		}

		private void dgOutput_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			SortString = e.SortExpression;
			LoadInfo();        
		}

		#endregion
		#region " Unused events"

		protected void dgOutput_btnGo_Click(object sender, System.EventArgs e)
		{
        }
		#endregion
		#region "Menu Event Handlers"

		protected void OnConfirmDeleteNoClick(object sender, System.EventArgs e)
		{
			//reload page without deleting list.
			Response.Redirect("frmLists.aspx");
		}

		#endregion

		#region "Buttons"

		private void btnAddList_Click(System.Object sender, System.EventArgs e)
		{
			Response.Redirect("frmListSettings.aspx");
		}
		
        #endregion 

		#region "PreRender"

		private void frmLists_PreRender(System.Object sender, System.EventArgs e)
		{
		}
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		private string ConvertListToLong(string listName)
		{
			if (listName.IndexOf('@') != -1)
				return listName;
			return listName + "@" + Global.CurrentUser.domain;
		}
	
		protected void EditIcon_Click(object sender, System.EventArgs e)
		{
		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
			LoadInfo();
		}

		/// <summary>
		/// Takes a key that is already URL-encoded; it is decoded before being encoded again, and
		/// "%40" is turned back into '@' afterwards.
		/// </summary>
		private void DeleteList(string delList)
		{
			delList = HttpUtility.UrlDecode(delList);
			//check if the name of the list has domain name included.
			if (delList.IndexOf('@') != -1)
			{
				//if the list has a domain name, encode the list name as it is
				delList = HttpUtility.UrlEncode(delList);
			}
			else
			{
				//if we are here, it is a legacy list, add the domain name and encode it.
				delList = HttpUtility.UrlEncode(delList + "@" + Global.CurrentUser.domain);
			}
			// delList is never null here, because UrlEncode of a non-null string returns a
			// non-null result.
			if (delList != null && delList.Trim().Length > 0)
			{
				delList = delList.Replace("%40", "@");
				RemoteWrapper.DeleteMailList(Global.CurrentUser, delList);
			}
		}

		protected void DeleteIcon_Click(object sender, EventArgs e)
		{
			//Get the new checkbox way to work with hypergrid
			foreach (string key in this.HyperGrid1.CheckedRows)
			{
                DeleteList(key);
			}

			// Rebuilds the grid so the deleted lists disappear within the same postback.
			LoadInfo();
		}
	}
}

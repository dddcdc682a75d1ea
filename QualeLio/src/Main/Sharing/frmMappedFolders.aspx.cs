/*
 * Shows the current user's share connections (shares of other users mapped into their account) in
 * a grid, and lets the user disconnect the ones they tick. Page_Load sets up the context menu and
 * the attach link on every request, and fills the grid only on the first one. FillGrid rebuilds
 * the grid's columns and a DataTable from connector data. The delete and regenerate handlers fetch
 * the connectors again and call FillGrid so the grid matches the server after postbacks.
 */
using System;
using System.Data;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.ZallaLio.Remoting;
using System.Web;
using QualeLio.HelperClasses;
using QualeLio;
using EvbeDex.Web.Controls;
using System.Web.UI;

namespace QualeLio.Main.Sharing
{
	public class frmMappedFolders : CustomPage
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon btnAttach;
		protected ButtonBarEditIcon EditIcon;
		protected ButtonBarDeleteIcon DeleteIcon;
		protected HyperContextMenu HyperContextMenu1;
		protected System.Web.UI.UpdatePanel UP1;
		protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

		override protected void OnInit(EventArgs e)
		{
			// Page_Load is attached here, so it runs on every request, postbacks included.
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Links the grid to the edit and delete icons on each request, before any click
			// handlers run.
			HyperContextMenu1.CreateMenu(HyperGrid1, null, this.EditIcon, this.DeleteIcon);
			btnAttach.NavigateURL = AppendReturnPath("frmMyShares.aspx", PagePathAndQuery);

			if (!IsPostBack)
			{
				//this code gets connection data and displays them in a grid
                try
                {
                    // Only the first request loads data here; later postbacks refill the grid
                    // through the delete or regenerate handlers. Any exception leaves the grid
                    // empty and shows the error message.
                    ShareConnectorData[] mappings = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);

                    //fill the grid
                    FillGrid(mappings);
                }
                catch (Exception)
                {
                    ResultFailure = PageString("Error_NoConnectors");
                }
			}
		}

		private void DeleteMapping(string owner, string type, string itemID)
		{
			// Looks up the owner as owner@domain of the current user, and passes the resolved user
			// name to the disconnect call.
			UserData userData = RemoteWrapper.GetUser(Global.CurrentUser, owner + "@" + Global.CurrentUser.domain);
			string ownerName = userData.userName;
			// The type is parsed case-insensitively. An unknown name throws outside the try block,
			// so it is not turned into the failure message.
			SharingItem ftype = (SharingItem)Enum.Parse(typeof(SharingItem), type, true);

			if (ownerName != null && itemID != null)
			{
                try
                {
                    // A failed disconnect only sets the failure message, so the caller's loop goes
                    // on to the remaining checked rows.
                    RemoteWrapper.DisconnectFromShare(Global.CurrentUser, ownerName, ftype, itemID);
                }
                catch (Exception)
                {
                    ResultFailure = PageString("Error_NotDeleted");
                }
			}
		}

		private void FillGrid(ShareConnectorData[] mappings)
		{
			ShowGridFooter = true; //show or hide the grid's footer

			//clear the grid's columns before we start
			HyperGrid1.Columns.Clear();

			//set up the columns.
			EvbeDex.HyperControls.HGUrlColumn renameColumn = new EvbeDex.HyperControls.HGUrlColumn("RenameLink", EvbeDex.Web.WebPath.VirtualAppPath + "Main/Sharing/{0}");
			HyperGrid1.Columns.Add(renameColumn);
			// Double-clicking a row navigates to that row's RenameLink URL.
			HyperGrid1.DoubleClickUrlColumn = renameColumn;
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGCheckBoxColumn("DeleteLink"));
			EvbeDex.HyperControls.HGDataColumn iconColumn = HyperGrid1.AddColumn(new EvbeDex.HyperControls.HGDataColumn("Icon", string.Empty));
			iconColumn.CssClass = "SmallImage";
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("FriendlyName", GlobalString("@FriendlyName")));
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("ResourceType", GlobalString("@Resource")));
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("Access", GlobalString("@Access")));
			HyperGrid1.Columns.Add(new EvbeDex.HyperControls.HGDataColumn("OwnerUsername", PageString("OwnerUsername")));

            DataTable table = new DataTable();
			table.Columns.Add("ID");
			table.Columns.Add("Icon");
			table.Columns.Add("ResourceType");
			table.Columns.Add("FriendlyName");
			table.Columns.Add("OwnerUsername");
			table.Columns.Add("OriginalName");
			table.Columns.Add("Access");
			table.Columns.Add("RenameLink");
			table.Columns.Add("DeleteLink");

			DataRow dr;
			UserData userData;

			foreach (ShareConnectorData data in mappings)
			{
				dr = table.NewRow();
				dr["ResourceType"] = GlobalString("@" + data.ShareType.ToString());
				dr["FriendlyName"] = data.FriendlyName;

				userData = RemoteWrapper.GetUser(Global.CurrentUser, data.OwnerUsername + "@" + Global.CurrentUser.domain);
				// Example: fullName "Ann Lee" with userName "ann" shows "Ann Lee (ann)". A blank
				// or whitespace-only full name shows just "ann".
				dr["OwnerUsername"] = (userData.fullName.Trim().Length > 0 ? string.Format("{0} ({1})", userData.fullName, userData.userName) : userData.userName);

				switch (data.ShareType)
				{
					case SharingItem.AddressBook:
						GlobalString("@MyContacts");
						break;
					case SharingItem.Calendar:
						GlobalString("@MyCalendar");
						break;
					case SharingItem.Notes:
						GlobalString("@MyNotes");
						break;
					case SharingItem.Tasks:
						GlobalString("@MyTasks");
						break;
					case SharingItem.Folder:
						GlobalString("@MyFolder");
						break;
					default:
						GlobalString("@NA");
						break;
				}

				string relIcon;
                // Picks the icon name and the original name for each type, and Notes also
                // overrides ResourceType. Folders, and any unlisted type, fetch folder info from
                // the owner. A name such as "Inbox\Sub" is shown as "Inbox \ Sub".
                switch (data.ShareType)
				{
					case SharingItem.AddressBook:
						dr["OriginalName"] = "";
						relIcon = "contacts" ;
						break;
					case SharingItem.Calendar:
						dr["OriginalName"] = "";
						relIcon = "calendar" ;
						break;
					case SharingItem.Tasks:
						dr["OriginalName"] = "";
						relIcon = "tasks" ;
						break;
					case SharingItem.Notes:
						dr["ResourceType"] = GlobalString("@Notes");
						dr["OriginalName"] = "";
						relIcon = "notes" ;
						break;
					case SharingItem.Folder:
					default:
						FolderInfo fInfo = RemoteWrapper.GetFolderInfo(Global.CurrentUser, userData.userName + "@" + Global.CurrentUser.domain, data.ItemID);
						dr["OriginalName"] = fInfo.Name.Replace("\\", " \\ ");
						relIcon = "folder";
                        break;
				}

				// ItemID is URL-encoded so it can sit safely inside the query strings built below.
				dr["ID"] = HttpUtility.UrlEncode(data.ItemID);
				// For example, a folder gives SkinPath + "images/16x16/folder-mapped.gif".
				dr["Icon"] = "<img src='" + SkinPath + "images/16x16/" + relIcon + "-mapped.gif' border='0' />";
				dr["Access"] = GlobalString("@Sharing_" + data.Access);
				dr["RenameLink"] = AppendReturnPath(
					string.Format(
						"frmMappedFolder.aspx?owner={0}&type={1}&id={2}",
						userData.userName,
						data.ShareType.ToString(),
						HttpUtility.UrlEncode(data.ItemID)),
						PagePathAndQuery);

				// Uses the raw OwnerUsername, while RenameLink uses the resolved userName.
				// DeleteIcon_Click parses this exact owner=…&type=…&id=… layout.
				dr["DeleteLink"] = string.Format(
					"owner={0}&type={1}&id={2}",
					data.OwnerUsername,
					data.ShareType,
					HttpUtility.UrlEncode(data.ItemID));

				table.Rows.Add(dr);
			}

			// Sorts rows by owner, then by resource type.
			table.DefaultView.Sort = "OwnerUsername, ResourceType ASC";
			HyperGrid1.DataSource = table;
			HyperGrid1.DataBind();
		}

		protected void EditIcon_Click(object sender, EventArgs e)
		{
		}

		protected void DeleteIcon_Click(object sender, EventArgs e)
		{
			foreach (string s in HyperGrid1.CheckedRows)
			{
				// Each part is the text between its marker and the next one. Example:
				// "owner=ann&type=Calendar&id=a%2Fb" gives "ann", "Calendar" and "a%2Fb". The id
				// is decoded to "a/b" below.
				string owner = s.Substring(
					s.IndexOf("owner=") + "owner=".Length,
					s.IndexOf("&type=") - (s.IndexOf("owner=") + "owner=".Length)
					);
				string type = s.Substring(
					s.IndexOf("&type=") + "&type=".Length,
					s.IndexOf("&id=") - (s.IndexOf("&type=") + "&type=".Length)
					);
				string itemID = s.Substring(
					s.IndexOf("&id=") + "&id=".Length,
					s.Length - (s.IndexOf("&id=") + "&id=".Length)
					);

				DeleteMapping(owner, type, HttpUtility.UrlDecode(itemID));
			}

            // Refetches after all deletions so the removed rows disappear. Errors here are not
            // caught.
            ShareConnectorData[] mappings = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
            FillGrid(mappings);
		}

		protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
		{
            // Rebuilds from fresh server data whenever the grid asks to regenerate.
            ShareConnectorData[] mappings = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser);
            FillGrid(mappings);
		}
	}

}

namespace QualeLio.Main
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using QualeLio.HelperClasses;
	using System.Security.Policy;
	using QualeLio.HelperClasses.Paging;
	using EvbeDex.ZallaLio.Remoting;
	using EvbeDex.ZallaLio.Remoting.Sharing;

	/// <summary>
	/// Summary description for frmFolders.
	/// </summary>
	public class frmFolders : CustomPage
	{
        private const string PAGE_Folder                            = "Folder";
		private const string PAGE_ErrorLoading                      = "ErrorLoading";
		protected QualeLio.UserControls.SkinTextImageButton AddImageButton;
		protected QualeLio.UserControls.SkinTextImageButton PropogateImageButton;
		protected EvbeDex.Web.Controls.HoverGrid HoverGridResults;
		protected System.Web.UI.WebControls.Label NavigationLabel;
		protected System.Web.UI.WebControls.Label CounterLabel;
		#region Web Form Designer generated code
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
            this.Load += new EventHandler(frmFolders_Load);
			base.OnInit(e);
		}
		#endregion

		/// <summary>
        /// Handles the Load event of the frmFolders control.
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">EventArgs</param>
		private void frmFolders_Load(object sender, System.EventArgs e)
		{
            ShowGridFooter = true;
			if (!IsPostBack)
			{
				SortExpression = "Name";

				DomainSettingsData  dsd                 = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
                if (dsd.sharedFolders == false || HasEnterpriseFunctionality == false)
				{
					HoverGridResults.Columns[6].Visible = false;
				}

				try
				{
					// Load the folders
					LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
					// the next check writes every folder again, so one the sidebar lacks (just added) has the section listed again
					FolderCountHelper.InvalidateFolderCounts(Session);
				}
                catch (Exception ex)
				{
					Utility.LogError(ex, "Error loading folders");
					ResultFailure = PageString(PAGE_ErrorLoading);
				}

				// Delete a folder (only by the list's own links, which carry the session's delete token)
                string deleteFolder = Request.QueryString["deletefolder"];
                if ((deleteFolder != null) && (deleteFolder.Length > 0) && Request.QueryString["tok"] == GetDeleteToken("frmFolders"))
				{
					DeleteFolder(deleteFolder);
                    Response.Redirect(GetReturnPath("frmFolders.aspx"));
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="frmFolders"/> class.
		/// </summary>
		public frmFolders()
		{
		}

		/// <summary>
		/// Adds a folder to the data table
		/// </summary>
		/// <param name="tbl">Data to bind</param>
		/// <param name="f">Folder</param>
		/// <param name="totalSizeInBytes">Sum of all the sizes</param>
		/// <param name="counter">Order by counter</param>
		private void AddFolder(DataTable tbl, Folder f, ref double totalSizeInBytes, int counter)
		{
			if (f == null)
			{
				return;
			}

			DataRow dr = tbl.NewRow();
			dr["order"] = counter;
			dr["name"] = f.Name;
            bool isShared = RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Folder, f.Name);
			dr["Folder"] = string.Format("<a href='{2}?folder={0}'>{1}</a>", HttpUtility.UrlEncode(f.Name), HttpUtility.HtmlEncode(f.TranslatedName.Replace("\\", " \\ ")), UserInformation.UsersMailPage);
			dr["ItemCount"] = f.TotalMessages.ToString("N0");
			dr["size"] = Math.Ceiling(f.Size / 1024.0).ToString("N0") + " kb";

			// Don't show the rename, sharing or delete links for any of the special folders
            string lowerFolderName = f.Name.ToLowerInvariant();

            if (f.RenamingEnabled)
            {
                string renameUrl = "frmFolderRename.aspx?folder=" + HttpUtility.UrlEncode(f.Name).Replace("'", "%27");
                renameUrl = AppendReturnPath(renameUrl, PagePathAndQuery);
                dr["RenameLink"] = "&nbsp;&nbsp;<a href='" + renameUrl + "'>" + GlobalString("@Rename") + "</a>";
            }
			if (f.SharingEnabled)
			{
                string sharingUrl = "frmSharingPermissions.aspx?type=folder&data=" + HttpUtility.UrlEncode(f.Name).Replace("'", "%27");
                sharingUrl = AppendReturnPath(sharingUrl, PagePathAndQuery);
                dr["SharingLink"] = "<a href='" + sharingUrl + "'>" + GlobalString("@SharingLower") + "</a>";
			}
			if (f.DeletingEnabled)
			{
                string deleteUrl = "frmFolders.aspx?deletefolder=" + HttpUtility.UrlEncode(f.Name).Replace("'", "%27") + "&tok=" + GetDeleteToken("frmFolders");
                deleteUrl = AppendReturnPath(deleteUrl, PagePathAndQuery);
                string confirmText = string.Format(PageString("DeleteConfirmation"), HttpUtility.HtmlEncode(f.Name.Replace("\\", "\\\\").Replace("'", "\\'")));
                dr["DeleteLink"] = string.Format("<a href='{0}' onclick=\"javascript: return confirm('{1}');\">{2}</a>", deleteUrl, confirmText, GlobalString("@Delete"));
			}

			tbl.Rows.Add(dr);

			totalSizeInBytes = totalSizeInBytes + (double)f.Size;
		}

		/// <summary>
		/// SetupGrid
		/// </summary>
		/// <returns></returns>
		private DataTable SetupGrid()
		{
			// Set the calculatable and bindable data
			DataTable result = new DataTable("data");
			result.Columns.Add("order", typeof(int));
			result.Columns.Add("name");

			HoverGridResults.Columns[0].HeaderText = string.Empty;
			result.Columns.Add("image");

			HoverGridResults.Columns[1].HeaderText = string.Empty;
			result.Columns.Add("Folder");

			HoverGridResults.Columns[2].HeaderText = GlobalString("@Folder");
			result.Columns.Add("ItemCount");

			HoverGridResults.Columns[3].HeaderText = PageString("Items");
			result.Columns.Add("Size");

			HoverGridResults.Columns[4].HeaderText = GlobalString("@Size");
			result.Columns.Add("RenameLink");

			HoverGridResults.Columns[5].HeaderText = string.Empty;
			result.Columns.Add("SharingLink");

			HoverGridResults.Columns[6].HeaderText = string.Empty;
			result.Columns.Add("DeleteLink");

			HoverGridResults.Columns[7].HeaderText = string.Empty;
			return result;
		}

		/// <summary>
		/// LoadFolders
		/// </summary>
		/// <param name="folders"></param>
        private void LoadFolders(Folder[] folders, bool resetPageNumber)
		{
            // Sort the folders
			Array.Sort(folders);
            string returnPath = BuildReturnPath(resetPageNumber);
            object[] displayItems;
            NavigationLabel.Text = PagingBuilder.BuildPagingGridHtml(folders, out displayItems, Constants.FolderList_MaxItemsOnPage, Constants.FolderList_MaxPagesInGroup, returnPath, resetPageNumber);

            int counter = 0;
            double totalSize = 0;
			DataTable dt = SetupGrid();

			foreach (Folder folder in displayItems)
			{
                AddFolder(dt, folder, ref totalSize, counter++);
			}

			// Set the other values
			CounterLabel.Text = string.Format(PageString("NumFolders"), dt.Rows.Count);
			
			// Bind the data
			using (DataView dv = dt.DefaultView)
			{
				dv.Sort = SortExpression;
				HoverGridResults.DataSource = dv;
				HoverGridResults.DataBind();
			}
			dt.Clear();
			dt.Dispose();
		}

        /// <summary>
        /// Builds the return path.
        /// </summary>
        /// <param name="resetPageNumber">if set to <c>true</c> [reset page number].</param>
        /// <returns>System.String.</returns>
        private string BuildReturnPath(bool resetPageNumber)
        {
            string returnPath;
            if (resetPageNumber)
            {
                returnPath = PagingBuilder.BuildPageUrl(PagePathAndQuery, 1);
            }
            else
            {
                returnPath = PagingBuilder.BuildPageUrl(PagePathAndQuery);
            }

            return returnPath;
        }

		/// <summary>
		/// Sort Expression
		/// </summary>
		private string SortExpression
		{
			get { return ViewState["___SortExpression"].ToString(); }
			set { ViewState["___SortExpression"] = value; }
		}

		/// <summary>
		/// DeleteFolder
		/// </summary>
		/// <param name="name"></param>
		private void DeleteFolder(string name)
		{
			// Delete the folder
			try	{
				RemoteWrapper.DeleteFolder(Global.CurrentUser, Global.CurrentUser.EmailAddress, name);
			}
			catch (Exception ex)
			{
				Utility.LogError(ex, "Failed to delete folder: " + name);
				ResultFailure = string.Format(PageString("DeleteError"), name);
			}

			LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
		}

		/// <summary>
		/// HoverGridResults_SortCommand
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void HoverGridResults_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			if (SortExpression.ToLowerInvariant() == e.SortExpression.ToLowerInvariant())
				SortExpression = e.SortExpression + " desc";
			else
				SortExpression = e.SortExpression;

			try
			{
				// Bind the folders to the data grid
				LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
			}
			catch (Exception ex)
			{
				Utility.LogError(ex, "Error loading folders");
				ResultFailure = PageString(PAGE_ErrorLoading);
			}			
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			LoadFolders(RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress), false);
		}
	}
}

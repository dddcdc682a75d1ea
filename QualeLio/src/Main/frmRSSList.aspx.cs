/*
 * Shows the current user's RSS feeds for one folder, taken from the query string, in a grid, and
 * lets the user delete the checked feeds. GenerateGrid reads the user's feed list through
 * RemoteWrapper, keeps feeds whose folder matches regardless of case, builds RSSItem rows from
 * cached feed content, sorts them by name and binds them. Deleting removes each feed from the
 * user's list, then updates the shared main feed list. It then rebuilds the grid and sets
 * refreshTree so OnPreRender registers a script that reloads the parent tree.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using EvbeDex.HyperControls;
using EvbeDex.Web.Controls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;
using System.Collections.Generic;
using EvbeDex.Web;
using EvbeDex.Common.RSS;
using System.IO;

namespace QualeLio.Main
{
	public partial class frmRSSList : CustomPage
	{
		/// <summary>
		/// Set by a delete or by a non-empty refreshTree query parameter, and read only in
		/// OnPreRender.
		/// </summary>
		private bool refreshTree;

		protected override void OnInit(EventArgs e)
		{
			btnDelete.Click += new EventHandler(btnDelete_Click);
			base.OnInit(e);
		}

		void btnDelete_Click(object sender, EventArgs e)
		{
			foreach (string guid in HyperGrid1.CheckedRows)
				DeleteFeed(guid);
			// Page_Load builds the grid only on the first request, so it is rebuilt here after
			// deletions to drop the removed rows.
			GenerateGrid();
			refreshTree = true;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (refreshTree)
			{
				ScriptManager.RegisterStartupScript(Page, GetType(), "refreshTree", "if (parent.UpdateSection && parent.currentSection=='UserWorkspace') parent.UpdateSection('reload');", true);
			}
		}

		/* Note regarding script above:
		In an updatepanel, I can't modify parent, but parent is 
		still a member of the scope chain.  It is a runtime error 
		instead of compile time because of how javascript works.*/
		
		protected void Page_Load(object sender, EventArgs e)
		{
			// Runs on every load, postbacks included, so the menu is always wired to the grid and
			// buttons.
			HyperContextMenu1.CreateMenu(HyperGrid1, null, btnEdit, btnDelete);

			if (!string.IsNullOrEmpty(Request.QueryString["refreshTree"]))
				refreshTree = true;

			if (!IsPostBack)
			{
				string folder = Request.QueryString["folder"];
				// A missing folder becomes an empty string, and the name is URL-encoded so spaces
				// or ampersands survive in the link.
				btnAdd.NavigateURL = WebPath.VirtualAppPath + "Main/frmAddRss.aspx?folder=" + HttpUtility.UrlEncode(folder ?? "");

				if (string.IsNullOrEmpty(folder))
					Title = GlobalString("@RootFolder");
				else
					Title = HttpUtility.HtmlEncode(folder);
				
				GenerateGrid();
			}
		}

		private void GenerateGrid()
		{
			// Lower-casing both sides makes the folder match ignore case, so "?folder=News" lists
			// feeds stored under "news". An empty value selects feeds whose folder is empty.
			string folder = (Request.QueryString["folder"] ?? "").ToLowerInvariant();
			HyperGrid1.Columns.Clear();
			HyperGrid1.AddColumn(new HGCheckBoxColumn("Guid"));
			HyperGrid1.AddColumn(new HGImageColumn("FavIcon", "{0}")).CssClass = "SmallImage";
			HyperGrid1.AddColumn(new HGDataColumn("Name", GlobalString("@Name")));
			HyperGrid1.AddColumn(new HGDataColumn("Title", GlobalString("@Title")));
			HyperGrid1.AddColumn(new HGDataColumn("LastRefreshed", GlobalString("@LastUpdated")));
			HyperGrid1.AddColumn(new HGNumberColumn("Articles", GlobalString("@Articles")));
			HyperGrid1.DoubleClickUrlColumn = HyperGrid1.AddColumn(new HGUrlColumn("Guid", WebPath.VirtualAppPath + "Main/frmAddRss.aspx?fromFolder=" + HttpUtility.UrlEncode(folder) + "&edit={0}"));
			HyperGrid1.DeleteKeyCallback = btnDelete.GetJavascriptCommand();

			RSSData feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
			List<RSSItem> rssFeeds = new List<RSSItem>();
			RSS rssItem;
			RSSItem rss;
			foreach (RSSFeedData item in feeds.Feeds)
			{
				if (item.Folder.ToLowerInvariant() == folder)
				{
					// Title, last update time and item count come from the cached copy of the
					// feed, keyed by its UID.
					rssItem = HelperClasses.UserCache.RSSFeed(item.UID, item.Data);
					rss = new RSSItem(item.UID, item.Name, rssItem.Title, rssItem.LastUpdate, rssItem.Items.Length, Page.Theme);
					if (string.IsNullOrEmpty(rss.Title))
						rss.Title = PageString("NotAvailable");
					rssFeeds.Add(rss);
				}
			}

			// Sorts by RSSItem.CompareTo, which orders by feed name.
			rssFeeds.Sort();
			HyperGrid1.DataSource = rssFeeds;
			HyperGrid1.DataBind();
		}

		private void DeleteFeed(string UID)
		{
			RSSData feeds = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
			bool removed = false;

			foreach (RSSFeedData item in feeds.Feeds)
			{
				if (item.UID == UID)
				{
					feeds.Feeds.Remove(item);
					removed = true;
					// Stops right after Remove so the changed collection is not enumerated any
					// further.
					break;
				}
			}

			// If the UID is not in the user's list, nothing is written and the main list is left
			// untouched.
			if (!removed)
				return;

			RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, feeds);

			// In the main list, the matching entry's LastRefreshed is used as an integer counter.
			// "3" becomes "2" and the entry stays. "1" becomes "0", and the entry and its files
			// are removed. An unparsable value counts as 0, gives -1, and is removed.
			feeds = RemoteWrapper.GetMainRSSFeeds();

			foreach (RSSFeedData item in feeds.Feeds)
			{
				if (item.UID == UID)
				{
					int count = 0;
					int.TryParse(item.LastRefreshed, out count);
					item.LastRefreshed = (count - 1).ToString();
					if (count - 1 < 1)
					{
						feeds.Feeds.Remove(item);
						// Errors while deleting files are swallowed, so the main list is still
						// saved below.
						try
						{
							#region Delete Files
							string rssPath = Path.Combine(WebPath.PhysicalAppPath, "App_Data\\RSS");
							// Path.GetFileName drops any directory part of the UID, so the deleted
							// files stay inside App_Data\RSS.
							string fileName = Path.Combine(rssPath, Path.GetFileName(item.UID));
							File.Delete(fileName + ".rss");
							File.Delete(fileName + ".png");
							#endregion
						}
						catch { }
					}
					break;
				}
			}

			// The main list is written back even when no entry matched.
			RemoteWrapper.UpdateMainRSSFeeds(Global.CurrentUser, feeds);
		}

		/// <summary>
		/// One grid row; the grid columns bind to its properties by name.
		/// </summary>
		private class RSSItem : IComparable<RSSItem>
		{
			private string theme;
			private string guid;
			private string name;
			private string title;
			private DateTime lastRefreshed;
			private int articles;
			
			public string Guid
			{
				get
				{
					return guid;
				}
			}

			public string Name
			{
				get
				{
					return name;
				}
			}

			public string Title
			{
				get
				{
					// A MinValue refresh time means the feed has no update yet, so both Title and
					// LastRefreshed show the updating text.
					if (lastRefreshed == DateTime.MinValue)
						return ResourceManager.GetGlobalResourceString("@CurrentlyUpdating");
					return title;
				}
				set
				{
					title = value;
				}
			}

			public string LastRefreshed
			{
				get
				{
					if (lastRefreshed == DateTime.MinValue)
						return ResourceManager.GetGlobalResourceString("@CurrentlyUpdating");

					DateTime currentDateTime = HelperClasses.UserInformation.GetUsersLocalTime();
					DateTime lastRemoted = HelperClasses.UserInformation.ConvertUtcToLocal(lastRefreshed.ToUniversalTime());

					// Same local day shows only the time; the previous six days show weekday and
					// time; older dates show the short date. If today is Friday, Monday gives
					// "Mon, 3:15 PM" and eight days ago gives a date.
					if (lastRemoted.Date == currentDateTime.Date)
						return lastRemoted.ToString("t");
					else if (currentDateTime.AddDays(-6).Date <= lastRemoted.Date)
						return lastRemoted.ToString("ddd") + ", " + lastRemoted.ToString("t");
					return lastRemoted.ToString("d");
				}
			}

			public int Articles
			{
				get
				{
					return articles;
				}
			}

			public string FavIcon
			{
                get
                {
                    // Serves the icon from the mail-processing folder. A missing icon is copied
                    // there from App_Data\RSS if that file is non-empty; otherwise the theme's
                    // RSS.gif is used. If the copy fails, the URL still points to the
                    // mail-processing copy.
                    string favIconPath = Path.Combine(HelperClasses.SmarterMailPaths.MailProcessingPath, guid + ".png");
                    string url = WebPath.VirtualAppPath;
                    FileInfo fi = new FileInfo(favIconPath);
                    if (!fi.Exists)
                    {
                        string rssPath = Path.Combine(WebPath.PhysicalAppPath, "App_Data\\RSS");
                        string fileName = Path.Combine(rssPath, string.Format("{0}.png", guid));
                        FileInfo fi2 = new FileInfo(fileName);
                        if (fi2.Exists && fi2.Length > 0)
                        {
                            try { File.Copy(fileName, favIconPath, true); }
                            catch { }
                            url += "MailProcessing/" + guid + ".png";
                        }
                        else
                            url += "App_Themes/" + theme + "/Images/16x16/RSS.gif";
                    }
                    else
                    {
                        // An existing icon has its last-write time set to now on each read.
                        fi.LastWriteTime = DateTime.Now;
                        url += "MailProcessing/" + guid + ".png";
                    }
                    return url;
                }
            }

            public RSSItem(string guid, string name, string Title, DateTime lastRefreshed, int articles, string theme)
			{
				this.title = Title;
				this.theme = theme;
				this.guid = guid;
				this.name = name;
				this.lastRefreshed = lastRefreshed;
				this.articles = articles;
			}

			public int CompareTo(RSSItem other)
			{
				// Uses string.Compare on names, which is culture-sensitive and places a null name
				// first.
				return string.Compare(name, other.name);
			}



        }
	}
}

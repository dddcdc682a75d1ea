using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using QualeLio.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Web.UI.HtmlControls;


namespace QualeLio.UserControls.Popups
{
    public partial class frmAddRssFolder : CustomPage
    {
        /// <summary>
        /// Initializes the page and sets the save button.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Wired in OnInit so the handler is attached before postback events are raised.
            SaveButton.Click += new EventHandler(SaveButton_Click);
            base.OnInit(e);
        }

        /// <summary>
        /// Saves a new folder changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (Request.QueryString["edit"] != null)// if we're editing an already existing folder, not creating a new one.
            {
                EvbeDex.ZallaLio.Remoting.RSSData rd = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName); //remote call to get our data and information.
                string oldName = Request.QueryString["edit"] ; // 1:1 copy of our id, which is our unchanged folder name.
                // The trailing backslash makes only true subfolders match. A sibling such as
                // "News2" does not start with "News\".
                string checkNames = oldName + "\\";//1;1-scopy of our unchanged name - but we're appending our directory slash to see if it's a new parent.
                // The root entry has an empty value, so "" + "\" + "Tech" gives "\Tech", which the
                // trim turns into "Tech". The trim also drops a trailing backslash when the name
                // is empty.
                string newName = ddFolders.SelectedValue + "\\" + txtFolderName.Text; //Gets the selected value for parent folder, then appends the name of our directory to show new name.
                newName = newName.Trim('\\'); //clean junk off
                //we're going to go through and check all items - if it matches our original name, we're going to change the folder, if it's a subfolder,
                //we're going to change the subfolder and reset our required path by matching the first part of each subfolder name.
                foreach(string f in new  List<string>(rd.Folders))
                {
                
                    // The loop runs over a copy of rd.Folders because entries are removed and
                    // added inside it. Renamed entries go to the real list and are never
                    // revisited.
                    if (String.Compare(f , oldName , true , System.Globalization.CultureInfo.InvariantCulture) == 0) //if we've found the match
                    {
                        rd.Folders.Remove(f); //removes our original folder.
                        rd.Folders.Add(newName); // adds our new folder to the list.
                    }
                    else if (f.ToLowerInvariant().StartsWith(checkNames.ToLowerInvariant()))//if our folder we're looking at has the same start as our original folder name AND our directory slash
                    {
                        rd.Folders.Remove(f); //this means it's a subfolder, so we remove our original folder.
                        // The substring keeps the leading backslash. With oldName "News" and
                        // newName "Work\News", "News\Tech" becomes "Work\News\Tech".
                        rd.Folders.Add(newName + f.Substring((checkNames.Length-1))); //we add our modified folder. 
                    }
                }
                //process all our feeds.
                foreach (EvbeDex.ZallaLio.Remoting.RSSFeedData data in rd.Feeds)
                {
                    // Feeds are only relabelled, not added or removed, so the list can be walked
                    // directly. Matching is case-insensitive, like the folder pass.
                    if (data.Folder.ToLowerInvariant().StartsWith(checkNames.ToLowerInvariant())) //again, if it's a subdirectory we need to modify the folder path so lets do that.
                    {
                        data.Folder = newName + data.Folder.Substring(checkNames.Length-1);
                    }
                    else if (String.Compare(data.Folder , oldName , true  , System.Globalization.CultureInfo.InvariantCulture) == 0) //else it's our path matching, so lets change the path to match.
                        data.Folder = newName;
                }
                //register the startup script for the page, which will close the popup and reload the left side.
                ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ReloadLeftBar(); ClosePopup();", true);
                RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, rd);//sets our new data, which is modified.
            }
            else //else this is a new folder we're creating, not a folder we're editing.
            {

            EvbeDex.ZallaLio.Remoting.RSSData data = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
            string folder = ddFolders.SelectedValue + "\\" + txtFolderName.Text;
            folder = folder.Trim('\\');
            // Missing ancestors are added before the folder itself, so every level of the new path
            // exists in the list.
            MakeSureParentExists(data.Folders, folder);
            bool contained = false;
            foreach (string f in data.Folders)
            {
                // Case-insensitive, so "tech" is not added when "Tech" already exists.
                if (f.ToLowerInvariant() == folder.ToLowerInvariant())
                    contained = true;
            }
            if (!contained)
                data.Folders.Add(folder);
            ScriptManager.RegisterStartupScript(Page, GetType(), "CloseWindow", "ReloadLeftBar(); ClosePopup();", true);
            RemoteWrapper.UpdateRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName, data);
        }
        }

        /// <summary>
        /// Makes sure all folders exist but trickling them up until they are found to exist.
        /// </summary>
        /// <param name="folders"></param>
        /// <param name="folder"></param>
        private void MakeSureParentExists(List<string> folders, string folder)
        {
            // A path with no backslash has no parent, which ends the recursion. "A\B\C" adds "A"
            // and then "A\B", shallowest first, and never adds "A\B\C" itself.
            int index = folder.LastIndexOf('\\');
            if (index == -1)
                return;
            string f = folder.Substring(0, index);
            MakeSureParentExists(folders, f);
            bool contained = false;
            foreach (string ff in folders)
            {
                if (ff.ToLowerInvariant() == f.ToLowerInvariant())
                    contained = true;
            }
            if (!contained)
                folders.Add(f);
        }

        /// <summary>
        /// Page setup, which includes a name change if we're editing - and also setup for window popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            PopupStyle = PopupType.DataEntry;
            Title = GlobalString("@Folder");
            // Fetched on every load, but used only on the first one to build the dropdown.
            EvbeDex.ZallaLio.Remoting.RSSData rd = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
            if (!IsPostBack)
            {
                //setup our folders - which is going to cycle through, clean them up and in general add the proper version of each folder with the proper depth.
                SetupFolders(rd);
                if (Request.QueryString["edit"] != null) //if we're editing, not creating a folder
                {
                    trOldName.Visible = true; //set our old name visible
                    string oldFolderName = Request.QueryString["edit"];
                    // The parent part preselects the dropdown and only the last segment is shown
                    // as the old name. If no item matches, the root stays selected.
                    if (oldFolderName.Contains("\\")) //if it has a slash, it's not a 'base' folder.
                    {
                        int index = oldFolderName.LastIndexOf('\\');
                        string folderValue = oldFolderName.Substring(0, index).ToLowerInvariant();
                        foreach (ListItem li in ddFolders.Items)
                        {
                            if (li.Value.ToLowerInvariant() == folderValue)
                                ddFolders.SelectedValue = li.Value;
                        }
                        oldFolderName = oldFolderName.Substring(index + 1); //clean our label.
                    }
                    // Encoded because the text comes straight from the query string.
                    lblOldFolderName.Text = HttpUtility.HtmlEncode(oldFolderName); //set our old name.
                }
                else if (Request.QueryString["parent"] != null) //this means we have a "parent" so we need to set that as the selected value.
                {
                    string folderValue = Request.QueryString["parent"].ToLowerInvariant();
                    foreach (ListItem li in ddFolders.Items)
                    {
                        if (li.Value.ToLowerInvariant() == folderValue)
                            ddFolders.SelectedValue = li.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Used to setup a list of folders, with their depth, preappending the '--' value, along with having root folder as a parent always.
        /// </summary>
        /// <param name="rd">Feed information</param>
        private void SetupFolders(EvbeDex.ZallaLio.Remoting.RSSData rd)
        {
            ddFolders.Items.Clear();
            // Sorted in place so each child follows its parent, since the parent path is a prefix
            // of the child path.
            rd.Folders.Sort();
            ddFolders.Items.Add(new ListItem(GlobalString("@RootFolder"), ""));
            //cycle through our folders
            foreach (string f in rd.Folders)
            {
                StringBuilder sb = new StringBuilder(); //start a quick string for our display value.
                int index = f.IndexOf('\\'); //check to see if we have a backslash
                int lastIndex = index; //set a last index.
                // c is at least 1, so every entry gets a prefix: "A" shows as "|-- A" and "A\B" as
                // "|---- B".
                int c = 1; //depth counter, add one since we have at least 1 parent folder
                //process the rest of our index
                while (index != -1)
                {
                    c++;
                    lastIndex = index;
                    index = f.IndexOf('\\', index + 1);

                }
                //handle the depth of our index by prefixing the appropriate amount.
                if (c > 0)
                    sb.Append("|");
                for (int i = 0; i < c; i++)
                {
                    sb.Append("--");
                }
                if (c > 0)
                    sb.Append(" ");
                if (lastIndex != -1)
                    sb.Append(f.Substring(lastIndex + 1));
                else
                    sb.Append(f);
                // The text shows only the last segment, while the value keeps the full path used
                // when saving.
                ddFolders.Items.Add(new ListItem(sb.ToString(), f)); //add the item.
            }
        }
    }
}

/*
 * Builds the task navigation tree in GW on each load and refills a Categories branch on expand.
 * Tasks_Load adds a New Task root and an expanded My Tasks root. When enterprise features and
 * domain task sharing are on, it also adds a root per tasks share connector. Each list root has
 * All tasks, Categories and Status branches built from one base URL. AddCategories stores each
 * Categories node's owner in nodeMap, and GW_NodeExpand uses that entry to rebuild the node's
 * children from freshly read categories.
 */
using System;
using System.Collections.Generic;
using System.Web;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.Web;
using QualeLio.HelperClasses;
using Telerik.WebControls;

namespace QualeLio.UserControls.PanelBarTemplates
{
    public class Tasks : SmarterPanelItem
    {
        protected RadTreeView GW;
        /// <summary>
        /// Maps an owner user name to the data needed to rebuild that owner's Categories node. An
        /// existing key is overwritten, never duplicated.
        /// </summary>
        private readonly Dictionary<string, NodeMap> nodeMap = new Dictionary<string, NodeMap>();

        protected override void OnInit(EventArgs e)
        {
            // Attached in OnInit so the handler is in place before any expand event the page
            // raises later in the request.
            GW.NodeExpand += GW_NodeExpand;
            base.OnInit(e);
        }

        private void GW_NodeExpand(object o, RadTreeNodeEventArgs e)
        {
            try
            {
                // NodeClicked.Value is the owner name that AddCategories set. Unknown values and
                // any lookup failure end in the empty catch, leaving the branch unchanged.
                NodeMap nodeMapObject = nodeMap[e.NodeClicked.Value];
                if (nodeMapObject == null)
                    return;

                e.NodeClicked.Nodes.Clear();
                // Categories are read again here rather than reusing the array read in Tasks_Load.
                string[] cats = UserCache.GetUsersCategories(Global.CurrentUser, nodeMapObject.ownerEmail);
                AddTreeItem(e.NodeClicked, GlobalString("@NoCategory"), "folder.gif", nodeMapObject.url + "&nocategory=true");

                foreach (string cat in cats)
                    AddTreeItem(e.NodeClicked, cat, "folder.gif", nodeMapObject.url + "&category=" + cat);

                RadHelper.SetupURLsForFrame(e.NodeClicked.Nodes);
            }
            catch
            { }
        }

        private string GlobalString(string str)
        {
            return ResourceManager.GetGlobalResourceString(str);
        }

        private string MakeUrlSafe(string url)
        {
            return HttpUtility.UrlEncode(url);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Building comes between Setup and the calls that take GW.Nodes, so the current-page
            // match on PageURL and the frame URLs see the full tree. The toggle uses the TASK
            // session key.
            RadHelper.Setup(GW, Page);
            Tasks_Load();

            RadTreeNode node;
            RadHelper.FindAndExpandCurrentNode(GW.Nodes, PageURL, out node);
            RadHelper.SetupURLsForFrame(GW.Nodes);

            RadHelper.PerformTreeToggle(GW, Session, "TASK");
        }

        private RadTreeNode AddTreeItem(RadTreeNode parentNode, string text, string imageUrl, string navUrl)
        {
            RadTreeNode node = new RadTreeNode();
            node.Text = text;
            node.ImageUrl = imageUrl;
            node.NavigateUrl = navUrl;
            parentNode.Nodes.Add(node);
            return node;
        }

        private RadTreeNode AddTreeItem(RadTreeNode parentNode, string text, string imageUrl, string navUrl, bool isExpanded)
        {
            RadTreeNode node = new RadTreeNode();
            node.Text = text;
            node.ImageUrl = imageUrl;
            node.NavigateUrl = navUrl;
            node.Expanded = isExpanded;
            parentNode.Nodes.Add(node);
            return node;
        }

        private RadTreeNode AddTreeRoot(RadTreeView rootView, string text, string imageUrl, string navUrl)
        {
            RadTreeNode rootNode = new RadTreeNode();
            rootNode.Text = text;
            rootNode.ImageUrl = imageUrl;
            rootNode.NavigateUrl = navUrl;
            GW.Nodes.Add(rootNode);
            return rootNode;
        }

        private RadTreeNode AddTreeRoot(RadTreeView rootView, string text, string imageUrl, string navUrl, bool isExpanded)
        {
            RadTreeNode rootNode = new RadTreeNode();
            rootNode.Text = text;
            rootNode.ImageUrl = imageUrl;
            rootNode.NavigateUrl = navUrl;
            rootNode.Expanded = isExpanded;
            GW.Nodes.Add(rootNode);
            return rootNode;
        }

        private void AddCategories(RadTreeNode parent, string url, string[] categories, ShareConnectorData share)
        {
            // With an empty category array the method returns without touching the tree or
            // nodeMap.
            if (categories.Length > 0)
            {
                RadTreeNode catNode = AddTreeItem(parent, GlobalString("MENU_Category"), "Categories.gif", null);
                string userName = Global.CurrentUser.userName;
                if (share != null)
                    userName = share.OwnerUsername; 
                
                catNode.Value = userName;
                // Example: a share owned by 'owner' stores the key owner with the address owner@
                // plus the current user's domain. The stored URL is the base before any category
                // filter.
                nodeMap[userName] = new NodeMap(share, userName + "@" + Global.CurrentUser.domain, url);
                
                catNode.ExpandMode = ExpandMode.ServerSideCallBack;
                AddTreeItem(catNode, GlobalString("@NoCategory"), "folder.gif", url + "&nocategory=true");
                foreach (string cat in categories)
                    AddTreeItem(catNode, cat, "folder.gif", url + "&category=" + cat);
            }
        }

        private void AddStatus(RadTreeNode parent, string url)
        {
            // Adds a Status branch with no link of its own and three leaves that append
            // statusType=Upcoming, Incomplete or Completed to the base URL.
            RadTreeNode statusNode = AddTreeItem(parent, GlobalString("MENU_Status"), "Status_Diagnostic.gif", null);
            AddTreeItem(statusNode, GlobalString("MENU_Upcoming"), "Upcoming.gif", url + "&statusType=Upcoming");
            AddTreeItem(statusNode, GlobalString("MENU_Incomplete"), "Incomplete.gif", url + "&statusType=Incomplete");
            AddTreeItem(statusNode, GlobalString("@Completed"), "Complete.gif", url + "&statusType=Completed");
        }

        private void Tasks_Load()
        {
            RadTreeNode newTaskNode = AddTreeRoot(GW, GlobalString("MENU_NewTask"), "newTask.gif", WebPath.VirtualAppPath + "Main/frmTask.aspx?nc=true");

            string popup;
            if (UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).popupTasks)
            {
                // When popup tasks are enabled, the New Task node carries this script call in both
                // its ClientSideCommand attribute and its NavigateUrl.
                popup = "OpenNewMessage('" + WebPath.VirtualAppPath + "Main/frmTask.aspx?inpopup=true&nc=true', 600, 500);";
                newTaskNode.Attributes["ClientSideCommand"] = popup;
                newTaskNode.NavigateUrl = newTaskNode.Attributes["ClientSideCommand"].ToString();
            }

            RadTreeNode taskNode = AddTreeRoot(GW, GlobalString("@MyTasks"), "MyTasks.gif", null, true);
            string baseUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=false";
            AddTreeItem(taskNode, GlobalString("MENU_AllTasks"), "AllTasks.gif", baseUrl);

            string[] cats = UserCache.GetUsersCategories(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            AddCategories(taskNode, baseUrl, cats, null);
            AddStatus(taskNode, baseUrl);

            // if we aren't using enterprise, skip this.
            if (!CustomMailPage.HasEnterpriseFunctionality) return;

            DomainSettingsData dsd = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            // if we don't have sharing enabled, skip this.
            if (!dsd.sharedTasks) return;

            // Connectors are filtered by ShareType, so only task shares add roots, in array order.
            // A null array adds none.
            ShareConnectorData[] scdArray = UserCache.GetUsersShareConnectors(Global.CurrentUser);

            if (scdArray != null)
                foreach (ShareConnectorData i in scdArray)
                {
                    if (i.ShareType == SharingItem.Tasks)
                    {
                        taskNode = AddTreeRoot(GW, i.FriendlyName, "tasks-mapped.gif", null);
                        
                        // Each share's base URL sets mapped=true and carries the URL-encoded owner
                        // and friendly name. For example, a friendly name 'A & B' becomes A+%26+B,
                        // so its ampersand does not split the query.
                        baseUrl = WebPath.VirtualAppPath + "Main/frmTasks.aspx?mapped=true&user=" + MakeUrlSafe(i.OwnerUsername) + "&friendlyName=" + MakeUrlSafe(i.FriendlyName);
                        AddTreeItem(taskNode, GlobalString("MENU_AllTasks"), "AllTasks.gif", baseUrl);
                        
                        // This owner address equals the one AddCategories stores, so load and
                        // expand read the same owner's categories.
                        cats = UserCache.GetUsersCategories(Global.CurrentUser, i.OwnerUsername + "@" + Global.CurrentUser.domain);
                        AddCategories(taskNode, baseUrl, cats, i);
                        AddStatus(taskNode, baseUrl);
                    }
                }
        }

        /// <summary>
        /// Carries the owner address and base URL from AddCategories to GW_NodeExpand.
        /// </summary>
        protected class NodeMap
        {
            public ShareConnectorData share;
            public string ownerEmail;
            public string url;

            public NodeMap(ShareConnectorData scd, string owner, string url)
            {
                share = scd;
                ownerEmail = owner;
                this.url = url;
            }
        }
    }
}

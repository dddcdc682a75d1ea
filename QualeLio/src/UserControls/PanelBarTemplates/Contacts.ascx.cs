/*
 * Builds the contacts navigation tree for a panel bar. It holds a new-contact entry, the user's
 * own contacts, an optional global address list and one node per shared address book. AddItem
 * creates each top-level node and, when asked, calls AddSubItems. AddSubItems adds an All Contacts
 * link and, if the owner has categories, a By Category node. That node's Value is the owner's
 * username; it is recorded in nodeMap and set to expand by server-side callback. GW_NodeExpand,
 * attached in OnInit, uses nodeMap to rebuild that node's category children when it is expanded.
 */
using System;

using System.Collections.Generic;
using EvbeDex.Web;
using EvbeDex.Common;
using Telerik.WebControls;
using EvbeDex.ZallaLio.Remoting.Sharing;
using EvbeDex.ZallaLio.Remoting;
using System.Web;

namespace QualeLio.UserControls.PanelBarTemplates
{
	public partial class Contacts : SmarterPanelItem
    {
        protected RadTreeView GW;

        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit runs, so it is in place before any later
            // page events.
            GW.NodeExpand += new RadTreeView.RadTreeViewEventHandler(GW_NodeExpand);
            base.OnInit(e);
        }

        void GW_NodeExpand(object o, RadTreeNodeEventArgs e)
        {
            try
            {
                // The clicked node's Value is the owner username stored in AddSubItems. An unknown
                // value makes the Dictionary indexer throw KeyNotFoundException, which the empty
                // catch swallows, leaving the node unchanged.
                NodeMap map = nodeMap[e.NodeClicked.Value];
                if (map == null)
                    return;

                // Existing children are cleared so the rebuilt category list replaces them instead
                // of adding duplicates. If the category lookup then throws, the node stays empty.
                e.NodeClicked.Nodes.Clear();

                string[] arrCategories = QualeLio.HelperClasses.UserCache.GetUsersCategories(Global.CurrentUser, map.ownerEmail);

                AddTreeItem(e.NodeClicked, GlobalString("@NoCategory"), "folder.gif", map.url + "&nocategory=true");
                foreach (string user in arrCategories)
                    AddTreeItem(e.NodeClicked, user, "folder.gif", map.url + "&category=" + MakeUrlSafe(user));

                RadHelper.SetupURLsForFrame(e.NodeClicked.Nodes);
            }
            catch
            {
            }
        }

		private string GlobalString( string str )
		{
			return ResourceManager.GetGlobalResourceString( str );
		}

        private string MakeUrlSafe(string url)
        {
            return HttpUtility.UrlEncode(url);
        }

		protected void Page_Load(object sender, EventArgs e)
		{
            RadHelper.Setup(GW, this.Page as QualeLio.HelperClasses.CustomPage);
			Contacts_Load( );

            RadTreeNode selectedNode;
            RadHelper.FindAndExpandCurrentNode(GW.Nodes, PageURL, out selectedNode);
            RadHelper.SetupURLsForFrame(GW.Nodes);
            RadHelper.PerformTreeToggle(GW, Session, "CON");
		}

        /// <summary>
        /// Holds what a By Category node needs to rebuild its children: the share, which is null
        /// for the user's own contacts, the owner's email for the category lookup, and the base
        /// list URL.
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
        /// <summary>
        /// Keyed by owner username; two shares from the same owner write the same key, and the last
        /// one wins.
        /// </summary>
        private Dictionary<string, NodeMap> nodeMap = new Dictionary<string, NodeMap>();

        private void AddSubItems(RadTreeNode node, string url, bool isShared, ShareConnectorData share)
        {
            RadTreeNode tree1 = new RadTreeNode();
            tree1.Text = GlobalString("MENU_AllContacts");
            tree1.ImageUrl = "allContacts.gif";
            tree1.NavigateUrl = url;
            node.Nodes.Add(tree1);

            string ownerEmail = Global.CurrentUser.EmailAddress;

            // A shared entry without a connector, which is the global address list case, gets only
            // the All Contacts link.
            if (isShared && share == null)
                return;
            else if (isShared)
                ownerEmail = share.OwnerUsername + "@" + Global.CurrentUser.domain;

            string [] arrCategories = QualeLio.HelperClasses.UserCache.GetUsersCategories( Global.CurrentUser, ownerEmail );
            // An owner with no categories gets no By Category node.
            if( arrCategories.Length == 0 )
                return;

            RadTreeNode tree2 = AddTreeItem( node, GlobalString("MENU_ByCategory"), "Categories.gif", "" );
            
            string value = isShared ? share.OwnerUsername : Global.CurrentUser.userName;
            tree2.Value = value;

            nodeMap[value] = new NodeMap(share, ownerEmail, url);
            
			// With ServerSideCallBack, expanding this node raises the NodeExpand event handled by
			// GW_NodeExpand.
			tree2.ExpandMode = ExpandMode.ServerSideCallBack;
        
			AddTreeItem(tree2, this.GlobalString("@NoCategory"), "folder.gif", url+"&nocategory=true");
            foreach( string strCategory in arrCategories )
            {
                AddTreeItem( tree2, strCategory, "folder.gif", url + "&category=" + MakeUrlSafe(strCategory) );
            }
        }

		private RadTreeNode AddTreeItem( RadTreeNode parent, string text, string image, string url )
		{
			RadTreeNode taskList = new RadTreeNode(  );
			taskList.Text = text;
			taskList.ImageUrl = image;
			taskList.NavigateUrl = url;
			parent.Nodes.Add( taskList );
			return taskList;
		}

        private RadTreeNode AddItem(string text, string image, string url, bool addSubItems, bool isShared)
        {
            return AddItem(text, image, url, addSubItems, isShared, null);
        }

        /// <summary>
        /// With addSubItems the node itself has no NavigateUrl and its children carry the links.
        /// Only a non-shared node with sub-items starts expanded. The node is appended to GW's top
        /// level after its children are built.
        /// </summary>
        private RadTreeNode AddItem(string text, string image, string url, bool addSubItems, bool isShared, ShareConnectorData share)
        {
            RadTreeNode myTasks = new RadTreeNode();
            myTasks.Text = text;
            myTasks.ImageUrl = image;

            if (addSubItems)
			{
				AddSubItems(myTasks, url, isShared, share);
			}
            else
                myTasks.NavigateUrl = url;

            if (!isShared)
            {
                if (addSubItems)
                    myTasks.Expanded = true;
            }

            GW.Nodes.Add(myTasks);
            return myTasks;
        }

		private void Contacts_Load()
		{
			RadTreeNode tree = AddItem( GlobalString("MENU_NewContact"), "newContact.gif", WebPath.VirtualAppPath + "Main/frmContact.aspx?nc=true", false, false );
			// With popup contacts enabled, the node runs a client-side OpenNewMessage call that
			// opens a 600 by 500 window, and NavigateUrl is overwritten with that script text.
			if( QualeLio.HelperClasses.UserCache.GetUsersMailSettings( Global.CurrentUser, Global.CurrentUser.EmailAddress ).popupContacts )
			{
				string clientSideCommand = "OpenNewMessage('"+WebPath.VirtualAppPath+"Main/frmContact.aspx?inpopup=true&nc=true', 600, 500);";
				tree.Attributes["ClientSideCommand"] = clientSideCommand;
				tree.NavigateUrl = tree.Attributes["ClientSideCommand"].ToString( );
			}

            tree = AddItem(GlobalString("@MyContacts"), "contacts.gif", WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=false&friendlyName=" + MakeUrlSafe(GlobalString("@MyContacts")), true, false);

            if (!QualeLio.HelperClasses.Licensing.Licensing.HasEnterpriseFunctionality)
                return;

            DomainSettingsData dsd = QualeLio.HelperClasses.UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

            // The five-argument overload passes a null share, so the global address list gets only
            // its All Contacts child.
            if (dsd.sharedGlobalAddressList)
                AddItem(GlobalString("@GlobalAddressList"), "contacts-mapped.gif", WebPath.VirtualAppPath + "Main/frmGAL.aspx?ab=global&mapped=true&friendlyName=" + MakeUrlSafe(GlobalString("@GlobalAddressList")), true, true);

            if (!dsd.sharedContacts)
                return;

            ShareConnectorData[] scds = QualeLio.HelperClasses.UserCache.GetUsersShareConnectors(Global.CurrentUser);
            if (scds == null)
                return;

			// Only AddressBook connectors become nodes; each passes its connector so AddSubItems
			// can load the owner's categories.
			foreach( ShareConnectorData scd in scds )
				if( scd.ShareType == SharingItem.AddressBook )
					AddItem(scd.FriendlyName, "contacts-mapped.gif", WebPath.VirtualAppPath + "Main/frmContacts.aspx?mapped=true&user=" + MakeUrlSafe(scd.OwnerUsername) + "&friendlyName=" + MakeUrlSafe(scd.FriendlyName), true, true, scd);
		}
	}
}

/*
 * Builds the events side panel: a toolbar of folder buttons and a tree of links to event pages,
 * with branches chosen by the signed-in user's role. Page_Load fills the button bar first and then
 * calls LoadNodes. LoadNodes registers one context menu, adds either the system branch or the user
 * branch (plus a domain branch for domain admins), and fills each branch's group and category
 * folders from the remote wrapper. Group folders get folder and level attributes for the client
 * rename and delete scripts, while fixed nodes and category nodes are marked as not editable or
 * deletable. Once the tree exists, helper calls expand the node for the current page, set up links
 * for the frame and restore expand state from session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using EvbeDex.Web;
using EvbeDex.Common;
using Telerik.WebControls;
using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using RadTreeViewContextMenu = Telerik.WebControls.RadTreeViewContextMenu;

namespace QualeLio.UserControls.PanelBarTemplates
{
    public partial class Events : EvbeDex.Web.SmarterPanelItem
    {
        /// <summary>
        /// There is no IsPostBack check, so the buttons and the whole tree are rebuilt, and the
        /// remote lists fetched again, on every request including postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadMBB();
            LoadNodes();
        }

        /// <summary>
        /// All three folder locations return the same popup page path under the application's
        /// virtual root; nothing here tells add, rename and delete apart.
        /// </summary>
        public string AddFolderLocation
        {
            get
            {
                return WebPath.VirtualAppPath + "UserControls/Popups/frmEventGroup.aspx";
            }
        }

        public string RenameFolderLocation
        {
            get
            {
                return WebPath.VirtualAppPath + "UserControls/Popups/frmEventGroup.aspx";
            }
        }

        public string DeleteFolderLocation
        {
            get
            {
                return WebPath.VirtualAppPath + "UserControls/Popups/frmEventGroup.aspx";
            }
        }

        /// <summary>
        /// For example, a system admin on a page without the Impersonating query value gets system,
        /// and the same admin with that value present gets user; an ordinary user who is not
        /// impersonating always gets user.
        /// </summary>
        public string AddLevel
        {
            get
            {
                // Admins and impersonators work at system level unless the Impersonating query
                // value is present, in which case they act as a user; LoadNodes uses the same test
                // to choose its tree.
                return (QualeLio.Global.CurrentUser.securityFlags.IsSystemAdmin || QualeLio.Global.IsImpersonating) && Request.QueryString["Impersonating"] == null ? "system" : "user";
            }
        }

        private void LoadNodes()
        {
            // The tree has a single context menu named NormalContext; its entries are told apart
            // by the IDs NewFolder, Edit and Delete, while their visible text comes from global
            // resources.
            RadTreeViewContextMenu.ContextMenu contextMenu = new RadTreeViewContextMenu.ContextMenu();
            contextMenu.Name = "NormalContext";
            EventsTV.ContextMenus.Add(contextMenu);

            RadTreeViewContextMenu.ContextMenuItem newFolder = new RadTreeViewContextMenu.ContextMenuItem(GlobalString("ButtonBar_NewFolder"));
            newFolder.ID = "NewFolder";
            contextMenu.Items.Add(newFolder);
            RadTreeViewContextMenu.ContextMenuItem edit = new RadTreeViewContextMenu.ContextMenuItem(GlobalString("@Edit"));
            edit.ID = "Edit";
            contextMenu.Items.Add(edit);
            RadTreeViewContextMenu.ContextMenuItem del = new RadTreeViewContextMenu.ContextMenuItem(GlobalString("@Delete"));
            del.ID = "Delete";
            contextMenu.Items.Add(del);

            // Same test as AddLevel: system trees for admins not viewing through the Impersonating
            // query value, otherwise the user's own trees plus domain trees for domain admins.
            if ((QualeLio.Global.CurrentUser.securityFlags.IsSystemAdmin || QualeLio.Global.IsImpersonating) && Request.QueryString["Impersonating"] == null)
            {
                // Admin Events
                if (!HelperClasses.Licensing.Licensing.IsLiteVersion)
                    AddNode(GlobalString("@NewEvent"), "newarticle.gif", false, WebPath.VirtualAppPath + "Main/Alerts/frmAlert.aspx?level=system", EventsTV.Nodes);
                // The system branch starts expanded and has no link of its own, because AddNode
                // leaves NavigateUrl unset for an empty path.
                RadTreeNode system = AddNode(GlobalString("@SystemEventAttachments"), "servers.gif", false, string.Empty, EventsTV.Nodes);
                system.Expanded = true;
                AddNode(GlobalString("@AllEventAttachments"), "allarticles.gif", false, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=system", system.Nodes);
                RadTreeNode systemGroups = AddNode(GlobalString("MENU_ByEventGroup"), "folders.gif", false, string.Empty, system.Nodes);
                LoadSystemEventGroups(systemGroups);
                RadTreeNode systemCategories = AddNode(GlobalString("MENU_ByCategory"), "categories.gif", false, string.Empty, system.Nodes);
                LoadSystemCategories(systemCategories);
            } // User Events
            else
            {
                // In the lite version neither branch gets the New Event link, but the attachment
                // folders are still built.
                if (!HelperClasses.Licensing.Licensing.IsLiteVersion)
                    AddNode(GlobalString("@NewEvent"), "newarticle.gif", false, WebPath.VirtualAppPath + "Main/Alerts/frmAlert.aspx", EventsTV.Nodes);
                RadTreeNode users = AddNode(GlobalString("@MyEventAttachments"), "userGreen.gif", false, string.Empty, EventsTV.Nodes);
                users.Expanded = true;
                AddNode(GlobalString("@AllEventAttachments"), "allarticles.gif", false, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=user", users.Nodes);
                RadTreeNode userGroups = AddNode(GlobalString("MENU_ByEventGroup"), "folders.gif", false, string.Empty, users.Nodes);
                LoadUsersEventGroups(userGroups);
                RadTreeNode userCategories = AddNode(GlobalString("MENU_ByCategory"), "categories.gif", false, string.Empty, users.Nodes);
                LoadUsersCategories(userCategories);
                // The domain branch is added only for domain admins and, unlike the system and
                // user branches, is not set to start expanded.
                if (QualeLio.Global.CurrentUser.securityFlags.IsDomainAdmin)
                {
                    RadTreeNode domain = AddNode(GlobalString("@DomainEventAttachments"), "domain.gif", false, string.Empty, EventsTV.Nodes);
                    AddNode(GlobalString("@AllEventAttachments"), "allarticles.gif", false, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=domain", domain.Nodes);
                    RadTreeNode domainGroups = AddNode(GlobalString("MENU_ByEventGroup"), "folders.gif", false, string.Empty, domain.Nodes);
                    LoadDomainsEventGroups(domainGroups);
                    RadTreeNode domainCategories = AddNode(GlobalString("MENU_ByCategory"), "categories.gif", false, string.Empty, domain.Nodes);
                    LoadDomainsCategories(domainCategories);
                }
            }

            // The search returns the matching node through temp, but this method does not use it
            // afterwards.
            RadTreeNode temp;
            // Called after all nodes exist, so the node for the current page can be found and its
            // parents expanded.
            EvbeDex.Web.RadHelper.FindAndExpandCurrentNode(EventsTV.Nodes, PageURL, out temp);
            EvbeDex.Web.RadHelper.SetupURLsForFrame(EventsTV.Nodes);

            // The key Evts keeps this tree's expand state in session apart from other trees.
            EvbeDex.Web.RadHelper.PerformTreeToggle(EventsTV, Session, "Evts");
        }

        /// <summary>
        /// Every resource key passed here is looked up in the global resource set; the category and
        /// group loaders also pass stored names through this method for display.
        /// </summary>
        private string GlobalString(string str)
        {
            return ResourceManager.GetGlobalResourceString(str);
        }

        private string ImagePath(string image)
        {
            // The result is relative and depends on the current page theme; for example, theme
            // Blue with folder.gif gives App_Themes/Blue/images/16x16/folder.gif.
            return "App_Themes/" + Page.Theme + "/images/16x16/" + image;
        }

        /// <summary>
        /// Adds the node to parent and returns it, so callers can expand it or hang child nodes on
        /// it; every call in this class passes canEdit as false.
        /// </summary>
        private RadTreeNode AddNode(string text, string image, bool canEdit, string path, RadTreeNodeCollection parent)
        {
            RadTreeNode node = new RadTreeNode();
            node.Text = text;
            node.ImageUrl = ImagePath(image);
            // Fixed nodes get canEdit and canDelete set to false so the client rename and delete
            // actions leave them alone.
            if (canEdit == false)
            {
                node.Attributes["canEdit"] = "false";
                node.Attributes["canDelete"] = "false";
            }
            if (string.IsNullOrEmpty(path) == false)
                node.NavigateUrl = path;
            parent.Add(node);
            return node;
        }

        /// <summary>
        /// The three loaders pass different flag sets to GetEventCategories: system uses true,
        /// true, true; user uses false, false, true; and domain uses false, true, true. The loop
        /// otherwise differs only in the level value in the link.
        /// </summary>
        private void LoadSystemCategories(RadTreeNode parent)
        {
            List<string> cats = HelperClasses.RemoteWrapper.GetEventCategories(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, true, true, true);
            foreach (string cat in cats)
            {
                // The raw category name doubles as a resource key for the visible text and goes
                // unencoded into the link's bycat value.
                RadTreeNode node = new RadTreeNode(GlobalString(cat), cat, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=system&bycat=" + cat);
                node.ImageUrl = ImagePath("folder.gif");
                node.Attributes["canEdit"] = "false";
                node.Attributes["canDelete"] = "false";
                parent.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Same as the system loader except for the flags and level user in the link; the category
        /// name again goes unencoded into bycat, and the node is fixed.
        /// </summary>
        private void LoadUsersCategories(RadTreeNode parent)
        {
            List<string> cats = HelperClasses.RemoteWrapper.GetEventCategories(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, false, false, true);
            foreach (string cat in cats)
            {
                RadTreeNode node = new RadTreeNode(GlobalString(cat), cat, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=user&bycat=" + cat);
                node.ImageUrl = ImagePath("folder.gif");
                node.Attributes["canEdit"] = "false";
                node.Attributes["canDelete"] = "false";
                parent.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Same pattern with level domain; as in the other category loaders, each node is marked
        /// not editable or deletable, so categories cannot be renamed from the tree.
        /// </summary>
        private void LoadDomainsCategories(RadTreeNode parent)
        {
            List<string> cats = HelperClasses.RemoteWrapper.GetEventCategories(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, false, true, true);
            foreach (string cat in cats)
            {
                RadTreeNode node = new RadTreeNode(GlobalString(cat), cat, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=domain&bycat=" + cat);
                node.ImageUrl = ImagePath("folder.gif");
                node.Attributes["canEdit"] = "false";
                node.Attributes["canDelete"] = "false";
                parent.Nodes.Add(node);
            }
        }

        private void LoadSystemEventGroups(RadTreeNode parent)
        {
            List<string> groups = HelperClasses.RemoteWrapper.GetSystemEventGroups(QualeLio.Global.CurrentUser);
            // An empty list is filled with the default group and saved back, so a tree always has
            // at least one group and the first view writes it to the server.
            if (groups.Count == 0)
            {
                groups.Add("@DefaultEventGroup");
                HelperClasses.RemoteWrapper.SetSystemEventGroups(QualeLio.Global.CurrentUser, groups);
            }
            foreach (string group in groups)
            {
                string disp = group;
                // Names starting with @ are resource keys and are shown translated; others are
                // shown as stored.
                if (disp.StartsWith("@"))
                    disp = GlobalString(group);
                // The stored group name, not the translated text, goes into the node value, the
                // folder attribute and the unencoded bygroup link, so @DefaultEventGroup keeps its
                // resource key everywhere except the label.
                RadTreeNode node = new RadTreeNode(disp, group, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=system&bygroup=" + group);
                node.ImageUrl = ImagePath("folder.gif");
                node.Attributes["folder"] = group;
                // System groups are marked with level system for the client rename and delete
                // scripts, as their links and AddLevel are.
                node.Attributes["level"] = "system";
                parent.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Domain groups are read for, and when empty seeded for, the current user's domain; as
        /// with system groups, the group name goes into the link without URL encoding.
        /// </summary>
        private void LoadDomainsEventGroups(RadTreeNode parent)
        {
            List<string> groups = HelperClasses.RemoteWrapper.GetDomainsEventGroups(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain);
            if (groups.Count == 0)
            {
                groups.Add("@DefaultEventGroup");
                HelperClasses.RemoteWrapper.SetDomainsEventGroups(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.domain, groups);
            }
            foreach (string group in groups)
            {
                string disp = group;
                if (disp.StartsWith("@"))
                    disp = GlobalString(group);
                RadTreeNode node = new RadTreeNode(disp, group, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=domain&bygroup=" + group);
                node.ImageUrl = ImagePath("folder.gif");
                node.Attributes["folder"] = group;
                node.Attributes["level"] = "domain";
                parent.Nodes.Add(node);
            }
        }

        /// <summary>
        /// User groups are keyed by the current user's email address. Only this loader URL-encodes
        /// the group name in the bygroup link, so a group named A&amp;B becomes bygroup=A%26B and
        /// stays one query value.
        /// </summary>
        private void LoadUsersEventGroups(RadTreeNode parent)
        {
            List<string> groups = HelperClasses.RemoteWrapper.GetUsersEventGroups(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress);
            if (groups.Count == 0)
            {
                groups.Add("@DefaultEventGroup");
                HelperClasses.RemoteWrapper.SetUsersEventGroups(QualeLio.Global.CurrentUser, QualeLio.Global.CurrentUser.EmailAddress, groups);
            }
            foreach (string group in groups)
            {
                string disp = group;
                if (disp.StartsWith("@"))
                    disp = GlobalString(group);
                RadTreeNode node = new RadTreeNode(disp, group, WebPath.VirtualAppPath + "Main/Alerts/frmAlerts.aspx?level=user&bygroup=" + HttpUtility.UrlEncode(group));
                node.ImageUrl = ImagePath("folder.gif");
                // Attributes used for javascript rename/delete
                node.Attributes["folder"] = group;
                node.Attributes["level"] = "user";
                parent.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Adds three toolbar buttons, each with a normal and a disabled image, whose client
        /// scripts call AddFolder, EditFolder and DeleteFolder respectively.
        /// </summary>
        private void LoadMBB()
        {
            MBB.AddButton("Add", "Add.png", "Add_Disabled.png", GlobalString("@AddFolder"), "AddFolder();");
            MBB.AddButton("Edit", "Edit.png", "Edit_Disabled.png", GlobalString("@EditFolder"), "EditFolder();");
            MBB.AddButton("Delete", "Delete.png", "Delete_Disabled.png", GlobalString("@DeleteFolder"), "DeleteFolder();");
        }
    }
}

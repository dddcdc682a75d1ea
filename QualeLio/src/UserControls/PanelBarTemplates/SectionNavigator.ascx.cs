namespace QualeLio.UserControls.PanelBarTemplates
{
    using System;
    using Telerik.WebControls;
    using EvbeDex.Web;
    using EvbeDex.ZallaLio.Remoting;
    using QualeLio.HelperClasses;
    using System.Collections.Generic;
    using System.IO;
    using System.Collections;

    /// <summary>
    /// Section navigator control for the side-bar
    /// </summary>
    public class SectionNavigator : SmarterPanelItem
    {
        #region Protected Members
        protected RadTreeView Nav;
        #endregion

        #region Private Methods
        /// <summary>
        /// Page load event - handles all the dynamic setups of the control
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event arguments</param>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The tree content depends on the section stored in the session. The file
            // App_Data/Navigation/<section>.xml must exist for each section name.
            Nav.LoadContentFile(String.Format("~/App_Data/Navigation/{0}.xml", NavigationSection.GetCurrentSectionName(Session)));
            // The order matters. Saved nodes and the current-node expansion have to be applied
            // before the URL and image passes, and the toggle state is applied last.
            RadHelperMail.LoadSavedNodes(Nav, Page as CustomPage);
            RadTreeNode node;
            RadHelper.FindAndExpandCurrentNode(Nav.Nodes, PageURL, out node);
            RadHelper.SetupURLsForFrame(Nav.Nodes);
            RadHelperMail.Setup(Nav, Page);
            RecursiveSetImages(Nav.Nodes);
            RadHelper.PerformTreeToggle(Nav, Session, @"SN");
        }

        /// <summary>
        /// Sets the correct images for folders and nodes, so that widths match up
        /// </summary>
        /// <param name="rtnc">Nodes to go through</param>
        protected void RecursiveSetImages(RadTreeNodeCollection rtnc)
        {
            // The loop runs over a copy, because removing nodes from rtnc while enumerating it
            // directly would break the enumeration.
            ArrayList al = new ArrayList(rtnc);
            foreach (RadTreeNode node in al)
            {
                if (!node.Visible)
                {
                    // Hidden nodes are removed together with their whole subtree, which is never
                    // visited.
                    rtnc.Remove(node);
                    continue;
                }

                if (node.Nodes.Count > 0)
                {
                    if (String.IsNullOrEmpty(node.ImageUrl))
                        node.ImageUrl = @"folder.gif";
                    RecursiveSetImages(node.Nodes);
                }
                else if (String.IsNullOrEmpty(node.ImageUrl))
                    node.ImageUrl = @"Journal.gif";

                // Only the file name is kept. Any folder in a configured ImageUrl is dropped, so
                // the tree's image base path must hold every icon.
                node.ImageUrl = Path.GetFileName(node.ImageUrl);
            }
        }
        #endregion
    }
}

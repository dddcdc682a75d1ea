using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using QualeLio;
using QualeLio.HelperClasses;
using EvbeDex.Common;
using EvbeDex.Web;

namespace EvbeDex.MasterPages.V5
{
    public partial class InnerSplit : CustomMasterPage
    {
        /// <summary>
        /// Indicates if we should use the horizontal or vertical split
        /// </summary>
        public bool verticalSplit
        {
            get
            {
                return UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).previewOnRight;
            }
        }

        /// <summary>
        /// Indicates if we should NOT show the preview
        /// </summary>
        public bool NoPreview
        {
            get
            {
                return !UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).previewUsePreview;
            }
        }

        /// <summary>
        /// Handle the OnLoad method
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // With no preview pane, the grid takes the full width and a fixed 1600px height, and
            // the split bar is hidden so nothing can be dragged.
            if (NoPreview)
            {
                Split.Width = new Unit("100%");
                PreviewPane.Visible = false;
                RadSplitBar1.Visible = false;
                GridPane.Width = new Unit("100%");
                GridPane.Height = new Unit("1600px");
            }
            else if (verticalSplit)
            {
                // Vertical split: the grid is a 300px column beside the preview, full 1600px tall.
                GridPane.Width = new Unit("300px");
                GridPane.Height = new Unit("1600px");
                Split.Orientation = RadSplitterOrientation.Vertical;
            }
            else
            {
                // Horizontal split: the grid is a 300px band above the preview, and the vertical
                // footer is hidden because it only belongs beside a side-by-side preview.
                Split.Width = new Unit("100%");
                GridPane.Width = new Unit("100%");
                GridPane.Height = new Unit("300px");
                Split.Orientation = RadSplitterOrientation.Horizontal;
                FooterVert.Visible = false;
            }

            // The common CSS and splitter setup run after the sizes above are chosen, so they see
            // the final layout for this request.
            EvbeDex.Web.HttpHandlers.CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");

            RadHelper.Setup(Split, this.Page as CustomPage);

            // The stored grid size is only restored when a preview exists; with no preview the
            // grid must stay at 100%. The orientation is passed so the cookie value is applied to
            // width or height as fits.
            if (!NoPreview)
            {
                RadHelper.ReadCookiedValuesSplit(GridPane, "SplitGrid", this.Request, verticalSplit);
            }
            RadHelper.ReadCookiedValues(PreviewPane, "SplitPreview", this.Request);

            // Only on first load, tell the parent frame which page and query string are now shown.
            // Both are escaped because they come from the request and go inside a quoted script
            // string.
            if (!IsPostBack)
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "UpdateHash", "if (parent.UpdateHash) { parent.UpdateCurrentPage('" + TextHelper.EscapeString(Request.Path) + "?" + TextHelper.EscapeString(Request.QueryString.ToString()) + "'); }", true);

            // The base load runs last, after every layout decision above is made.
            base.OnLoad(e);
        }

        /// <summary>
        /// Determines if the Hide Button Bar script it should execute by the page
        /// If the user has hid it, then execute the hide on the new page
        /// </summary>
        public String HideButtonBarIfNeeded
        {
            get
            {
                // Returns a script call that re-collapses the grid when the cookie shows the user
                // hid it. Otherwise it returns an empty string, so the page emits no call.
                if (CookieParser.GetCookieHashValue(Request, "SplitGridHid") == "true")
                {
                    return "GridCollapsed();";
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// PreRender event in order to update the search row
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // The search row is hidden by style rather than Visible, so it is still rendered and
            // can be shown again on the client.
            if (!(this.Page as CustomPage).ShowSearchRow)
                SearchRow.Style["display"] = "none";
            else
                SearchRow.Style["display"] = "";

            if ((this.Page as CustomPage).ShowShareInfo)                
                ShareInfo.Visible = true;
            else
                ShareInfo.Visible = false;

            // The keyboard search hook is only registered when the search placeholder has content
            // to act on (on key downs: browsers send no key press for a key held with Ctrl).
            if(SPH.HasControls())
                ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "CtrlShiftS", "document.onkeydown = DetectSearch;", true);

            base.OnPreRender(e);
        }
    }
}

/*
 * Registers the shared stylesheet bundle for this wizard master page on load. Just before
 * rendering, it copies the content page's TipText into the tip literal and shows the tip box only
 * when that text is non-empty.
 */
using System;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Web;
using EvbeDex.Web.HttpHandlers;
using Ajx = Telerik.WebControls;

namespace EvbeDex.MasterPages.V5
{
    public partial class Wizard : QualeLio.HelperClasses.CustomMasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Visibility is set in both branches, so the tip box depends only on the current
            // request's TipText and never on view state.
            if (!string.IsNullOrEmpty((Page as QualeLio.HelperClasses.CustomPage).TipText))
            {
                litTipText.Text = (Page as QualeLio.HelperClasses.CustomPage).TipText;
                TipTextDiv.Visible = true;
            }
            else
            {
                TipTextDiv.Visible = false;
            }
            base.OnPreRender(e);
        }
    }
}

/*
 * Hosts the Attachments panel control. On each load, the page sets a fixed title and registers the
 * shared stylesheet set "SM5;SV5;Telerik" through CommonCssHandler.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Standards;
using EvbeDex.Web;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using QualeLio.HelperClasses;
using QualeLio.UserControls.PanelBarTemplates;

namespace QualeLio.UserControls
{
	public partial class UploadAttachments : QualeLio.HelperClasses.CustomPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			//set a fake title for debugging!
			this.Title = "uploadattachments.aspx";
			CommonCssHandler.RegisterCommonCssFile(this, "SM5;SV5;Telerik");
		}
	}
}

/*
 * Points an upload frame at the attachment upload page under the application's virtual path,
 * passing ComposeGuid as the AttachGuid parameter.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace QualeLio.UserControls.PanelBarTemplates
{
	public class AttachmentsIframe : System.Web.UI.UserControl
	{
		#region Protected Variables
		protected System.Web.UI.HtmlControls.HtmlGenericControl UploadIFrame;
		#endregion

		#region Private Variables
		#endregion
		#region Private Properties
		#endregion
		#region Private Functions
		#endregion

		/// <summary>
		/// Must be set before Load, because Page_Load reads it to build the frame address.
		/// </summary>
		public string ComposeGuid = "";

		#region Protected Methods
		protected void Page_Load(object sender, System.EventArgs e)
		{
			UploadIFrame.Attributes["src"] = EvbeDex.Web.WebPath.VirtualAppPath+"UserControls/UploadAttachments.aspx?AttachGuid=" + ComposeGuid;
		}
		#endregion
	}
}

namespace QualeLio.UserControls
{
	public partial class UploadAttachments
	{
		protected QualeLio.UserControls.PanelBarTemplates.Attachments Attachments;
	}
}

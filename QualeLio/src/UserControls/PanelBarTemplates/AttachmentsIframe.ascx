<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.AttachmentsIframe" %>
<iframe id="UploadIFrame" runat="server" frameborder="0" width="100%" height="300"></iframe>

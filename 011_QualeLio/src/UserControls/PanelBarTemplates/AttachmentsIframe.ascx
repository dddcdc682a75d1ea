<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.AttachmentsIframe" %>
<span id="UploadIFrame" runat="server"></span>

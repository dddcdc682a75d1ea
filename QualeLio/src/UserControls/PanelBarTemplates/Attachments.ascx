<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Attachments" %>
<table>
	<tr><td><evb:GlobalizedLabel ID="Gl0" runat="server" ResourceIDGlobal="@AttachFile" /></td><td><input type="file" id="fiUpload" runat="server" /></td></tr>
	<tr><td></td><td><evb:ButtonBarIcon ID="UploadButton" OnClick="UploadButton_Click" runat="server" ResourceIDGlobal="@Upload" ImageFile="Icons/Upload.png" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@Attachments" /></td><td><asp:Table ID="tblAttachments" runat="server" EnableViewState="false" /><asp:Literal ID="NoAttachmentsLabel" runat="server" EnableViewState="false" /></td></tr>
</table>
<rad:RadProgressManager ID="Radprogressmanager1" runat="server" />
<rad:RadProgressArea ID="RadprogressArea1" runat="server" />
<asp:TextBox ID="txtAttachmentData" runat="server" style="display:none" />

<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.Attachments" %>
<evb:GlobalizedLabel ID="Gl0" runat="server" />
<input type="file" id="fiUpload" runat="server" />
<evb:ButtonBarIcon ID="UploadButton" OnClick="UploadButton_Click" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<asp:Table ID="tblAttachments" runat="server" />
<asp:Literal ID="NoAttachmentsLabel" runat="server" />
<rad:RadProgressManager ID="Radprogressmanager1" runat="server" />
<rad:RadProgressArea ID="RadprogressArea1" runat="server" />
<asp:TextBox ID="txtAttachmentData" runat="server" />

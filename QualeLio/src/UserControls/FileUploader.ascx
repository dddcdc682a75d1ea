<%@ Control Language="C#" Inherits="QualeLio.UserControls.FileUploader" %>
<input type="file" id="FileInput" runat="server" /> <asp:Label ID="MaxSizeLabel" runat="server" />

<%@ Page Language="C#" Inherits="QualeLio.About.Checkup" %>
<html><head><title></title></head><body><form id="Form1" runat="server">
<asp:Label ID="Results" runat="server" />
</form></body></html>

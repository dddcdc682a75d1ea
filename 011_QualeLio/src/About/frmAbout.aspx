<%@ Page Language="C#" Inherits="QualeLio.About.frmAbout" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<asp:Literal ID="ProductName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:Literal ID="ProductVersion" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<a id="STLink" runat="server"></a>
</form></body></html>

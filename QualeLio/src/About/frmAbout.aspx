<%@ Page Language="C#" Inherits="QualeLio.About.frmAbout" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<table>
	<tr><td colspan="2"><asp:Literal ID="ProductName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Version" /></td><td><asp:Literal ID="ProductVersion" runat="server" /></td></tr>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@AllRightsReserved" /></td></tr>
	<tr><td colspan="2"><a id="STLink" runat="server" target="_blank"><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@ProductWebsite" /></a></td></tr>
	<tr><td colspan="2"><a href="Checkup.aspx"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SystemCheckup" /></a></td></tr>
</table>
</form></body></html>

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmHostnameAdd" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmHostNames.aspx" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><asp:TextBox ID="txtIP" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@HostName" /></td><td><asp:TextBox ID="txtHostname" runat="server" /></td></tr>
</table>
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmAddGatewayIP" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Or" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@IPRange" /></td><td><evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" /> <evb:GlobalizedLabel runat="server" ResourceIDGlobal="@To" /> <evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Description" /></td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
</table>
</asp:Content>

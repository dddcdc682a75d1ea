<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmtpAuthBypass" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server">
	<evb:ButtonBarIcon ID="AddWhiteIPImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmSmtpAuthBypass.aspx?add=true" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" NavigateTarget="doubleclick" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<div id="divAdd" runat="server">
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmSmtpAuthBypass.aspx" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@IPRange" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@IPRangeStart" /></td><td><evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@IPRangeEnd" /></td><td><evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Description" /></td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
</table>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>

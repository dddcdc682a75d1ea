<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmartHost" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server">
	<evb:ButtonBarIcon ID="AddTextImageButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmSmartHost.aspx?add=true" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<div id="divAdd" runat="server">
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
</div>
<div id="divAdd2" runat="server">
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmSmartHost.aspx" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" /></td></tr>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Or" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@IPRange" /></td><td><evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" /> <evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@To" /> <evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" /></td></tr>
</table>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>

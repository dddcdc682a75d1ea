<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDomainForwards" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server">
	<evb:ButtonBarIcon ID="AddServerButton" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" NavigateURL="frmDomainForwards.aspx?add=true" />
	<evb:ButtonBarEditIcon ID="btnEdit" runat="server" NavigateTarget="doubleclick" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<div id="divAdd" runat="server">
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
</div>
<div id="divAdd2" runat="server">
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmDomainForwards.aspx" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@IPAddress" /></td><td><asp:TextBox ID="TargetBox" runat="server" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkBypassGreylist" runat="server" ResourceIDGlobal="@BypassGreylisting" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDPage="DomainsToForward" /></td><td><asp:TextBox ID="DomainsList" runat="server" TextMode="MultiLine" Rows="6" /></td></tr>
	<tr><td></td><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@OneDomainPerLine" /></td></tr>
</table>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>

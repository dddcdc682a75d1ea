<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmSpamLists" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SpamCheck" /></td><td><asp:Label ID="lblCheck" runat="server" /><asp:TextBox ID="txtName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@LookupDomain" /></td><td><asp:TextBox ID="txtLookup" runat="server" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkFiltering" runat="server" ResourceIDGlobal="@EnableFiltering" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkBlocking" runat="server" ResourceIDGlobal="@EnableBlocking" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkOutgoing" runat="server" ResourceIDGlobal="@EnableOutgoingSpamBlocking" /></td></tr>
</table>
<asp:Table ID="tblWeights" runat="server" />
<asp:HyperLink ID="lnkAddHeader" runat="server" NavigateUrl="frmCustomHeader.aspx"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@AddCustomHeader" /></asp:HyperLink>
<asp:Table ID="tblHeaders" runat="server" />
</asp:Content>

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContactConflict" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnNewContact" runat="server" ResourceIDGlobal="@AddAsNewContact" ImageFile="Add.png" />
	<evb:ButtonBarIcon ID="btnReplaceContact" runat="server" ResourceIDGlobal="@ReplaceCheckedContact" ImageFile="Replace.png" />
	<evb:ButtonBarIcon ID="btnSkip" runat="server" ResourceIDGlobal="@Skip" ImageFile="Skip.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel ID="lblNewContactTitle" runat="server" ResourceIDGlobal="@NewContact" /></td></tr>
	<tr><td><asp:Table ID="tblNewContact" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@ExistingContacts" /></td></tr>
	<tr><td><evb:HyperContextMenu ID="HyperContextMenu1" runat="server" /><hyper:HyperGrid ID="HyperGrid1" runat="server" /></td></tr>
	<tr><td><asp:LinkButton ID="lnkRefresh" runat="server"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ShowCheckedContact" /></asp:LinkButton></td></tr>
	<tr><td><asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel><asp:Table ID="tblReplacement" runat="server" /></td></tr>
</table>
</asp:Content>

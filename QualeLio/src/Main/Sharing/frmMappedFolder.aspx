<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Sharing.frmMappedFolder" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnConnect" runat="server" ResourceIDGlobal="@Connect" ImageFile="Connect.png" />
	<evb:ButtonBarIcon ID="btnCancel" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel ID="lblFolderTypeLabel" runat="server" ResourceIDGlobal="@Type" /></td><td><asp:Label ID="lblFolderType" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblFolderUsernameLabel" runat="server" ResourceIDGlobal="@Owner" /></td><td><asp:Label ID="lblFolderUsername" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblFolderOriginalNameLabel" runat="server" ResourceIDGlobal="@OriginalName" /></td><td><asp:Label ID="lblFolderOriginalName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblFolderAccessLabel" runat="server" ResourceIDGlobal="@Access" /></td><td><asp:Label ID="lblFolderAccess" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="lblFolderFriendlyNameLabel" runat="server" ResourceIDGlobal="@FriendlyName" /></td><td><asp:TextBox ID="txtFolderFriendlyName" runat="server" /></td></tr>
</table>
</asp:Content>

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmAddRss" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveNewFeed" OnClick="SaveNewFeed_Click" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<table>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@Folder" /></td><td><asp:DropDownList ID="ddFolders" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="gl1" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="NewFeedName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="gl0" runat="server" ResourceIDGlobal="@URL" /></td><td><asp:TextBox ID="NewFeedURL" runat="server" /></td></tr>
</table>
</asp:Content>

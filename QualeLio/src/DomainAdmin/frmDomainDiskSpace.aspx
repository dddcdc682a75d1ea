<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainDiskSpace" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<uc:SkinTextImageButton ID="GetReportButton" runat="server" ResourceIDGlobal="@GetReport" ImageFile="Report.png" />
</div>
<table>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@DiskSpace" /></td></tr>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@DiskSpaceHelp" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@SortBy" /></td><td><asp:DropDownList ID="SortList" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="SortDescendingCheck" runat="server" /><evb:GlobalizedLabel runat="server" AssociatedControlID="SortDescendingCheck" ResourceIDGlobal="@SortDescending" /></td></tr>
</table>
<table id="UserStatsTable" runat="server">
	<tr><td><asp:Image ID="imgUserChart" runat="server" /></td></tr>
	<tr><td><evb:HoverGrid ID="HoverGridUser" runat="server" AutoGenerateColumns="false" ShowFooter="true"><Columns>
		<asp:BoundColumn DataField="rank" />
		<asp:BoundColumn DataField="Title" />
		<asp:BoundColumn DataField="SpaceUsedFriendly" />
	</Columns></evb:HoverGrid></td></tr>
</table>
</asp:Content>

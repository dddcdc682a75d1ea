<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmDiskUsageReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" ResourceIDGlobal="@GetReport" />
<table>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@ReportOptions" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@SortBy" /></td><td><asp:DropDownList ID="SortList" runat="server" /> <asp:CheckBox ID="SortDescendingCheck" runat="server" /></td></tr>
</table>
<table id="ResultsTable" runat="server" visible="false">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Results" /></td></tr>
	<tr><td><asp:Image ID="imgChart" runat="server" /></td></tr>
	<tr><td>
		<evb:HoverGrid ID="HoverGridStats" runat="server" AutoGenerateColumns="false"><Columns>
			<asp:BoundColumn DataField="rank" />
			<asp:HyperLinkColumn DataTextField="DomainName" DataNavigateUrlField="viewURL" />
			<asp:BoundColumn DataField="SpaceUsedFriendly" />
		</Columns></evb:HoverGrid>
	</td></tr>
</table>
</asp:Content>

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmDomainStatistics" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" ResourceIDGlobal="@GetReport" />
<table>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@StartDate" /></td><td><uc:PopupCalendar ID="calStartDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@EndDate" /></td><td><uc:PopupCalendar ID="calStopDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@SortBy" /></td><td><asp:DropDownList ID="SortList" runat="server" /> <asp:CheckBox ID="SortDescendingCheck" runat="server" /></td></tr>
</table>
<table id="ResultsTable" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Results" /></td></tr>
	<tr><td><asp:Image ID="imgChart" runat="server" /></td></tr>
	<tr><td>
		<evb:HoverGrid ID="HoverGridStats" runat="server" AutoGenerateColumns="false"><Columns>
			<asp:BoundColumn DataField="rank" />
			<asp:HyperLinkColumn DataTextField="DomainName" DataNavigateUrlField="viewURL" />
			<asp:BoundColumn DataField="BytesReceivedFriendly" />
			<asp:BoundColumn DataField="BytesSentFriendly" />
			<asp:BoundColumn DataField="MessagesReceived" />
			<asp:BoundColumn DataField="MessagesSent" />
			<asp:BoundColumn DataField="SpaceUsedFriendly" />
		</Columns></evb:HoverGrid>
	</td></tr>
</table>
</asp:Content>

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainBandwidth" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<uc:SkinTextImageButton ID="GetReportButton" runat="server" ResourceIDGlobal="@GetReport" ImageFile="Report.png" />
</div>
<table>
	<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel8" runat="server" ResourceIDGlobal="@DateRange" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@StartDate" /></td><td><uc:PopupCalendar ID="calStartDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@EndDate" /></td><td><uc:PopupCalendar ID="calEndDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@SortBy" /></td><td><asp:DropDownList ID="SortList" runat="server" /></td></tr>
	<tr><td></td><td><asp:CheckBox ID="SortDescendingCheck" runat="server" /><evb:GlobalizedLabel runat="server" AssociatedControlID="SortDescendingCheck" ResourceIDGlobal="@SortDescending" /></td></tr>
</table>
<div id="summarytable" runat="server">
	<div><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Totals" /></div>
	<evb:HoverGrid ID="HoverGridTotals" runat="server" AutoGenerateColumns="false"><Columns>
		<asp:TemplateColumn />
		<asp:BoundColumn DataField="Title" />
		<asp:BoundColumn DataField="BytesReceivedFriendly" />
		<asp:BoundColumn DataField="BytesSentFriendly" />
		<asp:BoundColumn DataField="MessagesReceived" />
		<asp:BoundColumn DataField="MessagesSent" />
	</Columns></evb:HoverGrid>
</div>
<div id="UserStatsTable" runat="server">
	<div><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Users" /></div>
	<asp:Image ID="imgUserChart" runat="server" />
	<evb:HoverGrid ID="HoverGridUser" runat="server" AutoGenerateColumns="false" ShowFooter="true"><Columns>
		<asp:BoundColumn DataField="rank" />
		<asp:BoundColumn DataField="Title" />
		<asp:BoundColumn DataField="BytesReceivedFriendly" />
		<asp:BoundColumn DataField="BytesSentFriendly" />
		<asp:BoundColumn DataField="MessagesReceived" />
		<asp:BoundColumn DataField="MessagesSent" />
	</Columns></evb:HoverGrid>
</div>
<div id="AliasStatsTable" runat="server">
	<div><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Aliases" /></div>
	<asp:Image ID="imgAliasChart" runat="server" />
	<evb:HoverGrid ID="HoverGridAlias" runat="server" AutoGenerateColumns="false" ShowFooter="true"><Columns>
		<asp:BoundColumn DataField="rank" />
		<asp:BoundColumn DataField="Title" />
		<asp:BoundColumn DataField="BytesReceivedFriendly" />
		<asp:BoundColumn DataField="BytesSentFriendly" />
		<asp:BoundColumn DataField="MessagesReceived" />
		<asp:BoundColumn DataField="MessagesSent" />
	</Columns></evb:HoverGrid>
</div>
<div id="OtherStatsTable" runat="server">
	<div><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@Other" /></div>
	<asp:Image ID="imgOtherChart" runat="server" />
	<evb:HoverGrid ID="HoverGridOther" runat="server" AutoGenerateColumns="false" ShowFooter="true"><Columns>
		<asp:BoundColumn DataField="rank" />
		<asp:BoundColumn DataField="Title" />
		<asp:BoundColumn DataField="BytesReceivedFriendly" />
		<asp:BoundColumn DataField="BytesSentFriendly" />
		<asp:BoundColumn DataField="MessagesReceived" />
		<asp:BoundColumn DataField="MessagesSent" />
	</Columns></evb:HoverGrid>
</div>
</asp:Content>

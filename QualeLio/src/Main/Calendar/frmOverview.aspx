<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Calendar.frmOverview" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="ShPH" runat="server">
<asp:Literal ID="ShareLiteral" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddEventButton" runat="server" ResourceIDGlobal="@NewEvent" ImageFile="Add.png" />
	<evb:ButtonBarIcon ID="PreviousImageButton" runat="server" ResourceIDGlobal="@Previous" ImageFile="Previous.png" />
	<evb:ButtonBarIcon ID="NextImageButton" runat="server" ResourceIDGlobal="@Next" ImageFile="Next.png" />
	<evb:ButtonBarIcon ID="OutlookButton" runat="server" ResourceIDGlobal="@AddToOutlook" ImageFile="Outlook.png" />
	<evb:ButtonBarIcon ID="PrintButton" runat="server" ResourceIDGlobal="@Print" ImageFile="Print.png" ClientSideScriptOnClick="window.print();" />
	<asp:LinkButton ID="lnkRefresh" runat="server"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Refresh" /></asp:LinkButton>
</div>
<rad:RadMenu ID="rightClickMenu" runat="server" Visible="false">
	<Items>
		<rad:RadMenuItem ID="menuEdit" runat="server" Text="@Edit" Value="edit" />
		<rad:RadMenuItem ID="menuDelete" runat="server" Text="@Delete" Value="delete" />
	</Items>
</rad:RadMenu>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table id="CalendarTable" runat="server">
	<tr>
		<td valign="top">
			<table>
				<tr id="dayView" runat="server"><td><asp:Literal ID="dayLiteral" runat="server" /></td></tr>
				<tr id="multiDaysView" runat="server">
					<td>
						<table>
							<asp:Repeater ID="multiDaysRepeater" runat="server">
								<ItemTemplate><tr><td><%# Eval("day") %></td><td><%# Eval("dayOfWeek") %></td><td><%# Eval("events") %></td></tr></ItemTemplate>
							</asp:Repeater>
						</table>
					</td>
				</tr>
				<tr id="monthView" runat="server"><td><rad:RadCalendar ID="MainCalendar" OnDayRender="MainCalendar_DayRender" runat="server" /></td></tr>
			</table>
		</td>
		<td valign="top">
			<table id="tblDate" runat="server">
				<tr id="tblDateMonth" runat="server"><td></td></tr>
				<tr id="RowCal" runat="server"><td><rad:RadCalendar ID="Calendar2" ShowRowHeaders="true" EnableViewSelector="true" OnSelectionChanged="Calendar2_SelectionChanged" OnDefaultViewChanged="Calendar2_DefaultViewChanged" OnDayRender="Calendar2_DayRender" runat="server" /></td></tr>
				<tr id="tblDateYear" runat="server"><td></td></tr>
			</table>
			<table id="RowCalTable2" runat="server">
				<tr id="tblDateMonth2" runat="server"><td></td></tr>
				<tr id="RowCal2" runat="server"><td><rad:RadCalendar ID="RightCalendar2" OnDayRender="RightCalendar2_DayRender" runat="server" /></td></tr>
			</table>
			<table id="LegendTable" runat="server">
				<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Legend" /></td></tr>
				<tr><td><asp:Image ID="monthSelectImage" runat="server" /></td><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@SelectMonth" /></td></tr>
				<tr><td><asp:Image ID="weekSelectImage" runat="server" /></td><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@SelectWeek" /></td></tr>
				<tr><td></td><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Today" /></td></tr>
				<tr><td></td><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@DaysWithEvents" /></td></tr>
				<tr><td></td><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@SelectedDays" /></td></tr>
			</table>
		</td>
	</tr>
</table>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// the functions the code's new-event button and event links call: an event opens in a popup (the user's default), which calls UpdateGrid here once it saved
function OpenNewMessage(url, width, height) { window.open(url, '_blank', 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes'); }
function OpenUniqueNewMessage(url, width, height, name) { window.open(url, 'event' + String(name).replace(/\W/g, ''), 'width=' + width + ',height=' + height + ',resizable=yes,scrollbars=yes'); }
function UpdateGrid() { window.location.href = window.location.href; }
</script>
</asp:Content>

<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.ReportOptions" %>
<table>
	<tr><td>
		<asp:Panel ID="RadCal" runat="server">
			<div><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@DateRange" /></div>
			<rad:RadCalendar ID="RadCalendar1" runat="server" AutoPostBack="true" OnSelectionChanged="RadCalendar1_SelectionChanged" />
			<asp:LinkButton ID="ShowDateRange" runat="server" OnClick="ShowDateRange_Click"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ChooseDates" /></asp:LinkButton>
		</asp:Panel>
		<asp:Panel ID="RadDatePicker" runat="server" Visible="false">
			<table>
				<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@StartDate" /></td><td><rad:RadDatePicker ID="RadStartDate" runat="server" /></td></tr>
				<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@EndDate" /></td><td><rad:RadDatePicker ID="RadEndDate" runat="server" /></td></tr>
			</table>
			<asp:LinkButton ID="ShowCalendar" runat="server" OnClick="ShowCalendar_Click"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ShowCalendar" /></asp:LinkButton>
		</asp:Panel>
	</td></tr>
	<tr><td>
		<asp:Panel ID="MaxRows" runat="server" Visible="false"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Rows" /> <asp:DropDownList ID="MaxRowsList" runat="server" /></asp:Panel>
		<asp:Panel ID="SortChoice" runat="server" Visible="false">
			<div><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SortBy" /> <asp:DropDownList ID="SortList" runat="server" /></div>
			<asp:Panel ID="SortOrder" runat="server" Visible="false"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SortOrder" /> <asp:DropDownList ID="SortOrderList" runat="server" /></asp:Panel>
		</asp:Panel>
		<asp:Panel ID="ChartChoice" runat="server" Visible="false"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Chart" /> <asp:DropDownList ID="ChartList" runat="server" /></asp:Panel>
		<asp:Panel ID="Value1" runat="server" Visible="false"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Value1" /> <asp:DropDownList ID="Value1List" runat="server" /></asp:Panel>
		<asp:Panel ID="Value2" runat="server" Visible="false"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Value2" /> <asp:DropDownList ID="Value2List" runat="server" /></asp:Panel>
		<asp:Panel ID="GroupBy" runat="server" Visible="false"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@GroupBy" /> <asp:DropDownList ID="GroupByList" runat="server" /></asp:Panel>
		<asp:Label ID="lblStartingGroupBy" runat="server" Visible="false" />
	</td></tr>
	<tr><td><evb:ButtonBarIcon ID="GenReportButton" runat="server" ResourceIDGlobal="@GetReport" ImageFile="Report.png" OnClick="GenReportButton_Click" /></td></tr>
</table>

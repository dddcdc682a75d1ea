<%@ Control Language="C#" Inherits="QualeLio.UserControls.PanelBarTemplates.ReportOptions" %>
<asp:Panel ID="RadCal" runat="server">
	<rad:RadCalendar ID="RadCalendar1" runat="server" AutoPostBack="true" OnSelectionChanged="RadCalendar1_SelectionChanged" />
	<asp:LinkButton ID="ShowDateRange" runat="server" Text="..." OnClick="ShowDateRange_Click" />
</asp:Panel>
<asp:Panel ID="RadDatePicker" runat="server" Visible="false">
	<rad:RadDatePicker ID="RadStartDate" runat="server" />
	<rad:RadDatePicker ID="RadEndDate" runat="server" />
	<asp:LinkButton ID="ShowCalendar" runat="server" Text="..." OnClick="ShowCalendar_Click" />
</asp:Panel>
<asp:Panel ID="MaxRows" runat="server"><asp:DropDownList ID="MaxRowsList" runat="server" /></asp:Panel>
<asp:Panel ID="SortChoice" runat="server">
	<asp:DropDownList ID="SortList" runat="server" />
	<asp:Panel ID="SortOrder" runat="server"><asp:DropDownList ID="SortOrderList" runat="server" /></asp:Panel>
</asp:Panel>
<asp:Panel ID="ChartChoice" runat="server"><asp:DropDownList ID="ChartList" runat="server" /></asp:Panel>
<asp:Panel ID="Value1" runat="server"><asp:DropDownList ID="Value1List" runat="server" /></asp:Panel>
<asp:Panel ID="Value2" runat="server"><asp:DropDownList ID="Value2List" runat="server" /></asp:Panel>
<asp:Panel ID="GroupBy" runat="server"><asp:DropDownList ID="GroupByList" runat="server" /></asp:Panel>
<asp:Label ID="lblStartingGroupBy" runat="server" Visible="false" />
<asp:Button ID="GenReportButton" runat="server" OnClick="GenReportButton_Click" />

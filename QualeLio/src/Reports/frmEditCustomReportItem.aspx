<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditCustomReportItem" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveIcon" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveIcon_Click" />
	<evb:ButtonBarIcon ID="CancelIcon" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" OnClick="CancelIcon_Click" />
</div>
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table>
	<tr><td><evb:GlobalizedLabel ID="ReportItemLabel" runat="server" ResourceIDGlobal="@ReportItem" /></td><td><asp:DropDownList ID="drpReportItem" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpReportItem_SelectedIndexChanged" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="NameLabel" runat="server" ResourceIDGlobal="@Name" /></td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
	<tr id="DateRange" runat="server" visible="false"><td><evb:GlobalizedLabel ID="lblDateRange" runat="server" ResourceIDGlobal="@DefaultDateRange" /></td><td><asp:DropDownList ID="drpDateRange" runat="server" /></td></tr>
	<tr id="RowsRow" runat="server"><td><evb:GlobalizedLabel ID="RowsLabel" runat="server" ResourceIDGlobal="@Rows" /></td><td><asp:DropDownList ID="drpRows" runat="server" /></td></tr>
	<tr id="SortByRow" runat="server"><td><evb:GlobalizedLabel ID="SortByLabel" runat="server" ResourceIDGlobal="@SortBy" /></td><td><asp:DropDownList ID="drpSortBy" runat="server" /></td></tr>
	<tr id="SortOrderRow" runat="server"><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SortOrder" /></td><td><asp:DropDownList ID="drpSortOrder" runat="server" /></td></tr>
	<tr id="ChartRow" runat="server"><td><evb:AutoLabel ID="ChartLabel" runat="server" Text="@Chart" /></td><td><asp:DropDownList ID="drpChart" runat="server" /></td></tr>
	<tr id="Value1Row" runat="server"><td><evb:AutoLabel ID="Value1Label" runat="server" Text="@Value1" /></td><td><asp:DropDownList ID="drpValue1" runat="server" /></td></tr>
	<tr id="Value2Row" runat="server"><td><evb:AutoLabel ID="Value2Label" runat="server" Text="@Value2" /></td><td><asp:DropDownList ID="drpValue2" runat="server" /></td></tr>
	<tr id="GroupByRow" runat="server"><td><evb:AutoLabel ID="GroupByLabel" runat="server" Text="@GroupBy" /></td><td><asp:DropDownList ID="drpGroupBy" runat="server" /></td></tr>
</table>
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.Reports.frmEditCustomReportItem" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<evb:GlobalizedLabel ID="ReportItemLabel" runat="server" />
<asp:DropDownList ID="drpReportItem" runat="server" />
<evb:GlobalizedLabel ID="NameLabel" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<evb:GlobalizedLabel ID="lblDateRange" runat="server" />
<asp:DropDownList ID="drpDateRange" runat="server" />
<evb:GlobalizedLabel ID="RowsLabel" runat="server" />
<asp:DropDownList ID="drpRows" runat="server" />
<evb:GlobalizedLabel ID="SortByLabel" runat="server" />
<asp:DropDownList ID="drpSortBy" runat="server" />
<asp:DropDownList ID="drpSortOrder" runat="server" />
<evb:AutoLabel ID="ChartLabel" runat="server" />
<asp:DropDownList ID="drpChart" runat="server" />
<evb:AutoLabel ID="Value1Label" runat="server" />
<asp:DropDownList ID="drpValue1" runat="server" />
<evb:AutoLabel ID="Value2Label" runat="server" />
<asp:DropDownList ID="drpValue2" runat="server" />
<evb:AutoLabel ID="GroupByLabel" runat="server" />
<asp:DropDownList ID="drpGroupBy" runat="server" />
<table><tr id="DateRange" runat="server"><td></td></tr><tr id="RowsRow" runat="server"><td></td></tr><tr id="SortByRow" runat="server"><td></td></tr><tr id="SortOrderRow" runat="server"><td></td></tr><tr id="ChartRow" runat="server"><td></td></tr><tr id="Value1Row" runat="server"><td></td></tr><tr id="Value2Row" runat="server"><td></td></tr><tr id="GroupByRow" runat="server"><td></td></tr></table>
</asp:Content>

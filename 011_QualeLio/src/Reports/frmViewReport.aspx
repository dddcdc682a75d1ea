<%@ Page Language="C#" Inherits="QualeLio.Reports.frmViewReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ReportOptions" Src="~/UserControls/PanelBarTemplates/ReportOptions.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddFavoritesIcon" runat="server" />
<evb:ButtonBarIcon ID="EmailIcon" runat="server" />
<evb:ButtonBarIcon ID="ExportIcon" runat="server" />
<evb:ButtonBarIcon ID="ManageItemsIcon" runat="server" OnClick="ManageItemsIcon_Click" />
<evb:ButtonBarIcon ID="DeleteReportIcon" runat="server" />
<evb:ButtonBarIcon ID="PrinterIcon" runat="server" />
<evb:ButtonBarIcon ID="BackIcon" runat="server" />
<asp:Literal ID="BreadCrumbLiteral" runat="server" />
<rad:RadSplitter ID="RadSplitter1" runat="server" />
<rad:RadPane ID="ContentLeftPanel" runat="server" />
<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Literal ID="litReport" runat="server" />
<asp:Timer ID="tmrAutoRefresh" runat="server" OnTick="tmrAutoRefresh_Tick" />
<rad:RadSplitBar ID="VertSplit1" runat="server" />
<rad:RadPane ID="ContentRightPanel" runat="server" />
<ascx:ReportOptions ID="ReportOptions1" runat="server" />
<rad:RadWindowManager ID="RadWindowManager1" runat="server" />
<rad:RadWindow ID="AddFavoriteReportWindow" runat="server" />
<rad:RadWindow ID="ExportReportWindow" runat="server" />
<rad:RadWindow ID="AddEmailReportWindow" runat="server" />
</asp:Content>

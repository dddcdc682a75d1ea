<%@ Page Language="C#" Inherits="QualeLio.Reports.frmViewReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<%@ Register TagPrefix="ascx" TagName="ReportOptions" Src="~/UserControls/PanelBarTemplates/ReportOptions.ascx" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="AddFavoritesIcon" runat="server" ResourceIDGlobal="@AddToFavorites" ImageFile="Favorites.png" />
	<evb:ButtonBarIcon ID="EmailIcon" runat="server" ResourceIDGlobal="@Email" ImageFile="Email.png" />
	<evb:ButtonBarIcon ID="ExportIcon" runat="server" ResourceIDGlobal="@Export" ImageFile="Export.png" />
	<evb:ButtonBarIcon ID="ManageItemsIcon" runat="server" ResourceIDGlobal="@ManageItems" ImageFile="Icons/Edit.png" OnClick="ManageItemsIcon_Click" Visible="false" />
	<evb:ButtonBarIcon ID="DeleteReportIcon" runat="server" ResourceIDGlobal="@Delete" ImageFile="Icons/Delete.png" Visible="false" />
	<evb:ButtonBarIcon ID="PrinterIcon" runat="server" ResourceIDGlobal="@Print" ImageFile="Print.png" />
	<evb:ButtonBarIcon ID="BackIcon" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" Visible="false" />
</div>
<asp:Literal ID="BreadCrumbLiteral" runat="server" />
<rad:RadSplitter ID="RadSplitter1" runat="server" Orientation="Vertical">
	<rad:RadPane ID="ContentLeftPanel" runat="server">
		<asp:UpdatePanel ID="UP1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
		<asp:Literal ID="litReport" runat="server" />
		<asp:Timer ID="tmrAutoRefresh" runat="server" Enabled="false" />
	</rad:RadPane>
	<rad:RadSplitBar ID="VertSplit1" runat="server" />
	<rad:RadPane ID="ContentRightPanel" runat="server">
		<ascx:ReportOptions ID="ReportOptions1" runat="server" />
	</rad:RadPane>
</rad:RadSplitter>
<rad:RadWindowManager ID="RadWindowManager1" runat="server">
	<rad:RadWindow ID="AddFavoriteReportWindow" runat="server" />
	<rad:RadWindow ID="ExportReportWindow" runat="server" />
	<rad:RadWindow ID="AddEmailReportWindow" runat="server" />
</rad:RadWindowManager>
</asp:Content>
<asp:Content ContentPlaceHolderID="Scripts" runat="server">
<script type="text/javascript">
// the report's buttons (their calls are set by the page): each opens its page in a window of its own
function OpenReportWindow(url) { window.open(url, '_blank', 'width=760,height=560,resizable=yes,scrollbars=yes'); }
function AddFavoritePopup(id) { OpenReportWindow('<%= ResolveUrl("~/UserControls/Popups/frmAddFavoriteReport.aspx") %>?<%= ReportLevel %>reportID=' + encodeURIComponent(id)); }
function PrintReport(type, id) { OpenReportWindow('<%= ResolveUrl("~/Reports/frmPrintPreview.aspx") %>?type=' + encodeURIComponent(type) + '&reportId=' + encodeURIComponent(id)); }
function ExportReportPopup(id, type, domain, user) { OpenReportWindow('<%= ResolveUrl("~/UserControls/Popups/frmExportReport.aspx") %>?<%= ReportLevel %>reportID=' + encodeURIComponent(id) + '&reportType=' + encodeURIComponent(type) + (domain ? '&domain=' + encodeURIComponent(domain) : '') + (user ? '&user=' + encodeURIComponent(user) : '')); }
function EmailReportPopup(id, type, domain, user) { location.href = '<%= ResolveUrl("~/Reports/frmEditEmailReport.aspx") %><%= isUser ? "?level=user" : "" %>'; }
function DeleteReportPopup(id, type) { OpenReportWindow('<%= ResolveUrl("~/UserControls/Popups/frmDeleteConfirm.aspx") %>?<%= ReportLevel %>' + (type == 'custom' ? 'customId=' : 'favoriteId=') + encodeURIComponent(id)); }
</script>
</asp:Content>

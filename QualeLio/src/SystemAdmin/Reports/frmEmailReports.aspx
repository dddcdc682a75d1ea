<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmEmailReports" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="AddReportImageButton" runat="server" ResourceIDGlobal="@AddReport" NavigateURL="../../Reports/frmEditEmailReport.aspx" />
<evb:HoverGrid ID="HoverGridResults" runat="server" AutoGenerateColumns="false"><Columns>
	<asp:HyperLinkColumn DataTextField="report" DataNavigateUrlField="editURL" />
	<asp:BoundColumn DataField="email" />
	<asp:BoundColumn DataField="deleteLink" />
	<asp:BoundColumn />
</Columns></evb:HoverGrid>
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmDiskUsageReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="SortList" runat="server" />
<asp:CheckBox ID="SortDescendingCheck" runat="server" />
<table id="ResultsTable" runat="server"></table>
<asp:Image ID="imgChart" runat="server" />
<evb:HoverGrid ID="HoverGridStats" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="rank" />
<asp:HyperLinkColumn DataTextField="DomainName" DataNavigateUrlField="viewURL" />
<asp:BoundColumn DataField="SpaceUsedFriendly" />
</Columns></evb:HoverGrid>
</asp:Content>

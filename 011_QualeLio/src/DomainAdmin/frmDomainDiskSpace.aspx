<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainDiskSpace" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="SortList" runat="server" />
<asp:CheckBox ID="SortDescendingCheck" runat="server" />
<table id="UserStatsTable" runat="server"><tr><td></td></tr></table>
<asp:Image ID="imgUserChart" runat="server" />
<evb:HoverGrid ID="HoverGridUser" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="rank" />
<asp:BoundColumn DataField="Title" />
<asp:BoundColumn DataField="SpaceUsedFriendly" />
</Columns></evb:HoverGrid>
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmConnections" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnBlacklist" runat="server" />
<evb:ButtonBarIcon ID="GetReportButton" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>

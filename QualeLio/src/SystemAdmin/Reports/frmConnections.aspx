<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmConnections" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnBlacklist" runat="server" ResourceIDGlobal="@Blacklist" ImageFile="Blacklist.png" NavigateURL="../frmBlackListAdd.aspx?add=blacklist" />
<evb:ButtonBarIcon ID="GetReportButton" runat="server" ResourceIDGlobal="@Refresh" ImageFile="Refresh.png" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>

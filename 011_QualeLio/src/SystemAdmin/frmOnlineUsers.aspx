<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmOnlineUsers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="EndSessionButton" runat="server" />
<evb:ButtonBarIcon ID="DisableButton" runat="server" />
<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" />
<evb:ButtonBarIcon ID="GetReportButton" runat="server" />
<evb:GlobalizedLabel ID="lblSearch" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<asp:DropDownList ID="lstColumn" runat="server" />
<evb:ButtonBarIcon ID="btnGo" runat="server" />
<evb:ButtonBarIcon ID="btnClear" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmOnlineUsers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="EndSessionButton" runat="server" ResourceIDGlobal="@EndSession" ImageFile="EndSession.png" />
<evb:ButtonBarIcon ID="DisableButton" runat="server" ResourceIDGlobal="@DisableUser" ImageFile="Disable.png" />
<evb:ButtonBarIcon ID="btnShowHideSearchBar" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" Visible="false" />
<evb:ButtonBarIcon ID="GetReportButton" runat="server" ResourceIDGlobal="@Refresh" ImageFile="Refresh.png" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@Search" /></td><td><asp:TextBox ID="txtSearchString" runat="server" /> <asp:DropDownList ID="lstColumn" runat="server" /> <evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" /> <evb:ButtonBarIcon ID="btnClear" runat="server" ResourceIDGlobal="@Clear" ImageFile="Clear.png" /></td></tr>
</table>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>

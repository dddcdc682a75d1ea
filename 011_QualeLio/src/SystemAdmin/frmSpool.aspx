<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSpool" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnForce" runat="server" />
<evb:ButtonBarIcon ID="btnReset" runat="server" />
<evb:ButtonBarIcon ID="btnView" runat="server" />
<evb:ButtonBarIcon ID="btnRecipients" runat="server" />
<rad:RadMenu ID="PriorityMenu" runat="server" />
<rad:RadMenuItem ID="RadMenuItem11" runat="server" />
<rad:RadMenuItem ID="RadMenuItem10" runat="server" />
<rad:RadMenuItem ID="RadMenuItem9" runat="server" />
<rad:RadMenuItem ID="RadMenuItem8" runat="server" />
<rad:RadMenuItem ID="RadMenuItem7" runat="server" />
<rad:RadMenuItem ID="RadMenuItem6" runat="server" />
<rad:RadMenuItem ID="RadMenuItem5" runat="server" />
<rad:RadMenuItem ID="RadMenuItem4" runat="server" />
<rad:RadMenuItem ID="RadMenuItem3" runat="server" />
<rad:RadMenuItem ID="RadMenuItem2" runat="server" />
<rad:RadMenuItem ID="RadMenuItem1" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="btnRefresh" runat="server" OnClick="btnRefresh_Click" />
<evb:GlobalizedLabel ID="lblSearch" runat="server" />
<asp:TextBox ID="txtSearch" runat="server" />
<asp:DropDownList ID="ddSearchType" runat="server" />
<asp:DropDownList ID="lstListLength" runat="server" />
<evb:ButtonBarIcon ID="btnSearch" runat="server" />
<evb:ButtonBarIcon ID="btnClear" runat="server" />
<asp:Literal ID="DeleteLiteral" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDomains" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddDomainImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<rad:RadMenu ID="ManageMenu" runat="server" />
<rad:RadMenuItem ID="RadMenuItem9" runat="server" />
<rad:RadMenuItem ID="RadMenuItem2" runat="server" />
<rad:RadMenuItem ID="RadMenuItem3" runat="server" />
<rad:RadMenuItem ID="RadMenuItem4" runat="server" />
<rad:RadMenuItem ID="RadMenuItem13" runat="server" />
<rad:RadMenuItem ID="Sep" runat="server" />
<rad:RadMenuItem ID="RadMenuItem11" runat="server" />
<rad:RadMenuItem ID="RadMenuItem12" runat="server" />
<rad:RadMenuItem ID="RadMenuItem8" runat="server" />
<rad:RadMenuItem ID="RadMenuItem10" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<rad:RadMenu ID="ImpersonateMenu" runat="server" />
<rad:RadMenuItem ID="RadMenuItem1" runat="server" />
<rad:RadMenuItem ID="RadMenuItem5" runat="server" />
<rad:RadMenuItem ID="RadMenuItem6" runat="server" />
<evb:GlobalizedLabel ID="lblSearch" runat="server" />
<asp:TextBox ID="txtSearchString" runat="server" />
<evb:ButtonBarIcon ID="btnGo" runat="server" />
<evb:ButtonBarIcon ID="btnClear" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>

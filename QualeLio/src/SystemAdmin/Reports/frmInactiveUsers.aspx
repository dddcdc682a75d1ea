<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmInactiveUsers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<table>
	<tr><td><evb:GlobalizedLabel ID="lblSearch" runat="server" ResourceIDGlobal="@InactiveFor" /></td><td><asp:DropDownList ID="ddRange" runat="server" /> <evb:ButtonBarIcon ID="btnGo" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" /></td></tr>
</table>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperPager ID="HyperPager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="CounterLabel" runat="server" />
</asp:Content>

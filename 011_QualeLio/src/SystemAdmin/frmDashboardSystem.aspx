<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDashboardSystem" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:FlashGaugeManager ID="FlashGaugeManager1" runat="server" />
<rad:RadMultiPage ID="MP1" runat="server" />
<rad:PageView ID="PageViewServer" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel45" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel46" runat="server" />
<asp:Label ID="lblStartTime" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel47" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblUpTime" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCached" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblHitsMisses" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" />
<evb:FlashGauge ID="CpuHistGauge" runat="server" />
<evb:FlashGauge ID="FlashGauge1" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" />
<evb:FlashGauge ID="MemoryHistGauge" runat="server" />
<evb:FlashGauge ID="FlashGauge2" runat="server" />
<rad:PageView ID="PageViewSecurity" runat="server" />
<asp:Literal ID="litReport" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" />
<rad:Tab ID="Tab1" runat="server" />
<rad:Tab ID="Tab3" runat="server" />
</asp:Content>

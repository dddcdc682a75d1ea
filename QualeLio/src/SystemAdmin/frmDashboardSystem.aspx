<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDashboardSystem" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:FlashGaugeManager ID="FlashGaugeManager1" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Server" />
		<rad:Tab ID="Tab3" Text="@Security" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PageViewServer" runat="server">
		<table>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel45" runat="server" ResourceIDGlobal="@Service" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel46" runat="server" ResourceIDGlobal="@StartTime" /></td><td><asp:Label ID="lblStartTime" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel47" runat="server" ResourceIDGlobal="@Uptime" /></td><td><asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel><asp:Label ID="lblUpTime" runat="server" /></td></tr>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" ResourceIDGlobal="@DNSCache" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@TotalCached" /></td><td><asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel><asp:Label ID="lblTotalCached" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@HitsMisses" /></td><td><asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel><asp:Label ID="lblHitsMisses" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@CPU" /></td><td><evb:FlashGauge ID="CpuHistGauge" runat="server" /> <evb:FlashGauge ID="FlashGauge1" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@Memory" /></td><td><evb:FlashGauge ID="MemoryHistGauge" runat="server" /> <evb:FlashGauge ID="FlashGauge2" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSecurity" runat="server">
		<asp:Literal ID="litReport" runat="server" />
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

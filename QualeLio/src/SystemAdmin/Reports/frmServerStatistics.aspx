<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmServerStatistics" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" ResourceIDGlobal="@Refresh" />
<table id="Table2" runat="server">
	<tr><td colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Service" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@StartTime" /></td><td><asp:Label ID="lblStartTime" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@Uptime" /></td><td><asp:Label ID="lblUpTime" runat="server" /></td></tr>
</table>
<table id="Table1" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Threads" /></td></tr>
	<tr><td><asp:Image ID="ThreadsChart" runat="server" /></td></tr>
	<tr><td>
		<evb:HoverGrid ID="HoverGridThreads" runat="server" AutoGenerateColumns="false">
			<Columns>
				<asp:BoundColumn DataField="Description" />
				<asp:BoundColumn DataField="ImapThreadCount" />
				<asp:BoundColumn DataField="PopThreadCount" />
				<asp:BoundColumn DataField="SmtpThreadCount" />
				<asp:BoundColumn DataField="RelayThreadCount" />
				<asp:BoundColumn DataField="LdapThreadCount" />
				<asp:BoundColumn DataField="SpoolMessageCount" />
			</Columns>
		</evb:HoverGrid>
	</td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Messages" /></td></tr>
	<tr><td>
		<evb:HoverGrid ID="HoverGridMessages" runat="server" AutoGenerateColumns="false">
			<Columns>
				<asp:BoundColumn DataField="Description" />
				<asp:BoundColumn DataField="DeliveryCount" />
				<asp:BoundColumn DataField="LocalCount" />
				<asp:BoundColumn DataField="RemoteCount" />
			</Columns>
		</evb:HoverGrid>
	</td></tr>
</table>
<table id="tblVirusStats" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Viruses" /></td></tr>
	<tr><td>
		<evb:HoverGrid ID="HoverGridVirus" runat="server" AutoGenerateColumns="false">
			<Columns>
				<asp:BoundColumn DataField="Description" />
				<asp:BoundColumn DataField="VirusCount" />
			</Columns>
		</evb:HoverGrid>
	</td></tr>
</table>
</asp:Content>

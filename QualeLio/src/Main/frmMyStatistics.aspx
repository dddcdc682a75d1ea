<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMyStatistics" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="GetReportButton" runat="server" ResourceIDGlobal="@GetReport" ImageFile="Icons/Refresh.png" />
<table>
	<tr><th colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" ResourceIDGlobal="@DateRange" /></th></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@StartDate" /></td><td><uc:PopupCalendar ID="calStartDate" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@EndDate" /></td><td><uc:PopupCalendar ID="calEndDate" runat="server" /></td></tr>
	<tr><th colspan="2"><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Statistics" /></th></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@MessagesReceived" /></td><td><asp:Label ID="MessagesReceivedLabel" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@MessagesSent" /></td><td><asp:Label ID="MessagesSentLabel" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@SpaceUsed" /></td><td><asp:Label ID="SpaceUsedLabel" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@JunkEmailSpaceUsed" Visible="false" /></td><td><asp:Label ID="JunkSpaceUsedLabel" runat="server" Visible="false" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@DeletedItemsSpaceUsed" /></td><td><asp:Label ID="DeletedSpaceUsedLabel" runat="server" /></td></tr>
</table>
</asp:Content>

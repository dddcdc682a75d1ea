<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmToday" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table>
	<tr><td valign="top"><a href="frmMessages.aspx?folder=Inbox"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@UnreadMessages" /></a></td><td><asp:Label ID="lblUnreadCount" runat="server" /><asp:Table ID="tblMessages" runat="server" /></td></tr>
	<tr><td valign="top"><a href="Calendar/frmOverview.aspx?range=today"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@TodaysEvents" /></a></td><td><asp:Label ID="lblEventCount" runat="server" /><asp:Table ID="tblEvents" runat="server" /></td></tr>
	<tr><td valign="top"><a href="frmTasks.aspx"><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@TasksDue" /></a></td><td><asp:Label ID="lblTaskCount" runat="server" /><asp:Table ID="tblTasks" runat="server" /></td></tr>
</table>
</asp:Content>

<%@ Control Language="C#" Inherits="QualeLio.UserControls.EventInvitation" %>
<div id="VCalendarArea" runat="server" visible="false">
	<div><asp:Label ID="EventAboutLabel" runat="server" /></div>
	<div id="ButtonRow" runat="server">
		<evb:ButtonBarIcon ID="AcceptImageButton" runat="server" ResourceIDGlobal="@Accept" ImageFile="Accept.png" />
		<evb:ButtonBarIcon ID="DeclineImageButton" runat="server" ResourceIDGlobal="@Decline" ImageFile="Decline.png" />
		<evb:ButtonBarIcon ID="btnDelete" runat="server" ResourceIDGlobal="@Delete" ImageFile="Delete.png" />
		<evb:ButtonBarIcon ID="CalendarImageButton" runat="server" ResourceIDGlobal="@ViewInCalendar" ImageFile="Calendar.png" />
	</div>
	<table>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Subject" /></td><td><asp:Label ID="EventSubjectLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@Attendees" /></td><td><asp:Label ID="EventAttendeesLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@When" /></td><td><asp:Label ID="EventWhenLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="Where" runat="server" ResourceIDGlobal="@Where" /></td><td><asp:Label ID="EventWhereLabel" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Description" /></td><td><asp:Label ID="DescriptionLabel" runat="server" /></td></tr>
	</table>
	<div id="AlreadyAcceptedArea" runat="server"><asp:Label ID="AcceptedLabel" runat="server" /></div>
</div>

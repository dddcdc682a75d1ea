<%@ Control Language="C#" Inherits="QualeLio.UserControls.EventInvitation" %>
<span id="VCalendarArea" runat="server"></span>
<asp:Label ID="EventAboutLabel" runat="server" />
<span id="ButtonRow" runat="server"></span>
<evb:ButtonBarIcon ID="AcceptImageButton" runat="server" />
<evb:ButtonBarIcon ID="DeclineImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="CalendarImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:Label ID="EventSubjectLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<asp:Label ID="EventAttendeesLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" />
<asp:Label ID="EventWhenLabel" runat="server" />
<evb:GlobalizedLabel ID="Where" runat="server" />
<asp:Label ID="EventWhereLabel" runat="server" />
<asp:Label ID="DescriptionLabel" runat="server" />
<span id="AlreadyAcceptedArea" runat="server"></span>
<asp:Label ID="AcceptedLabel" runat="server" />

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmMyStatistics" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="GetReportButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<uc:PopupCalendar ID="calStartDate" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<uc:PopupCalendar ID="calEndDate" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:Label ID="MessagesReceivedLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:Label ID="MessagesSentLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<asp:Label ID="SpaceUsedLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" />
<asp:Label ID="JunkSpaceUsedLabel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" />
<asp:Label ID="DeletedSpaceUsedLabel" runat="server" />
</asp:Content>

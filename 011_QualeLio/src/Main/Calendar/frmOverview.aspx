<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Calendar.frmOverview" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Literal ID="ShareLiteral" runat="server" />
<rad:RadMenu ID="rightClickMenu" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:LinkButton ID="lnkRefresh" runat="server" />
<table id="CalendarTable" runat="server"><tr><td></td></tr></table>
<table><tr id="dayView" runat="server"><td></td></tr></table>
<table><tr id="multiDaysView" runat="server"><td></td></tr></table>
<asp:Repeater ID="multiDaysRepeater" runat="server" />
<table><tr id="monthView" runat="server"><td></td></tr></table>
<rad:RadCalendar ID="MainCalendar" OnDayRender="MainCalendar_DayRender" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<table id="tblDate" runat="server"><tr><td></td></tr></table>
<table><tr id="tblDateMonth" runat="server"><td></td></tr></table>
<table><tr id="RowCal" runat="server"><td></td></tr></table>
<rad:RadCalendar ID="Calendar2" OnSelectionChanged="Calendar2_SelectionChanged" OnDefaultViewChanged="Calendar2_DefaultViewChanged" OnDayRender="Calendar2_DayRender" runat="server" />
<table><tr id="tblDateYear" runat="server"><td></td></tr></table>
<table id="RowCalTable2" runat="server"><tr><td></td></tr></table>
<table><tr id="tblDateMonth2" runat="server"><td></td></tr></table>
<table><tr id="RowCal2" runat="server"><td></td></tr></table>
<rad:RadCalendar ID="RightCalendar2" OnDayRender="RightCalendar2_DayRender" runat="server" />
<table id="LegendTable" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:Image ID="monthSelectImage" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:Image ID="weekSelectImage" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:ButtonBarIcon ID="AddEventButton" runat="server" />
<evb:ButtonBarIcon ID="OutlookButton" runat="server" />
<evb:ButtonBarIcon ID="PrintButton" runat="server" />
<evb:ButtonBarIcon ID="NextImageButton" runat="server" />
<evb:ButtonBarIcon ID="PreviousImageButton" runat="server" />
<asp:Literal ID="dayLiteral" runat="server" />
</asp:Content>

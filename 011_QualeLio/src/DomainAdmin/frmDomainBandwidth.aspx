<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainBandwidth" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="GetReportButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel8" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<uc:PopupCalendar ID="calStartDate" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<uc:PopupCalendar ID="calEndDate" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" />
<asp:DropDownList ID="SortList" runat="server" />
<asp:CheckBox ID="SortDescendingCheck" runat="server" />
<div id="summarytable" runat="server"></div>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<evb:HoverGrid ID="HoverGridTotals" runat="server" AutoGenerateColumns="false"><Columns>
<asp:TemplateColumn />
<asp:BoundColumn DataField="Title" />
<asp:BoundColumn DataField="BytesReceivedFriendly" />
<asp:BoundColumn DataField="BytesSentFriendly" />
<asp:BoundColumn DataField="MessagesReceived" />
<asp:BoundColumn DataField="MessagesSent" />
</Columns></evb:HoverGrid>
<div id="UserStatsTable" runat="server"></div>
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:Image ID="imgUserChart" runat="server" />
<evb:HoverGrid ID="HoverGridUser" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="rank" />
<asp:BoundColumn DataField="Title" />
<asp:BoundColumn DataField="BytesReceivedFriendly" />
<asp:BoundColumn DataField="BytesSentFriendly" />
<asp:BoundColumn DataField="MessagesReceived" />
<asp:BoundColumn DataField="MessagesSent" />
</Columns></evb:HoverGrid>
<div id="AliasStatsTable" runat="server"></div>
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<asp:Image ID="imgAliasChart" runat="server" />
<evb:HoverGrid ID="HoverGridAlias" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="rank" />
<asp:BoundColumn DataField="Title" />
<asp:BoundColumn DataField="BytesReceivedFriendly" />
<asp:BoundColumn DataField="BytesSentFriendly" />
<asp:BoundColumn DataField="MessagesReceived" />
<asp:BoundColumn DataField="MessagesSent" />
</Columns></evb:HoverGrid>
<div id="OtherStatsTable" runat="server"></div>
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<asp:Image ID="imgOtherChart" runat="server" />
<evb:HoverGrid ID="HoverGridOther" runat="server" AutoGenerateColumns="false"><Columns>
<asp:BoundColumn DataField="rank" />
<asp:BoundColumn DataField="Title" />
<asp:BoundColumn DataField="BytesReceivedFriendly" />
<asp:BoundColumn DataField="BytesSentFriendly" />
<asp:BoundColumn DataField="MessagesReceived" />
<asp:BoundColumn DataField="MessagesSent" />
</Columns></evb:HoverGrid>
</asp:Content>

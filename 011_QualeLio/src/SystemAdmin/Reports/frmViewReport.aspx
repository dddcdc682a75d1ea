<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.Reports.frmViewReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<uc:SkinTextImageButton ID="RefreshImageButton" runat="server" />
<evb:GlobalizedLabel ID="GlobalizedLabel3" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<uc:PopupCalendar ID="chart1Start" runat="server" />
<asp:DropDownList ID="ddChart1TimeSpan" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<uc:PopupCalendar ID="chart2Start" runat="server" />
<asp:DropDownList ID="ddChart2TimeSpan" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<uc:PopupCalendar ID="chart3Start" runat="server" />
<asp:DropDownList ID="ddChart3TimeSpan" runat="server" />
<asp:Label ID="Chart1Label" runat="server" />
<asp:Literal ID="Chart1Image" runat="server" />
<asp:Label ID="Chart2Label" runat="server" />
<asp:Literal ID="Chart2Image" runat="server" />
<asp:Label ID="Chart3Label" runat="server" />
<asp:Literal ID="Chart3Image" runat="server" />
<table><tr id="Chart1Row4" runat="server"><td></td></tr><tr id="Chart2Row4" runat="server"><td></td></tr><tr id="Chart3Row4" runat="server"><td></td></tr><tr id="Chart1Row1" runat="server"><td></td></tr><tr id="Chart1Row2" runat="server"><td></td></tr><tr id="Chart2Row1" runat="server"><td></td></tr><tr id="Chart2Row2" runat="server"><td></td></tr><tr id="Chart3Row1" runat="server"><td></td></tr><tr id="Chart3Row2" runat="server"><td></td></tr></table>
</asp:Content>

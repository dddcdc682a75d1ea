<%@ Page Language="C#" Inherits="QualeLio.UserControls.Popups.frmAddFavoriteReport" %>
<html><head runat="server"><title></title></head><body><form id="form1" runat="server">
<asp:Label ID="InjectScript" runat="server" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" />
<evb:ButtonBarIcon ID="AddFavoriteButton" runat="server" OnClick="OKButton_Click" />
<asp:Label ID="lblResult" runat="server" />
<asp:Label ID="lblID" runat="server" />
<evb:GlobalizedLabel ID="lblReportItem" runat="server" />
<asp:Label ID="lblReportItemCont" runat="server" />
<evb:GlobalizedLabel ID="lblName" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<evb:GlobalizedLabel ID="lblDateRange" runat="server" />
<asp:DropDownList ID="drpDateRange" runat="server" />
<evb:GlobalizedLabel ID="lblRows" runat="server" />
<asp:DropDownList ID="drpRows" runat="server" />
<evb:GlobalizedLabel ID="lblSortBy" runat="server" />
<asp:DropDownList ID="drpSortBy" runat="server" />
<asp:DropDownList ID="drpSortOrder" runat="server" />
<evb:AutoLabel ID="lblChart" runat="server" />
<asp:DropDownList ID="drpChart" runat="server" />
<evb:AutoLabel ID="lblValue1" runat="server" />
<asp:DropDownList ID="drpValue1" runat="server" />
<evb:AutoLabel ID="lblValue2" runat="server" />
<asp:DropDownList ID="drpValue2" runat="server" />
<evb:AutoLabel ID="lblGroupBy" runat="server" />
<asp:DropDownList ID="drpGroupBy" runat="server" />
</form></body></html>

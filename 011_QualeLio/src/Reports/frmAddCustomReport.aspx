<%@ Page Language="C#" Inherits="QualeLio.Reports.frmAddCustomReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:AutoLabel ID="NameLabel" runat="server" />
<asp:TextBox ID="txtName" runat="server" />
<evb:GlobalizedLabel ID="DateRangeLabel" runat="server" />
<asp:DropDownList ID="drpDateRange" runat="server" />
<evb:ButtonBarIcon ID="SaveCustomReport" runat="server" OnClick="SaveCustomReport_Click" />
<rad:RadTabStrip ID="TabStrip" runat="server"><Tabs><rad:Tab ID="tabCustomReport" /></Tabs></rad:RadTabStrip>
</asp:Content>

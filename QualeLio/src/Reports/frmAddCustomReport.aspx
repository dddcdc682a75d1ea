<%@ Page Language="C#" Inherits="QualeLio.Reports.frmAddCustomReport" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveCustomReport" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveCustomReport_Click" />
</div>
<rad:RadTabStrip ID="TabStrip" runat="server">
	<Tabs>
		<rad:Tab ID="tabCustomReport" runat="server" Text="@CustomReport" Selected="true" />
	</Tabs>
</rad:RadTabStrip>
<table>
	<tr><td><evb:AutoLabel ID="NameLabel" runat="server" Text="@Name" /></td><td><asp:TextBox ID="txtName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="DateRangeLabel" runat="server" ResourceIDGlobal="@DefaultDateRange" /></td><td><asp:DropDownList ID="drpDateRange" runat="server" /></td></tr>
</table>
</asp:Content>

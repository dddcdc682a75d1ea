<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmSyncTool" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<table id="Table1" runat="server">
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" /></td></tr>
</table>
<table id="DetailsTable" runat="server">
	<tr><td id="tdProducts" runat="server">
		<evb:HoverGrid ID="ProductsGrid" runat="server" AutoGenerateColumns="false"><Columns>
		<asp:BoundColumn DataField="Name" />
		<asp:BoundColumn DataField="DownloadLink" />
		<asp:BoundColumn DataField="MoreInfoLink" />
		</Columns></evb:HoverGrid>
	</td></tr>
</table>
</asp:Content>

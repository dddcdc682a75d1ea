<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Alerts.frmAlerts" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnAdd" runat="server" ResourceIDGlobal="@NewEvent" ImageFile="Add.png" />
	<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
</div>
<asp:Table ID="tblAlerts" runat="server">
	<asp:TableHeaderRow>
		<asp:TableHeaderCell></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Name" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@EventType" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@EventGroup" /></asp:TableHeaderCell>
	</asp:TableHeaderRow>
</asp:Table>
</asp:Content>

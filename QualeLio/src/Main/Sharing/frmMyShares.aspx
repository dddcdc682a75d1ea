<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.Sharing.frmMyShares" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" />
</div>
<asp:Table ID="tblShares" runat="server">
	<asp:TableHeaderRow>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Resource" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Access" /></asp:TableHeaderCell>
	</asp:TableHeaderRow>
</asp:Table>
</asp:Content>

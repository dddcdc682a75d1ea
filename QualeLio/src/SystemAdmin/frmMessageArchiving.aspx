<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmMessageArchiving" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnAdd" runat="server" ResourceIDGlobal="@Add" ImageFile="Add.png" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<asp:Table ID="tblRules" runat="server">
	<asp:TableHeaderRow>
		<asp:TableHeaderCell />
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Domain" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@ArchivePath" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Direction" /></asp:TableHeaderCell>
	</asp:TableHeaderRow>
</asp:Table>
</asp:Content>

<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmContacts" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnAddContact" runat="server" ResourceIDGlobal="@AddContact" ImageFile="Add.png" />
	<evb:ButtonBarIcon ID="btnImportVcard" runat="server" ResourceIDGlobal="@ImportVcards" ImageFile="Import.png" />
</div>
<asp:Table ID="tblContacts" runat="server">
	<asp:TableHeaderRow>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Name" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Email" /></asp:TableHeaderCell>
	</asp:TableHeaderRow>
</asp:Table>
</asp:Content>

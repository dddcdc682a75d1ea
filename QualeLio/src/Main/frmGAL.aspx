<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.Main.frmGAL" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<asp:Table ID="tblUsers" runat="server">
	<asp:TableHeaderRow>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Name" /></asp:TableHeaderCell>
		<asp:TableHeaderCell><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Email" /></asp:TableHeaderCell>
	</asp:TableHeaderRow>
</asp:Table>
</asp:Content>

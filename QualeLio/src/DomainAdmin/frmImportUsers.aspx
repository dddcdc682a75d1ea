<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmImportUsers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="btnSearch" runat="server" ResourceIDGlobal="@Search" ImageFile="Search.png" />
	<evb:ButtonBarIcon ID="btnCreateUsers" runat="server" ResourceIDGlobal="@CreateUsers" ImageFile="Add.png" />
	<evb:ButtonBarIcon ID="btnBack" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" />
</div>
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<table id="tblAdd" runat="server">
	<tr><td><evb:GlobalizedLabel ID="lblADOU" runat="server" ResourceIDGlobal="@WindowsDomainOU" /></td><td><asp:TextBox ID="txtADLdapString" runat="server" /></td></tr>
	<tr><td></td><td><asp:Label ID="lblADOUEX" runat="server" /></td></tr>
</table>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>

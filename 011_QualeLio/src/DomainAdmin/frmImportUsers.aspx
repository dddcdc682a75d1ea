<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmImportUsers" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSearch" runat="server" />
<evb:ButtonBarIcon ID="btnCreateUsers" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<table id="tblAdd" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="lblADOU" runat="server" />
<asp:TextBox ID="txtADLdapString" runat="server" />
<asp:Label ID="lblADOUEX" runat="server" />
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
</asp:Content>

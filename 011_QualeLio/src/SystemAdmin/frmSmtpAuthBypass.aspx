<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmtpAuthBypass" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server"></div>
<evb:ButtonBarIcon ID="AddWhiteIPImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<div id="divAdd" runat="server"></div>
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" />
<evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>

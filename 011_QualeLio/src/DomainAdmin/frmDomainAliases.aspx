<%@ Page Language="C#" Inherits="QualeLio.DomainAdmin.frmDomainAliases" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="AddAliasImageButton" runat="server" />
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:ButtonBarIcon ID="btnBack" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:ValidatedTextBox ID="EditAliasName" runat="server" />
<table><tr id="AddIPAddressRow" runat="server"><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" />
<asp:Label ID="PointsToLabel" runat="server" />
<table><tr id="TrVerifyRecordRow" runat="server"><td></td></tr></table>
<evb:GlobalizedCheckbox ID="EditCheckMx" runat="server" />
</asp:Content>

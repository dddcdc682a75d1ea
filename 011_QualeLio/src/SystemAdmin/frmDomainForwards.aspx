<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDomainForwards" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div id="divView" runat="server"></div>
<evb:ButtonBarIcon ID="AddServerButton" runat="server" />
<evb:ButtonBarEditIcon ID="btnEdit" runat="server" />
<evb:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
<div id="divAdd" runat="server"></div>
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<div id="divAdd2" runat="server"></div>
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:HyperContextMenu ID="HyperContextMenu1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<hyper:HyperGrid ID="HyperGrid1" runat="server" />
<table id="tblAdd" runat="server"><tr><td></td></tr></table>
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="TargetBox" runat="server" />
<evb:GlobalizedCheckbox ID="chkBypassGreylist" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<asp:TextBox ID="DomainsList" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblTotalCount" runat="server" />
</asp:Content>

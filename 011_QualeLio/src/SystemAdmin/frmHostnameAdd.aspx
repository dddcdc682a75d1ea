<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmHostnameAdd" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" />
<asp:TextBox ID="txtIP" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" />
<asp:TextBox ID="txtHostname" runat="server" />
</asp:Content>

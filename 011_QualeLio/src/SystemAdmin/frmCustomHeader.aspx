<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmCustomHeader" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" />
<evb:ValidatedTextBox ID="txtHeader" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<evb:ValidatedTextBox ID="txtValue" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" />
<evb:ValidatedTextBox ID="txtWeight" runat="server" />
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmAddGatewayIP" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="btnSave" runat="server" />
<evb:ButtonBarIcon ID="btnCancel" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" />
<evb:ValidatedTextBox ID="AddIPAddress" runat="server" CheckIsIPAddress="true" />
<evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" />
<evb:ValidatedTextBox ID="AddIPRangeStart" runat="server" CheckIsIPAddress="true" />
<evb:ValidatedTextBox ID="AddIPRangeStop" runat="server" CheckIsIPAddress="true" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
</asp:Content>

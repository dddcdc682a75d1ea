<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmtpBlockedSender" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" OnClick="SaveIcon_Click" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" OnClick="CancelIcon_Click" />
<evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" />
<evb:HyperTextBox ID="txtDomainName" runat="server" />
<evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" />
<asp:TextBox ID="txtDescription" runat="server" />
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmtpBlockedRecipient" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" OnClick="SaveIcon_Click" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" OnClick="CancelIcon_Click" />
<evb:HyperTextBox ID="txtDomainName" runat="server" />
</asp:Content>

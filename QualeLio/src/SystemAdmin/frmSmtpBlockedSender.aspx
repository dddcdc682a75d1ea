<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmSmtpBlockedSender" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveIcon" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveIcon_Click" />
<evb:ButtonBarIcon ID="CancelIcon" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" OnClick="CancelIcon_Click" />
<table>
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" ResourceIDGlobal="@SearchString" /></td><td><evb:HyperTextBox ID="txtDomainName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@Description" /></td><td><asp:TextBox ID="txtDescription" runat="server" /></td></tr>
</table>
</asp:Content>

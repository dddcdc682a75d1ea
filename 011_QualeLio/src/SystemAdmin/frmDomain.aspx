<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDomain" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveButton_Click" />
<evb:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" NavigateURL="frmDomains.aspx" />
<evb:ButtonBarIcon ID="RenameButton" runat="server" ResourceIDGlobal="@RenameDomain" ImageFile="Edit.png" />
<table>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@DomainName" /></td><td><asp:TextBox ID="txtDomainName" runat="server" /><asp:Label ID="lblDomainName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Path" /></td><td><asp:TextBox ID="txtPath" runat="server" Columns="40" /><asp:Label ID="lblPath" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@IPAddress" /></td><td><asp:TextBox ID="txtIP" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@SMTPPort" /></td><td><asp:TextBox ID="txtSmtpPort" runat="server" Columns="5" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@AltSMTPPort" /></td><td><asp:TextBox ID="txtAltSmtpPort" runat="server" Columns="5" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@POP3Port" /></td><td><asp:TextBox ID="txtPopPort" runat="server" Columns="5" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@IMAPPort" /></td><td><asp:TextBox ID="txtImapPort" runat="server" Columns="5" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@LDAPPort" /></td><td><asp:TextBox ID="txtLdapPort" runat="server" Columns="5" /></td></tr>
	<tr id="trAdminUserName" runat="server"><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@PrimaryDomainAdministrator" /></td><td><asp:TextBox ID="txtAdminUserName" runat="server" /></td></tr>
	<tr id="trAdminPassword" runat="server"><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@Password" /></td><td><asp:TextBox ID="txtAdminPassword" runat="server" TextMode="Password" /></td></tr>
</table>
</asp:Content>

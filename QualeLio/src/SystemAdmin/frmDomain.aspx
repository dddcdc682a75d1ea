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
<table id="tblSettings" runat="server">
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkShowListMenu" runat="server" ResourceIDGlobal="@EnableMailingLists" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkShowDomainAliasMenu" runat="server" ResourceIDGlobal="@EnableDomainAliases" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkShowContentFilteringMenu" runat="server" ResourceIDGlobal="@EnableDomainContentFiltering" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkShowSpamMenu" runat="server" ResourceIDGlobal="@EnableDomainSpamOptions" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkShowUserReports" runat="server" ResourceIDGlobal="@EnableUserReports" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkShowDomainReports" runat="server" ResourceIDGlobal="@EnableDomainReports" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnablePopRetrieval" runat="server" ResourceIDGlobal="@EnablePopRetrieval" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnableDomainKeySigning" runat="server" ResourceIDGlobal="@EnableDomainKeys" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSharedCalendars" runat="server" ResourceIDGlobal="@SharedCalendars" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSharedContacts" runat="server" ResourceIDGlobal="@SharedContacts" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSharedFolders" runat="server" ResourceIDGlobal="@SharedFolders" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSharedNotes" runat="server" ResourceIDGlobal="@SharedNotes" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSharedTasks" runat="server" ResourceIDGlobal="@SharedTasks" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkSharedGlobalAddressList" runat="server" ResourceIDGlobal="@SharedGAL" /></td></tr>
	<tr><td></td><td><evb:GlobalizedCheckbox ID="chkActiveDirectoryIntegration" runat="server" ResourceIDGlobal="@ActiveDirectoryIntegration" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MaxUsers" /></td><td><asp:TextBox ID="txtMaxUsers" runat="server" Columns="10" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MaxAliases" /></td><td><asp:TextBox ID="txtMaxAliases" runat="server" Columns="10" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MaxLists" /></td><td><asp:TextBox ID="txtMaxLists" runat="server" Columns="10" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MaxDomainSizeMB" /></td><td><asp:TextBox ID="txtMaxDomainSize" runat="server" Columns="10" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MaxMessageSizeKB" /></td><td><asp:TextBox ID="txtMaxMessageSize" runat="server" Columns="10" /></td></tr>
	<tr><td><evb:GlobalizedLabel runat="server" ResourceIDGlobal="@MaxRecipients" /></td><td><asp:TextBox ID="txtMaxRecipients" runat="server" Columns="10" /></td></tr>
</table>
</asp:Content>

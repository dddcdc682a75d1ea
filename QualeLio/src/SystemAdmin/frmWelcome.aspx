<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.SystemAdmin.frmWelcome" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<span id="divNormalPage" runat="server">
	<evb:ButtonBarIcon ID="BackTextImageButton" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" />
	<evb:ButtonBarIcon ID="NextTextImageButton" runat="server" ResourceIDGlobal="@Next" ImageFile="Next.png" />
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="HelpButton" runat="server" ResourceIDGlobal="@Help" ImageFile="Help.png" NavigateTarget="_blank" />
</span>
<p><asp:Literal ID="LeftTextAreaPreface" runat="server" /><asp:Literal ID="LeftTextArea" runat="server" /></p>
<p><asp:Label ID="lblProgress" runat="server" /></p>
<table id="tblPage1" runat="server">
	<tr><td colspan="2"><evb:GlobalizedLabel ID="G9" runat="server" ResourceIDGlobal="@SystemAdministrator" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@HostName" /></td><td><evb:ValidatedTextBox ID="txtHostName" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Username" /></td><td><evb:ValidatedTextBox ID="txtAdminUsername" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@NewPassword" /></td><td><asp:TextBox ID="txtAdminPassword" runat="server" TextMode="Password" /> <asp:Label ID="lblOptionalPass" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" ResourceIDGlobal="@ConfirmPassword" /></td><td><asp:TextBox ID="txtVerifyAdminPassword" runat="server" TextMode="Password" /> <asp:Label ID="lblOptionalVerifyPass" runat="server" /></td></tr>
</table>
<table id="tblPage2" runat="server">
	<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel9" runat="server" ResourceIDGlobal="@DNSServers" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@PrimaryDNS" /></td><td><evb:ValidatedTextBox ID="txtDns1" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@SecondaryDNS" /></td><td><evb:ValidatedTextBox ID="txtDns2" runat="server" /></td></tr>
</table>
<table id="tblPage3" runat="server">
	<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel10" runat="server" ResourceIDGlobal="@Paths" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@DomainsPath" /></td><td><evb:ValidatedTextBox ID="txtDomainsPath" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" ResourceIDGlobal="@SpoolPath" /></td><td><evb:ValidatedTextBox ID="txtSpoolPath" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@LogPath" /></td><td><evb:ValidatedTextBox ID="txtLogsPath" runat="server" /></td></tr>
	<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@PopRetrievalPath" /></td><td><evb:ValidatedTextBox ID="txtPopRetrievalPath" runat="server" /></td></tr>
</table>
<table id="tblPage4" runat="server">
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel11" runat="server" ResourceIDGlobal="@SpamAssassin" /></td><td><asp:CheckBox ID="chkEnableSpamAssassin" runat="server" /></td></tr>
</table>
<table id="tblPage5" runat="server">
	<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel12" runat="server" ResourceIDGlobal="@ClamAV" /></td><td><asp:CheckBox ID="chkEnableClamAV" runat="server" /></td></tr>
</table>
<asp:TextBox ID="txtPageNumber" runat="server" Visible="false" />
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmProtocolSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@POP" PageViewID="PageViewPOP" />
		<rad:Tab ID="Tab2" Text="@IMAP" PageViewID="PageViewIMAP" />
		<rad:Tab ID="Tab3" Text="@LDAP" PageViewID="PageViewLDAP" />
		<rad:Tab ID="Tab4" Text="@SMTPIn" PageViewID="PageViewSMTP" />
		<rad:Tab ID="Tab5" Text="@SMTPOut" PageViewID="PageViewSMTPOut" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PageViewPOP" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@CommandTimeout" /></td><td><evb:ValidatedTextBox ID="commandTimeOutBoxPOP" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@MaxBadCommands" /></td><td><evb:ValidatedTextBox ID="maxBadCommandsBoxPOP" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel14" runat="server" ResourceIDGlobal="@MaxThreads" /></td><td><evb:ValidatedTextBox ID="maxThreadsBoxPOP" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel32" runat="server" ResourceIDGlobal="@RequiresRestart" /></td></tr>
			<tr id="trPopRet1" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@PopRetrievalPath" /></td><td><evb:ValidatedTextBox ID="txtPopRetrievalDownloadPath" runat="server" /></td></tr>
			<tr id="trPopRet2" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@MaxPopRetrievalThreads" /></td><td><asp:TextBox ID="maxThreadsBoxPopRetrieval" runat="server" /></td></tr>
			<tr id="trPopRet3" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@PopRetrievalInterval" /></td><td><asp:TextBox ID="txtPopRetrievalInterval" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewIMAP" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@CommandTimeout" /></td><td><evb:ValidatedTextBox ID="commandTimeOutBoxIMAP" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@MaxBadCommands" /></td><td><evb:ValidatedTextBox ID="maxBadCommandsBoxIMAP" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" ResourceIDGlobal="@MaxConnections" /></td><td><evb:ValidatedTextBox ID="txtImapMaxConnections" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel38" runat="server" ResourceIDGlobal="@RequiresRestart" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkIdleEnabled" runat="server" ResourceIDGlobal="@EnableIDLE" /></td></tr>
			<tr id="Tr3" runat="server"><td><evb:GlobalizedLabel ID="Globalizedlabel27" runat="server" ResourceIDGlobal="@MaxIdleConnections" /></td><td><evb:ValidatedTextBox ID="txtImapMaxIdleConnections" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewLDAP" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel36" runat="server" ResourceIDGlobal="@SessionTimeout" /></td><td><evb:ValidatedTextBox ID="ldap_SessionTimeout" runat="server" /> <evb:GlobalizedLabel ID="GlobalizedLabel35" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel34" runat="server" ResourceIDGlobal="@CommandTimeout" /></td><td><evb:ValidatedTextBox ID="ldap_CommandTimeout" runat="server" /> <evb:GlobalizedLabel ID="GlobalizedLabel33" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSMTP" runat="server">
		<evb:WarningMessage ID="RelayWarningMessage" runat="server" />
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel31" runat="server" ResourceIDGlobal="@AllowRelay" /></td><td><asp:DropDownList ID="lstRelayOptions" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel15" runat="server" ResourceIDGlobal="@SessionTimeout" /></td><td><evb:ValidatedTextBox ID="txtSessionTimeout" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel16" runat="server" ResourceIDGlobal="@Minutes" /> <asp:CheckBox ID="chkSMTPSessionTimeoutEnabled" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" ResourceIDGlobal="@CommandTimeout" /></td><td><evb:ValidatedTextBox ID="txtCommandTimeout" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" ResourceIDGlobal="@MaxBadCommands" /></td><td><evb:ValidatedTextBox ID="txtMaximumBadCommands" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" ResourceIDGlobal="@MaxThreads" /></td><td><evb:ValidatedTextBox ID="txtMaximumThreads" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel37" runat="server" ResourceIDGlobal="@RequiresRestart" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel29" runat="server" ResourceIDGlobal="@MaxHopCount" /></td><td><evb:ValidatedTextBox ID="txtMaximumHopCount" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel25" runat="server" ResourceIDGlobal="@MaxMessageSize" /></td><td><evb:ValidatedTextBox ID="txtMaxIncomingMessageSizeInMB" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel26" runat="server" ResourceIDGlobal="@MB" /> <evb:GlobalizedLabel ID="Globalizedlabel28" runat="server" ResourceIDGlobal="@ZeroForUnlimited" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel22" runat="server" ResourceIDGlobal="@MaxBadRecipients" /></td><td><evb:ValidatedTextBox ID="txtMaxBadRecipients" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel30" runat="server" ResourceIDGlobal="@ZeroForUnlimited" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel23" runat="server" ResourceIDGlobal="@SubmissionPort" /></td><td><asp:DropDownList ID="ddSubPortIP" runat="server" /> <evb:ValidatedTextBox ID="txtSubPort" runat="server" /> <asp:CheckBox ID="chkSubmission" runat="server" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chkEnableVRFY" runat="server" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chkEnableEXPN" runat="server" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chksmtpAuthBypassRelay" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnforceSMTPAuth" runat="server" ResourceIDGlobal="@EnforceSMTPAuthentication" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkNoAuthLogin" runat="server" ResourceIDGlobal="@DisableAuthLogin" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSMTPOut" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@OutboundIP" /></td><td><asp:DropDownList ID="OutboundIP" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkFallback" runat="server" ResourceIDGlobal="@FallbackToPrimaryIP" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@CommandTimeout" /></td><td><evb:ValidatedTextBox ID="txtDeliveryCommandTimeout" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel24" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel39" runat="server" ResourceIDGlobal="@MaxSpamThreads" /></td><td><asp:TextBox ID="txtMaxSpamThreads" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@MaxDeliveryThreads" /></td><td><evb:ValidatedTextBox ID="maxRelayThreadsBox" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkEnableDnsCache" runat="server" ResourceIDGlobal="@EnableDNSCache" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

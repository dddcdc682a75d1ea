<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmPublishDomainDefaults" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="GoImageButton" runat="server" ResourceIDGlobal="@Publish" ImageFile="Go.png" OnClick="GoImageButton_Click" />
<evb:ButtonBarIcon ID="BackImageButton" runat="server" ResourceIDGlobal="@Back" ImageFile="Back.png" NavigateURL="frmDomains.aspx" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" Text="@Technical" PageViewID="Technical" />
		<rad:Tab ID="Tab2" Text="@Features" PageViewID="Features" />
		<rad:Tab ID="Tab3" Text="@Limits" PageViewID="Limits" />
		<rad:Tab ID="Tab4" Text="@Sharing" PageViewID="Sharing" />
		<rad:Tab ID="Tab5" Text="@Priority" PageViewID="PageViewPriority" />
		<rad:Tab ID="Tab8" Text="@Throttling" PageViewID="PageViewThrottling" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="Technical" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="SMTPPort" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SMTPAltPortEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SMTPAltPort" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="POPPort" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="IMAPPort" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="LDAPPort" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SMTPAuthentication" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="BypassForwardBlacklist" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="BypassGreyListing" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkRestrictAutoResponses" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="LDAPOptOut" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SpamRelayOption" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SpamForwardOption" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="Features" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="EnableCalendar" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="CatchAllRestriction" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableContacts" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableDomainAliases" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableDomainContentFiltering" runat="server" /></td></tr>
			<tr id="trEnableEmailReports" runat="server"><td><asp:CheckBox ID="EnableEmailReports" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableDomainKeys" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableDomainReports" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableDomainSpamOptions" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableMailingLists" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableNotes" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableSyncML" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnablePopRetrieval" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableTasks" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="EnableUserReports" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="Limits" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="MaxDomainSize" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxDomainAliases" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxUsers" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxAliases" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxLists" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxPopRetrievalAccounts" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxMessageSize" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="MaxRecipients" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="Sharing" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="SharedGAL" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SharedCalendars" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SharedContacts" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SharedFolders" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SharedNotes" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="SharedTasks" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewPriority" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkMessagePriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMessagePriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMailingListPriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMailingListPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSecondRetryPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSizeThresholdPriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSizeThresholdPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSizeThreshold" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAutoResponderPriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAutoResponderPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkBouncePriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkBouncePriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEmailReportPriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEmailReportPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEventEmailPriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEventEmailPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkFirstRetryPriority" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkFirstRetryPriorityEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSecondRetryPriority" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewThrottling" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkMaxMessagesPerHourEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxMessagesPerHour" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxSmtpOutBandwidthPerHourEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxSmtpOutBandwidthPerHour" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxBouncesReceivedPerHourEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxBouncesReceivedPerHour" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

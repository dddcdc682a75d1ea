<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmPublishDomainDefaults" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="GoImageButton" runat="server" OnClick="GoImageButton_Click" />
<evb:ButtonBarIcon ID="BackImageButton" runat="server" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" PageViewID="Technical" />
		<rad:Tab ID="Tab2" PageViewID="Features" />
		<rad:Tab ID="Tab3" PageViewID="Limits" />
		<rad:Tab ID="Tab4" PageViewID="Sharing" />
		<rad:Tab ID="Tab5" PageViewID="PageViewPriority" />
		<rad:Tab ID="Tab8" PageViewID="PageViewThrottling" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="Technical" runat="server">
		<asp:CheckBox ID="SMTPPort" runat="server" />
		<asp:CheckBox ID="SMTPAltPortEnabled" runat="server" />
		<asp:CheckBox ID="SMTPAltPort" runat="server" />
		<asp:CheckBox ID="POPPort" runat="server" />
		<asp:CheckBox ID="IMAPPort" runat="server" />
		<asp:CheckBox ID="LDAPPort" runat="server" />
		<asp:CheckBox ID="SMTPAuthentication" runat="server" />
		<asp:CheckBox ID="BypassForwardBlacklist" runat="server" />
		<asp:CheckBox ID="BypassGreyListing" runat="server" />
		<asp:CheckBox ID="chkRestrictAutoResponses" runat="server" />
		<asp:CheckBox ID="LDAPOptOut" runat="server" />
		<asp:CheckBox ID="SpamRelayOption" runat="server" />
		<asp:CheckBox ID="SpamForwardOption" runat="server" />
	</rad:PageView>
	<rad:PageView ID="Features" runat="server">
		<asp:CheckBox ID="EnableCalendar" runat="server" />
		<asp:CheckBox ID="CatchAllRestriction" runat="server" />
		<asp:CheckBox ID="EnableContacts" runat="server" />
		<asp:CheckBox ID="EnableDomainAliases" runat="server" />
		<asp:CheckBox ID="EnableDomainContentFiltering" runat="server" />
		<table><tr id="trEnableEmailReports" runat="server"><td><asp:CheckBox ID="EnableEmailReports" runat="server" /></td></tr></table>
		<asp:CheckBox ID="EnableDomainKeys" runat="server" />
		<asp:CheckBox ID="EnableDomainReports" runat="server" />
		<asp:CheckBox ID="EnableDomainSpamOptions" runat="server" />
		<asp:CheckBox ID="EnableMailingLists" runat="server" />
		<asp:CheckBox ID="EnableNotes" runat="server" />
		<asp:CheckBox ID="EnableSyncML" runat="server" />
		<asp:CheckBox ID="EnablePopRetrieval" runat="server" />
		<asp:CheckBox ID="EnableTasks" runat="server" />
		<asp:CheckBox ID="EnableUserReports" runat="server" />
	</rad:PageView>
	<rad:PageView ID="Limits" runat="server">
		<asp:CheckBox ID="MaxDomainSize" runat="server" />
		<asp:CheckBox ID="MaxDomainAliases" runat="server" />
		<asp:CheckBox ID="MaxUsers" runat="server" />
		<asp:CheckBox ID="MaxAliases" runat="server" />
		<asp:CheckBox ID="MaxLists" runat="server" />
		<asp:CheckBox ID="MaxPopRetrievalAccounts" runat="server" />
		<asp:CheckBox ID="MaxMessageSize" runat="server" />
		<asp:CheckBox ID="MaxRecipients" runat="server" />
	</rad:PageView>
	<rad:PageView ID="Sharing" runat="server">
		<asp:CheckBox ID="SharedGAL" runat="server" />
		<asp:CheckBox ID="SharedCalendars" runat="server" />
		<asp:CheckBox ID="SharedContacts" runat="server" />
		<asp:CheckBox ID="SharedFolders" runat="server" />
		<asp:CheckBox ID="SharedNotes" runat="server" />
		<asp:CheckBox ID="SharedTasks" runat="server" />
	</rad:PageView>
	<rad:PageView ID="PageViewPriority" runat="server">
		<asp:CheckBox ID="chkMessagePriority" runat="server" />
		<asp:CheckBox ID="chkMessagePriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkMailingListPriority" runat="server" />
		<asp:CheckBox ID="chkMailingListPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkSecondRetryPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkSizeThresholdPriority" runat="server" />
		<asp:CheckBox ID="chkSizeThresholdPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkSizeThreshold" runat="server" />
		<asp:CheckBox ID="chkAutoResponderPriority" runat="server" />
		<asp:CheckBox ID="chkAutoResponderPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkBouncePriority" runat="server" />
		<asp:CheckBox ID="chkBouncePriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkEmailReportPriority" runat="server" />
		<asp:CheckBox ID="chkEmailReportPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkEventEmailPriority" runat="server" />
		<asp:CheckBox ID="chkEventEmailPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkFirstRetryPriority" runat="server" />
		<asp:CheckBox ID="chkFirstRetryPriorityEnabled" runat="server" />
		<asp:CheckBox ID="chkSecondRetryPriority" runat="server" />
	</rad:PageView>
	<rad:PageView ID="PageViewThrottling" runat="server">
		<asp:CheckBox ID="chkMaxMessagesPerHourEnabled" runat="server" />
		<asp:CheckBox ID="chkMaxMessagesPerHour" runat="server" />
		<asp:CheckBox ID="chkMaxSmtpOutBandwidthPerHourEnabled" runat="server" />
		<asp:CheckBox ID="chkMaxSmtpOutBandwidthPerHour" runat="server" />
		<asp:CheckBox ID="chkMaxBouncesReceivedPerHourEnabled" runat="server" />
		<asp:CheckBox ID="chkMaxBouncesReceivedPerHour" runat="server" />
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

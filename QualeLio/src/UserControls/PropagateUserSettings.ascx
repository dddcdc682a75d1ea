<%@ Control Language="C#" Inherits="QualeLio.UserControls.PropagateUserSettings" %>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="pvUserSelection" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@PropagateTo" /></td><td><asp:DropDownList ID="drpPropagateSelect" runat="server" /></td></tr>
			<tr id="tr_SystemAdminOptions" runat="server"><td colspan="2"><table>
				<tr><td><asp:CheckBox ID="chkChangeUserSettings" runat="server" /></td></tr>
				<tr><td><asp:CheckBox ID="chkChangeDomUserDefaults" runat="server" /></td></tr>
			</table></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="pvUserInformation" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkTimeZone" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMailboxSizeLimit" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkDisablePasswordChanges" runat="server" /></td></tr>
			<tr id="tr_POPRetrieval" runat="server"><td><asp:CheckBox ID="chkEnablePOPRetrieval" runat="server" /></td></tr>
			<tr id="tr_Greylisting" runat="server"><td><asp:CheckBox ID="chkDisableGreylisting" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableDomainKeys" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="pvDisplaySettings" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkInitialPageLogin" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkDisplayFormat" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSortMessagesBy" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSortMessageOrder" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAutoRefresh" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkItemsPerPage" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkUpcomingAppts" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkDeleteAction" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkPreviewPane" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAutomaticPreview" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkBlockImages" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkDisableScrollBars" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnablePopupsMsgs" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkPopupCalendars" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkPopupContacts" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkPopupNotes" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkPopupTasks" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableAutoPopupReminder" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkDisableRemindersAppts" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableSounds" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="pvComposeSettings" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkComposeFormat" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkComposeFont" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkComposeFontSize" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkTextEncoding" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSpellCheckDictionary" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkForwardingMethod" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAutoSaveFreq" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkReplyHeader" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkReplyTextIndicator" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkIncludePreviousReply" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableSentItems" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkCloseMessage" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnablePopupsNewMsgs" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableReadReceiptsDflt" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="pvForwarding" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkForwardingAddress" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableDeletionForward" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="pvThrottling" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkMaxMessagesPerHourEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxMessagesPerHour" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxSmtpOutBandwidthPerHourEnabled" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkMaxSmtpOutBandwidthPerHour" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="pvPlusAddressing" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkPlusAddressAction" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnablePlusAddress" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>

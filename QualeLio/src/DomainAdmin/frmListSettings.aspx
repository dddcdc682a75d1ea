<%@ Page AutoEventWireup="false" Language="C#" Inherits="QualeLio.DomainAdmin.frmListSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<div>
	<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" />
	<evb:ButtonBarIcon ID="DigestSettingsIcon" runat="server" ResourceIDGlobal="@DigestSettings" ImageFile="Settings.png" OnClick="DigestSettingsIcon_Click" />
	<evb:ButtonBarIcon ID="CancelTextImageButton" runat="server" ResourceIDGlobal="@Cancel" ImageFile="Cancel.png" />
</div>
<rad:RadMenu ID="ActionsMenu" runat="server">
	<Items>
		<rad:RadMenuItem ID="RadMenuItem1" runat="server" Text="@Actions" PostBack="false">
			<Items>
				<rad:RadMenuItem ID="menuSubscribers" runat="server" Text="@Subscribers" Value="Subscribers" />
				<rad:RadMenuItem ID="menuDigestSub" runat="server" Text="@DigestSubscribers" Value="DigestSubscribers" />
				<rad:RadMenuItem ID="menuWhitelisted" runat="server" Text="@WhitelistedPosters" Value="WhitelistedPosters" />
				<rad:RadMenuItem ID="menuBlacklisted" runat="server" Text="@BlacklistedPosters" Value="BlacklistedPosters" />
			</Items>
		</rad:RadMenuItem>
	</Items>
</rad:RadMenu>
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab1" runat="server" Text="@General" />
		<rad:Tab ID="Tab4" runat="server" Text="@Options" />
		<rad:Tab ID="Tab2" runat="server" Text="@HeaderFooter" />
		<rad:Tab ID="Tab3" runat="server" Text="@SubscribeEmail" />
		<rad:Tab ID="Tab6" runat="server" Text="@Throttling" />
		<rad:Tab ID="Tab5" runat="server" Text="@HelpFile" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PageViewAdmin" runat="server">
		<evb:WarningMessage ID="PostingWarningMessage" runat="server" Visible="false" />
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@ListName" /></td><td><evb:ValidatedTextBox ID="txtListName" runat="server" /><asp:Label ID="lblListName" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@Moderator" /></td><td><asp:DropDownList ID="lstListAdmin" runat="server" /><asp:TextBox ID="txtModeratorUsername" runat="server" Visible="false" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@Password" /></td><td><evb:ValidatedTextBox ID="txtPassword" runat="server" /> <asp:CheckBox ID="chkEnablePassword" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@WhoCanPost" /></td><td><asp:DropDownList ID="lstPostOption" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@SubjectPrefix" /></td><td><evb:ValidatedTextBox ID="txtSubjectPrefix" runat="server" /> <asp:CheckBox ID="chkEnableSubjectPrefix" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@MaxMessageSize" /></td><td><evb:ValidatedTextBox ID="txtMaxMessageSize" runat="server" CheckIsInteger="true" /> <evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@KB" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@MaxRecipientsPerMessage" /></td><td><evb:ValidatedTextBox ID="txtMaxRecipientsPerMessage" runat="server" CheckIsInteger="true" /> <evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@ZeroForUnlimited" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="chkDisableList" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@Description" /></td><td><evb:ValidatedTextBox ID="txtDescription" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewOptions" runat="server">
		<table>
			<tr><td><asp:CheckBox ID="chkEnableDigestMode" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkReplyToList" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableHeader" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableFooter" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSendSubscribe" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkSendUnsubscribe" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnablePostersList" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableSubscriptions" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkEnableListCommand" runat="server" /></td></tr>
			<tr><td><asp:CheckBox ID="chkAllowUnsubscribeFromSubject" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewHeader" runat="server">
		<table>
			<tr><td><asp:Label ID="lblInfoHeader" runat="server" /></td><td><evb:ValidatedTextBox ID="txtHeader" runat="server" TextMode="MultiLine" Rows="6" /></td></tr>
			<tr><td><asp:Label ID="lblInfoFooter" runat="server" /></td><td><evb:ValidatedTextBox ID="txtFooter" runat="server" TextMode="MultiLine" Rows="6" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSubscribeEmail" runat="server">
		<table>
			<tr><td><asp:Label ID="lblSubscribeEmail" runat="server" /></td></tr>
			<tr><td><evb:ValidatedTextBox ID="txtSubscribeEmail" runat="server" TextMode="MultiLine" Rows="10" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewThrottling" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel44" runat="server" ResourceIDGlobal="@MaxMessagesPerHour" /></td><td><evb:ValidatedTextBox ID="txtMaxMessagesPerHour" runat="server" /> <evb:GlobalizedCheckbox ID="chkMaxMessagesPerHourEnabled" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel45" runat="server" ResourceIDGlobal="@MaxBandwidthPerHour" /></td><td><evb:ValidatedTextBox ID="txtMaxBandwidthPerHour" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel46" runat="server" ResourceIDGlobal="@MB" /> <evb:GlobalizedCheckbox ID="chkMaxBandwidthPerHourEnabled" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewHelpFile" runat="server">
		<table>
			<tr><td><asp:Label ID="lblHelpFile" runat="server" /></td></tr>
			<tr><td><evb:ValidatedTextBox ID="txtHelpFile" runat="server" TextMode="MultiLine" Rows="10" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

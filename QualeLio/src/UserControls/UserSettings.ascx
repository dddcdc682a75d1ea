<%@ Control Language="C#" Inherits="QualeLio.UserControls.UserSettings" %>
<table>
	<tr id="trUserRows" runat="server"><td colspan="2"><table>
		<tr><td><evb:GlobalizedLabel ID="lblUserName" runat="server" ResourceIDGlobal="@Username" /></td><td><asp:TextBox ID="txtUserName" runat="server" /><asp:Label ID="lblDomain" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="lblFullName" runat="server" ResourceIDGlobal="@FullName" /></td><td><asp:TextBox ID="txtFullName" runat="server" /></td></tr>
		<tr id="trCurrentPassword" runat="server" visible="false"><td><evb:GlobalizedLabel ID="lblCurrentPassword" runat="server" ResourceIDGlobal="@CurrentPassword" /></td><td><asp:TextBox ID="txtCurrentPassword" runat="server" TextMode="Password" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="lblNewPassword" runat="server" ResourceIDGlobal="@Password" /></td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /> <asp:Label ID="lblPassword" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="lblConfirmPassword" runat="server" ResourceIDGlobal="@ConfirmPassword" /></td><td><asp:TextBox ID="txtConfirmPassword" runat="server" TextMode="Password" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="lblMaxMailboxSize" runat="server" ResourceIDGlobal="@MaxMailboxSizeMB" /></td><td><asp:TextBox ID="txtMaxMailboxSize" runat="server" /></td></tr>
		<tr><td><evb:GlobalizedLabel ID="lblForwardList" runat="server" ResourceIDGlobal="@ForwardingAddresses" /></td><td><asp:TextBox ID="txtForwardList" runat="server" TextMode="MultiLine" /></td></tr>
		<tr><td></td><td><evb:GlobalizedCheckbox ID="chkDeleteOnForward" runat="server" ResourceIDGlobal="@DeleteOnForward" /></td></tr>
	</table></td></tr>
	<tr id="trLdapOptOut" runat="server"><td></td><td><evb:GlobalizedCheckbox ID="chkLdapOptOut" runat="server" ResourceIDGlobal="@HideFromLdap" /></td></tr>
	<tr runat="server"><td><evb:GlobalizedLabel ID="lblReplyTo" runat="server" ResourceIDGlobal="@ReplyToAddress" /></td><td><asp:TextBox ID="replyToAddress" runat="server" /></td></tr>
	<tr runat="server"><td><evb:GlobalizedLabel ID="lblSignature" runat="server" ResourceIDGlobal="@Signature" /></td><td><asp:TextBox ID="signature" runat="server" TextMode="MultiLine" /></td></tr>
	<tr runat="server"><td><evb:GlobalizedLabel ID="lblMessagesPerPage" runat="server" ResourceIDGlobal="@MessagesPerPage" /></td><td><asp:TextBox ID="messagesPerPage" runat="server" /></td></tr>
	<tr runat="server"><td><evb:GlobalizedLabel ID="lblTimeZone" runat="server" ResourceIDGlobal="@TimeZoneIndex" /></td><td><asp:TextBox ID="timeZoneIndex" runat="server" /></td></tr>
	<tr runat="server"><td></td><td><evb:GlobalizedCheckbox ID="requestReceipts" runat="server" ResourceIDGlobal="@RequestReceipts" /></td></tr>
	<tr runat="server"><td></td><td><evb:GlobalizedCheckbox ID="blockImages" runat="server" ResourceIDGlobal="@BlockImages" /></td></tr>
	<tr runat="server"><td></td><td><evb:GlobalizedCheckbox ID="plusAddressingEnabled" runat="server" ResourceIDGlobal="@PlusAddressing" /></td></tr>
	<tr runat="server"><td></td><td><evb:GlobalizedCheckbox ID="disableGreylisting" runat="server" ResourceIDGlobal="@DisableGreylisting" /></td></tr>
	<tr runat="server"><td></td><td><evb:GlobalizedCheckbox ID="saveCopyAsSent" runat="server" ResourceIDGlobal="@SaveSentItems" /></td></tr>
	<tr runat="server"><td></td><td><evb:GlobalizedCheckbox ID="enablePopRetrieval" runat="server" ResourceIDGlobal="@EnablePopRetrieval" /></td></tr>
</table>

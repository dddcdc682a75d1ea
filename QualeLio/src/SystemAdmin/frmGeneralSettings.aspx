<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmGeneralSettings" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:ButtonBarIcon ID="SaveTextImageButton" runat="server" ResourceIDGlobal="@Save" ImageFile="Save.png" OnClick="SaveTextImageButton_Click" />
<evb:ButtonBarIcon ID="btnFlushDNS" runat="server" ResourceIDGlobal="@FlushDNSCache" ImageFile="Refresh.png" />
<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
	<Tabs>
		<rad:Tab ID="Tab2" Text="@SystemAdministrator" PageViewID="PageViewAdmin" />
		<rad:Tab ID="Tab3" Text="@MailHandling" PageViewID="PageViewMailHandling" />
		<rad:Tab ID="Tab4" Text="@Spool" PageViewID="PageViewSpool" />
		<rad:Tab ID="Tab5" Text="@Statistics" PageViewID="PageViewStatistics" />
	</Tabs>
</rad:RadTabStrip>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PageViewAdmin" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel2" runat="server" ResourceIDGlobal="@Username" /></td><td><evb:ValidatedTextBox ID="txtAdminUsername" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel3" runat="server" ResourceIDGlobal="@CurrentPassword" /></td><td><asp:TextBox ID="txtAdminPassword" runat="server" TextMode="Password" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel10" runat="server" ResourceIDGlobal="@NewPassword" /></td><td><asp:TextBox ID="txtNewPassword" runat="server" TextMode="Password" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel13" runat="server" ResourceIDGlobal="@ConfirmPassword" /></td><td><asp:TextBox ID="txtConfirmNewPassword" runat="server" TextMode="Password" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel18" runat="server" ResourceIDGlobal="@RowsPerPage" /></td><td><asp:TextBox ID="txtRows" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewMailHandling" runat="server">
		<evb:WarningMessage ID="HostNameWarningMessage" runat="server" />
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel5" runat="server" ResourceIDGlobal="@HostName" /></td><td><evb:ValidatedTextBox ID="txtHostName" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel9" runat="server" ResourceIDGlobal="@PostmasterMailbox" /></td><td><asp:TextBox ID="txtPostmasterMailbox" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel6" runat="server" ResourceIDGlobal="@PrimaryDNS" /></td><td><asp:TextBox ID="DNS1" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel23" runat="server" ResourceIDGlobal="@SecondaryDNS" /></td><td><asp:TextBox ID="DNS2" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel17" runat="server" ResourceIDGlobal="@ServerURL" /></td><td><asp:TextBox ID="txtServerURL" runat="server" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkRedirectOnLogout" runat="server" ResourceIDGlobal="@RedirectOnLogout" /></td></tr>
			<tr><td></td><td><evb:GlobalizedCheckbox ID="chkAllowDomainsToOverride" runat="server" ResourceIDGlobal="@AllowDomainsToOverrideURL" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSpool" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel21" runat="server" ResourceIDGlobal="@SpoolPath" /></td><td><evb:ValidatedTextBox ID="txtSpoolPath" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel7" runat="server" ResourceIDGlobal="@SubSpools" /></td><td><evb:ValidatedTextBox ID="txtSubSpools" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel11" runat="server" ResourceIDGlobal="@DeliveryDelay" /></td><td><evb:ValidatedTextBox ID="txtDeliveryDelay" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel22" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel12" runat="server" ResourceIDGlobal="@RetryIntervals" /></td><td><evb:ValidatedTextBox ID="txtTimeBetweenRetries" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel19" runat="server" ResourceIDGlobal="@Minutes" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel8" runat="server" ResourceIDGlobal="@AttemptsBeforeDNSBounce" /></td><td><evb:ValidatedTextBox ID="txtAttemptsBeforeDNSBounce" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel1" runat="server" ResourceIDGlobal="@SpoolCommandLine" /></td><td><evb:ValidatedTextBox ID="txtSpoolExecutableCmdLine" runat="server" /> <asp:CheckBox ID="chkLaunchSpoolExecutable" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel4" runat="server" ResourceIDGlobal="@CommandLineTimeout" /></td><td><evb:ValidatedTextBox ID="txtCommandLineTimeout" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel28" runat="server" ResourceIDGlobal="@Seconds" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewStatistics" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel20" runat="server" ResourceIDGlobal="@DeleteServerStatisticsAfter" /></td><td><evb:ValidatedTextBox ID="txtAutoCleanServerStatFiles" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel33" runat="server" ResourceIDGlobal="@Months" /> <evb:GlobalizedCheckbox ID="chkAutoCleanServerStatFiles" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel24" runat="server" ResourceIDGlobal="@DeleteDomainStatisticsAfter" /></td><td><evb:ValidatedTextBox ID="txtAutoCleanDomainStatFiles" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel31" runat="server" ResourceIDGlobal="@Months" /> <evb:GlobalizedCheckbox ID="chkAutoCleanDomainStatFiles" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="Globalizedlabel27" runat="server" ResourceIDGlobal="@DeleteUserStatisticsAfter" /></td><td><evb:ValidatedTextBox ID="txtAutoCleanUserStatFiles" runat="server" /> <evb:GlobalizedLabel ID="Globalizedlabel29" runat="server" ResourceIDGlobal="@Months" /> <evb:GlobalizedCheckbox ID="chkAutoCleanUserStatFiles" runat="server" ResourceIDGlobal="@Enabled" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

<%@ Page Language="C#" Inherits="QualeLio.SystemAdmin.frmDashboard" MasterPageFile="~/MasterPages/Horizon/Inner.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
<evb:FlashGaugeManagerOLD ID="FlashGaugeManager1" runat="server" />
<table><tr><td id="trTabStrip" runat="server">
	<rad:RadTabStrip ID="TabStrip" runat="server" MultiPageID="MP1">
		<Tabs>
			<rad:Tab ID="Tab1" Text="@Server" />
			<rad:Tab ID="Tab2" Text="@Usage" />
			<rad:Tab ID="Tab3" Text="@Security" />
		</Tabs>
	</rad:RadTabStrip>
</td></tr></table>
<table><tr><td id="trTabStripBreak" runat="server"><uc:Spacer ID="Spacer1" runat="server" /></td></tr></table>
<rad:RadMultiPage ID="MP1" runat="server">
	<rad:PageView ID="PageViewServer" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel1" runat="server" ResourceIDGlobal="@CPU" /></td><td><evb:FlashGauge ID="CpuHistGauge" runat="server" /></td><td><evb:FlashGauge ID="FlashGauge1" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel2" runat="server" ResourceIDGlobal="@Memory" /></td><td><evb:FlashGauge ID="MemoryHistGauge" runat="server" /></td><td><evb:FlashGauge ID="FlashGauge2" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewUsage" runat="server">
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel5" runat="server" ResourceIDGlobal="@Delivery" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel10" runat="server" ResourceIDGlobal="@Last5Minutes" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel6" runat="server" ResourceIDGlobal="@LastHour" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel11" runat="server" ResourceIDGlobal="@Last24Hours" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel12" runat="server" ResourceIDGlobal="@SinceStart" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel8" runat="server" ResourceIDGlobal="@Local" /></td><td><evb:TextGauge ID="DeliveryLocalCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryLocalCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryLocalCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryLocalCountSinceLastStartGauge" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel9" runat="server" ResourceIDGlobal="@Remote" /></td><td><evb:TextGauge ID="DeliveryRemoteCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryRemoteCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryRemoteCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryRemoteCountSinceLastStartGauge" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel7" runat="server" ResourceIDGlobal="@Total" /></td><td><evb:TextGauge ID="DeliveryCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="DeliveryCountSinceLastStartGauge" runat="server" /></td></tr>
		</table>
		<table>
			<tr><td colspan="2"><evb:GlobalizedLabel ID="GlobalizedLabel3" runat="server" ResourceIDGlobal="@Connectivity" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel43" runat="server" ResourceIDGlobal="@Spool" /></td><td><evb:TextGauge ID="SpoolGauge" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel13" runat="server" ResourceIDGlobal="@SMTP" /></td><td><evb:TextGauge ID="SmtpGauge" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel14" runat="server" ResourceIDGlobal="@POP" /></td><td><evb:TextGauge ID="PopGauge" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel15" runat="server" ResourceIDGlobal="@IMAP" /></td><td><evb:TextGauge ID="ImapGauge" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel16" runat="server" ResourceIDGlobal="@Webmail" /></td><td><evb:TextGauge ID="WebmailGauge" runat="server" /></td></tr>
		</table>
	</rad:PageView>
	<rad:PageView ID="PageViewSecurity" runat="server">
		<table>
			<tr><td></td><td><evb:GlobalizedLabel ID="GlobalizedLabel19" runat="server" ResourceIDGlobal="@Last5Minutes" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel17" runat="server" ResourceIDGlobal="@LastHour" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel18" runat="server" ResourceIDGlobal="@Last24Hours" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel39" runat="server" ResourceIDGlobal="@SinceStart" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel4" runat="server" ResourceIDGlobal="@Viruses" /></td><td><evb:TextGauge ID="VirusCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="VirusCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="VirusCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="VirusCountSinceLastStartGauge" runat="server" /></td></tr>
		</table>
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel23" runat="server" ResourceIDGlobal="@Spam" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel21" runat="server" ResourceIDGlobal="@Last5Minutes" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel20" runat="server" ResourceIDGlobal="@LastHour" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel40" runat="server" ResourceIDGlobal="@Last24Hours" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel22" runat="server" ResourceIDGlobal="@SinceStart" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel24" runat="server" ResourceIDGlobal="@Low" /></td><td><evb:TextGauge ID="SpamLowCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="SpamLowCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="SpamLowCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="SpamLowCountSinceStart" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel25" runat="server" ResourceIDGlobal="@Medium" /></td><td><evb:TextGauge ID="SpamMedCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="SpamMedCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="SpamMedCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="SpamMedSinceStart" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel26" runat="server" ResourceIDGlobal="@High" /></td><td><evb:TextGauge ID="SpamHighCountLastFiveMinutesGauge" runat="server" /></td><td><evb:TextGauge ID="SpamHighCountLastHourGauge" runat="server" /></td><td><evb:TextGauge ID="SpamHighCountLastTwentyFourHoursGauge" runat="server" /></td><td><evb:TextGauge ID="SpamHighSinceStart" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel38" runat="server" ResourceIDGlobal="@IncomingSpamBlocked" /></td><td><evb:TextGauge ID="IncomingSpamBlocked5Min" runat="server" /></td><td><evb:TextGauge ID="IncomingSpamBlocked1Hour" runat="server" /></td><td><evb:TextGauge ID="IncomingSpamBlocked1Day" runat="server" /></td><td><evb:TextGauge ID="IncomingBlockedSinceStart" runat="server" /></td></tr>
		</table>
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel27" runat="server" ResourceIDGlobal="@OutgoingSpam" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel28" runat="server" ResourceIDGlobal="@Last5Minutes" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel29" runat="server" ResourceIDGlobal="@LastHour" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel30" runat="server" ResourceIDGlobal="@Last24Hours" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel41" runat="server" ResourceIDGlobal="@SinceStart" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel31" runat="server" ResourceIDGlobal="@Blocked" /></td><td><evb:TextGauge ID="OutgoingBlocked5Min" runat="server" /></td><td><evb:TextGauge ID="OutgoingBlocked1Hour" runat="server" /></td><td><evb:TextGauge ID="OutgoingBlocked1Day" runat="server" /></td><td><evb:TextGauge ID="OutgoingBlockedSinceStart" runat="server" /></td></tr>
		</table>
		<table>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel32" runat="server" ResourceIDGlobal="@Greylisting" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel33" runat="server" ResourceIDGlobal="@Last5Minutes" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel34" runat="server" ResourceIDGlobal="@LastHour" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel35" runat="server" ResourceIDGlobal="@Last24Hours" /></td><td><evb:GlobalizedLabel ID="GlobalizedLabel42" runat="server" ResourceIDGlobal="@SinceStart" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel36" runat="server" ResourceIDGlobal="@Blocked" /></td><td><evb:TextGauge ID="GreyListBlocked5Min" runat="server" /></td><td><evb:TextGauge ID="GreyListBlocked1Hour" runat="server" /></td><td><evb:TextGauge ID="GreyListBlocked1Day" runat="server" /></td><td><evb:TextGauge ID="GreyListBlockedSinceStart" runat="server" /></td></tr>
			<tr><td><evb:GlobalizedLabel ID="GlobalizedLabel37" runat="server" ResourceIDGlobal="@Allowed" /></td><td><evb:TextGauge ID="GreyListAllowed5Min" runat="server" /></td><td><evb:TextGauge ID="GreyListAllowed1Hour" runat="server" /></td><td><evb:TextGauge ID="GreyListAllowed1Day" runat="server" /></td><td><evb:TextGauge ID="GreyListAllowedSinceStart" runat="server" /></td></tr>
		</table>
	</rad:PageView>
</rad:RadMultiPage>
</asp:Content>

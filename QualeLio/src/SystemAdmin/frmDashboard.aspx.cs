/*
 * Builds the system administrator's statistics dashboard. On every request it registers each gauge
 * control with FlashGaugeManager1 under a string key, then reads two statistics snapshots and adds
 * one value per key to the manager's Data collection. The string keys are the only link between a
 * gauge and its value, so renaming a key on one side means renaming it on the other. Tab text is
 * localized only on the first, non-postback load. CPU and memory become percentages capped at 100,
 * while thread, spool, user and traffic counts are passed through as longs.
 */
namespace QualeLio.SystemAdmin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

    /// <summary>
    /// Code-behind for the dashboard page. ASP.NET binds each protected field to the control with
    /// the same ID in the page markup, so renaming a field also means changing that control's ID.
    /// </summary>
    public class frmDashboard : QualeLio.HelperClasses.CustomPage
    {
        /// <summary>
        /// Holds the gauges and their values: Page_Load adds every gauge below to its Gauges
        /// collection and every statistic to its Data collection.
        /// </summary>
        protected EvbeDex.Web.Controls.FlashGaugeManagerOLD FlashGaugeManager1;
        protected System.Web.UI.HtmlControls.HtmlTableCell trTabStrip;
        /// <summary>
        /// TabStrip and MP1 are passed together, with the page, to the tab localization helper on
        /// the first load.
        /// </summary>
        protected Telerik.WebControls.RadTabStrip TabStrip;
        protected Telerik.WebControls.Tab Tab1;
        protected Telerik.WebControls.Tab Tab2;
        protected Telerik.WebControls.Tab Tab3;
        protected System.Web.UI.HtmlControls.HtmlTableCell trTabStripBreak;
        protected QualeLio.UserControls.Spacer Spacer1;
        protected Telerik.WebControls.RadMultiPage MP1;
        protected Telerik.WebControls.PageView PageViewServer;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        /// <summary>
        /// CpuHistGauge and FlashGauge1 are both registered under the key "CPU", so the one CPU
        /// value added later is the value both are keyed to. MemoryHistGauge and FlashGauge2 share
        /// "Memory" in the same way.
        /// </summary>
        protected EvbeDex.Web.Controls.FlashGauge CpuHistGauge;
        protected EvbeDex.Web.Controls.FlashGauge FlashGauge1;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
        protected EvbeDex.Web.Controls.FlashGauge MemoryHistGauge;
        protected EvbeDex.Web.Controls.FlashGauge FlashGauge2;
        protected Telerik.WebControls.PageView PageViewUsage;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel5;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel10;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel6;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel11;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel12;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel8;
        /// <summary>
        /// Local, remote and total delivery counts, each over four windows: five minutes, one hour,
        /// twenty-four hours and since the last start. Each gauge's key is its field name without
        /// the trailing "Gauge".
        /// </summary>
        protected EvbeDex.Web.Controls.TextGauge DeliveryLocalCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryLocalCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryLocalCountLastTwentyFourHoursGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryLocalCountSinceLastStartGauge;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel9;
        protected EvbeDex.Web.Controls.TextGauge DeliveryRemoteCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryRemoteCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryRemoteCountLastTwentyFourHoursGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryRemoteCountSinceLastStartGauge;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel7;
        protected EvbeDex.Web.Controls.TextGauge DeliveryCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryCountLastTwentyFourHoursGauge;
        protected EvbeDex.Web.Controls.TextGauge DeliveryCountSinceLastStartGauge;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel3;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel43;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel13;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel14;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel15;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel16;
        /// <summary>
        /// Spool, SMTP, POP, IMAP and webmail gauges show single current counts taken from the
        /// current statistics snapshot, not the traffic snapshot. WebmailGauge is keyed
        /// "OnlineUsers".
        /// </summary>
        protected EvbeDex.Web.Controls.TextGauge SpoolGauge;
        protected EvbeDex.Web.Controls.TextGauge SmtpGauge;
        protected EvbeDex.Web.Controls.TextGauge PopGauge;
        protected EvbeDex.Web.Controls.TextGauge ImapGauge;
        protected EvbeDex.Web.Controls.TextGauge WebmailGauge;
        protected Telerik.WebControls.PageView PageViewSecurity;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel4;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel19;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel17;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel18;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel39;
        /// <summary>
        /// Virus counts use the same four windows as deliveries, and their keys follow the same
        /// field-name-minus-"Gauge" rule.
        /// </summary>
        protected EvbeDex.Web.Controls.TextGauge VirusCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge VirusCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge VirusCountLastTwentyFourHoursGauge;
        protected EvbeDex.Web.Controls.TextGauge VirusCountSinceLastStartGauge;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel23;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel21;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel20;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel40;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel22;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel24;
        protected EvbeDex.Web.Controls.TextGauge SpamLowCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamLowCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamLowCountLastTwentyFourHoursGauge;
        /// <summary>
        /// The since-start spam gauges break the naming pattern: SpamLowCountSinceStart is keyed
        /// "SpamLowSinceStart", while SpamMedSinceStart and SpamHighSinceStart use their own field
        /// names as keys.
        /// </summary>
        protected EvbeDex.Web.Controls.TextGauge SpamLowCountSinceStart;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel25;
        protected EvbeDex.Web.Controls.TextGauge SpamMedCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamMedCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamMedCountLastTwentyFourHoursGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamMedSinceStart;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel26;
        protected EvbeDex.Web.Controls.TextGauge SpamHighCountLastFiveMinutesGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamHighCountLastHourGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamHighCountLastTwentyFourHoursGauge;
        protected EvbeDex.Web.Controls.TextGauge SpamHighSinceStart;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel38;
        /// <summary>
        /// Incoming and outgoing blocked counts, and the grey list gauges further down, use keys
        /// equal to their field names, in 5Min, 1Hour, 1Day and SinceStart form.
        /// </summary>
        protected EvbeDex.Web.Controls.TextGauge IncomingSpamBlocked5Min;
        protected EvbeDex.Web.Controls.TextGauge IncomingSpamBlocked1Hour;
        protected EvbeDex.Web.Controls.TextGauge IncomingSpamBlocked1Day;
        protected EvbeDex.Web.Controls.TextGauge IncomingBlockedSinceStart;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel27;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel28;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel29;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel30;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel41;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel31;
        protected EvbeDex.Web.Controls.TextGauge OutgoingBlocked5Min;
        protected EvbeDex.Web.Controls.TextGauge OutgoingBlocked1Hour;
        protected EvbeDex.Web.Controls.TextGauge OutgoingBlocked1Day;
        protected EvbeDex.Web.Controls.TextGauge OutgoingBlockedSinceStart;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel32;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel33;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel34;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel35;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel42;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel36;
        protected EvbeDex.Web.Controls.TextGauge GreyListBlocked5Min;
        protected EvbeDex.Web.Controls.TextGauge GreyListBlocked1Hour;
        protected EvbeDex.Web.Controls.TextGauge GreyListBlocked1Day;
        protected EvbeDex.Web.Controls.TextGauge GreyListBlockedSinceStart;
        protected EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel37;
        protected EvbeDex.Web.Controls.TextGauge GreyListAllowed5Min;
        protected EvbeDex.Web.Controls.TextGauge GreyListAllowed1Hour;
        protected EvbeDex.Web.Controls.TextGauge GreyListAllowed1Day;
        protected EvbeDex.Web.Controls.TextGauge GreyListAllowedSinceStart;
        /// <summary>
        /// Runs on every request, postbacks included. It first registers all gauges with their
        /// keys, then fetches the current statistics and the message traffic statistics and adds a
        /// value for each key.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) 
		{
			// Tab localization happens only on the initial load. Everything after this block,
			// registration and data alike, runs on every request.
			if (!IsPostBack)
			{
				// localize the tabs
				HelperClasses.RadTabStripHelper.LocalizeTabs(this.TabStrip, this.MP1, this);
			}

			//Data has to come in the same order, so we might as well add it that way....

			//CPU
			FlashGaugeManager1.Gauges.Add(CpuHistGauge, "CPU");
			// Second gauge under "CPU"; it shares the single CPU value rather than having its own
			// data entry.
			FlashGaugeManager1.Gauges.Add(FlashGauge1, "CPU");

			//Memory
			FlashGaugeManager1.Gauges.Add(MemoryHistGauge, "Memory");
			// As with CPU, both memory gauges are tied to the one "Memory" value computed below.
			FlashGaugeManager1.Gauges.Add(FlashGauge2, "Memory");

			//Spool
			FlashGaugeManager1.Gauges.Add(SpoolGauge, "SpoolCount");

			//Usage
			FlashGaugeManager1.Gauges.Add(DeliveryCountLastFiveMinutesGauge, "DeliveryCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(DeliveryCountLastHourGauge, "DeliveryCountLastHour");
			FlashGaugeManager1.Gauges.Add(DeliveryCountLastTwentyFourHoursGauge, "DeliveryCountLastTwentyFourHours");
			FlashGaugeManager1.Gauges.Add(DeliveryCountSinceLastStartGauge, "DeliveryCountSinceLastStart");
			// Local delivery keys mirror the total delivery keys with "Local" inserted; the values
			// come from the mts.localDeliveryCount_* fields.
			FlashGaugeManager1.Gauges.Add(DeliveryLocalCountLastFiveMinutesGauge, "DeliveryLocalCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(DeliveryLocalCountLastHourGauge, "DeliveryLocalCountLastHour");
			FlashGaugeManager1.Gauges.Add(DeliveryLocalCountLastTwentyFourHoursGauge, "DeliveryLocalCountLastTwentyFourHours");
			FlashGaugeManager1.Gauges.Add(DeliveryLocalCountSinceLastStartGauge, "DeliveryLocalCountSinceLastStart");
			FlashGaugeManager1.Gauges.Add(DeliveryRemoteCountLastFiveMinutesGauge, "DeliveryRemoteCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(DeliveryRemoteCountLastHourGauge, "DeliveryRemoteCountLastHour");
			FlashGaugeManager1.Gauges.Add(DeliveryRemoteCountLastTwentyFourHoursGauge, "DeliveryRemoteCountLastTwentyFourHours");
			FlashGaugeManager1.Gauges.Add(DeliveryRemoteCountSinceLastStartGauge, "DeliveryRemoteCountSinceLastStart");

			//Connectivity
			FlashGaugeManager1.Gauges.Add(SmtpGauge, "SmtpThreads");
			FlashGaugeManager1.Gauges.Add(PopGauge, "PopThreads");
			FlashGaugeManager1.Gauges.Add(ImapGauge, "ImapThreads");
			// The webmail gauge is keyed to the number of online users, cs.onlineUsers, not to a
			// thread count.
			FlashGaugeManager1.Gauges.Add(WebmailGauge, "OnlineUsers");

			//Security
			FlashGaugeManager1.Gauges.Add(VirusCountLastFiveMinutesGauge, "VirusCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(VirusCountLastHourGauge, "VirusCountLastHour");
			FlashGaugeManager1.Gauges.Add(VirusCountLastTwentyFourHoursGauge, "VirusCountLastTwentyFourHours");
			FlashGaugeManager1.Gauges.Add(VirusCountSinceLastStartGauge, "VirusCountSinceLastStart");
			FlashGaugeManager1.Gauges.Add(SpamLowCountLastFiveMinutesGauge, "SpamLowCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(SpamLowCountLastHourGauge, "SpamLowCountLastHour");
			FlashGaugeManager1.Gauges.Add(SpamLowCountLastTwentyFourHoursGauge, "SpamLowCountLastTwentyFourHours");
			// Key "SpamLowSinceStart" is shorter than the field name and must match the Data.Add
			// key used for spam-low since start.
			FlashGaugeManager1.Gauges.Add(SpamLowCountSinceStart, "SpamLowSinceStart");
			FlashGaugeManager1.Gauges.Add(SpamMedCountLastFiveMinutesGauge, "SpamMedCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(SpamMedCountLastHourGauge, "SpamMedCountLastHour");
			FlashGaugeManager1.Gauges.Add(SpamMedCountLastTwentyFourHoursGauge, "SpamMedCountLastTwentyFourHours");
			FlashGaugeManager1.Gauges.Add(SpamMedSinceStart, "SpamMedSinceStart");
			FlashGaugeManager1.Gauges.Add(SpamHighCountLastFiveMinutesGauge, "SpamHighCountLastFiveMinutes");
			FlashGaugeManager1.Gauges.Add(SpamHighCountLastHourGauge, "SpamHighCountLastHour");
			FlashGaugeManager1.Gauges.Add(SpamHighCountLastTwentyFourHoursGauge, "SpamHighCountLastTwentyFourHours");
			FlashGaugeManager1.Gauges.Add(SpamHighSinceStart, "SpamHighSinceStart");
			FlashGaugeManager1.Gauges.Add(OutgoingBlocked5Min, "OutgoingBlocked5Min");
			FlashGaugeManager1.Gauges.Add(OutgoingBlocked1Hour, "OutgoingBlocked1Hour");
			FlashGaugeManager1.Gauges.Add(OutgoingBlocked1Day, "OutgoingBlocked1Day");
			FlashGaugeManager1.Gauges.Add(OutgoingBlockedSinceStart, "OutgoingBlockedSinceStart");
			FlashGaugeManager1.Gauges.Add(IncomingSpamBlocked5Min, "IncomingSpamBlocked5Min");
			FlashGaugeManager1.Gauges.Add(IncomingSpamBlocked1Hour, "IncomingSpamBlocked1Hour");
			FlashGaugeManager1.Gauges.Add(IncomingSpamBlocked1Day, "IncomingSpamBlocked1Day");
			FlashGaugeManager1.Gauges.Add(IncomingBlockedSinceStart, "IncomingBlockedSinceStart");
			FlashGaugeManager1.Gauges.Add(GreyListBlocked5Min, "GreyListBlocked5Min");
			FlashGaugeManager1.Gauges.Add(GreyListBlocked1Hour, "GreyListBlocked1Hour");
			FlashGaugeManager1.Gauges.Add(GreyListBlocked1Day, "GreyListBlocked1Day");
			FlashGaugeManager1.Gauges.Add(GreyListBlockedSinceStart, "GreyListBlockedSinceStart");
			FlashGaugeManager1.Gauges.Add(GreyListAllowed5Min, "GreyListAllowed5Min");
			FlashGaugeManager1.Gauges.Add(GreyListAllowed1Hour, "GreyListAllowed1Hour");
			FlashGaugeManager1.Gauges.Add(GreyListAllowed1Day, "GreyListAllowed1Day");
			FlashGaugeManager1.Gauges.Add(GreyListAllowedSinceStart, "GreyListAllowedSinceStart");



			// Fetched for Global.CurrentUser on every request; it supplies CPU, memory, thread,
			// spool and online-user values. CPU is capped at 100 before the cast to long, but it
			// has no lower bound: 130 becomes 100, while a negative value passes through
			// unchanged.
			EvbeDex.ZallaLio.Remoting.CurrentStatistics cs = HelperClasses.RemoteWrapper.GetCurrentStatistics(Global.CurrentUser);
					
			//Cpu
			FlashGaugeManager1.Data.Add("CPU", (long)((cs.cpu > 100) ? 100 : cs.cpu));

			//Memory
			int memory = 0;
			// Guards the division: when totalSystemMemory is zero or negative, memory stays 0 and
			// no percentage is computed.
			if (cs.totalSystemMemory > 0)
			{
				// Multiplying by 100 before dividing keeps the percentage from collapsing to 0 if
				// the fields are integers. Example: memory 512, total 2048 gives 51200 / 2048 =
				// 25, and adding 1 gives 26. Because of the added 1, any positive usage shows at
				// least 1, and usage equal to the total gives 101.
				memory = Convert.ToInt32(cs.memory * 100 / cs.totalSystemMemory) + 1;
			}
			// Lower clamp for a negative memory reading, which would otherwise give a negative
			// percentage.
			if (memory < 0) memory = 0;
			// Upper clamp; for example, the 101 from memory equal to the total becomes 100.
			if (memory > 100) memory = 100;
			// This one entry is the value for both gauges registered under "Memory".
			FlashGaugeManager1.Data.Add("Memory", (long)memory);


			//Connectivity
			FlashGaugeManager1.Data.Add("SmtpThreads", (long)cs.smtpThreads);
			// Thread, spool and user counts are cast straight to long with no clamping.
			// "SpoolCount" feeds SpoolGauge, which was registered with the Usage group above.
			FlashGaugeManager1.Data.Add("PopThreads", (long)cs.popThreads);
			FlashGaugeManager1.Data.Add("ImapThreads", (long)cs.imapThreads);
			FlashGaugeManager1.Data.Add("SpoolCount", (long)cs.spoolCount);
			FlashGaugeManager1.Data.Add("OnlineUsers", (long)cs.onlineUsers);


			//DELIVERY

			EvbeDex.ZallaLio.Remoting.MessageTrafficStatistics mts = HelperClasses.RemoteWrapper.GetMessageTrafficStatistics(Global.CurrentUser);

			//Delivery
			FlashGaugeManager1.Data.Add("DeliveryCountLastFiveMinutes", (long)mts.deliveryCount_Last5Minutes);
			// Traffic values come from the second snapshot, mts, fetched for the same user through
			// the same helper class. The five-minute, hour and day delivery counts are cast to
			// long.
			FlashGaugeManager1.Data.Add("DeliveryCountLastHour", (long)mts.deliveryCount_LastHour);
			FlashGaugeManager1.Data.Add("DeliveryCountLastTwentyFourHours", (long)mts.deliveryCount_Last24Hours);
			// Since-last-start totals go through Convert.ToInt64. It throws OverflowException if
			// the value does not fit in a long, and it rounds a fractional value to the nearest
			// integer, ties to even.
			FlashGaugeManager1.Data.Add("DeliveryCountSinceLastStart", Convert.ToInt64(mts.deliveryCount_SinceLastStart));

			//LocalDelivery
			FlashGaugeManager1.Data.Add("DeliveryLocalCountLastFiveMinutes", (long)mts.localDeliveryCount_Last5Minutes);
			FlashGaugeManager1.Data.Add("DeliveryLocalCountLastHour", (long)mts.localDeliveryCount_LastHour);
			FlashGaugeManager1.Data.Add("DeliveryLocalCountLastTwentyFourHours", (long)mts.localDeliveryCount_Last24Hours);
			FlashGaugeManager1.Data.Add("DeliveryLocalCountSinceLastStart", Convert.ToInt64(mts.localDeliveryCount_SinceLastStart));

			//RemoteDelivery
			FlashGaugeManager1.Data.Add("DeliveryRemoteCountLastFiveMinutes", (long)mts.remoteDeliveryCount_Last5Minutes);
			FlashGaugeManager1.Data.Add("DeliveryRemoteCountLastHour", (long)mts.remoteDeliveryCount_LastHour);
			FlashGaugeManager1.Data.Add("DeliveryRemoteCountLastTwentyFourHours", (long)mts.remoteDeliveryCount_Last24Hours);
			FlashGaugeManager1.Data.Add("DeliveryRemoteCountSinceLastStart", Convert.ToInt64(mts.remoteDeliveryCount_SinceLastStart));

			//SECURITY

			//Virus
			FlashGaugeManager1.Data.Add("VirusCountLastFiveMinutes", (long)mts.virusCount_Last5Minutes);
			// Virus values follow the delivery pattern: casts for the three time windows and
			// Convert.ToInt64 for the since-start total.
			FlashGaugeManager1.Data.Add("VirusCountLastHour", (long)mts.virusCount_LastHour);
			FlashGaugeManager1.Data.Add("VirusCountLastTwentyFourHours", (long)mts.virusCount_Last24Hours);
			FlashGaugeManager1.Data.Add("VirusCountSinceLastStart", Convert.ToInt64(mts.virusCount_SinceLastStart));

			//SpamLow
			FlashGaugeManager1.Data.Add("SpamLowCountLastFiveMinutes", Convert.ToInt64(mts.spamLowCount_Last5Minutes));
			// From spam low onward, every window, not only the since-start total, goes through
			// Convert.ToInt64.
			FlashGaugeManager1.Data.Add("SpamLowCountLastHour", Convert.ToInt64(mts.spamLowCount_LastHour));
			FlashGaugeManager1.Data.Add("SpamLowCountLastTwentyFourHours", Convert.ToInt64(mts.spamLowCount_Last24Hours));
			// Key matches the "SpamLowSinceStart" registration, not the SpamLowCountSinceStart
			// field name.
			FlashGaugeManager1.Data.Add("SpamLowSinceStart", Convert.ToInt64(mts.spamLowCount_SinceLastStart));

			//SpamMed
			FlashGaugeManager1.Data.Add("SpamMedCountLastFiveMinutes", Convert.ToInt64(mts.spamMedCount_Last5Minutes));
			FlashGaugeManager1.Data.Add("SpamMedCountLastHour", Convert.ToInt64(mts.spamMedCount_LastHour));
			FlashGaugeManager1.Data.Add("SpamMedCountLastTwentyFourHours", Convert.ToInt64(mts.spamMedCount_Last24Hours));
			// Medium and high spam follow the same four-window pattern, with keys matching their
			// registrations exactly.
			FlashGaugeManager1.Data.Add("SpamMedSinceStart", Convert.ToInt64(mts.spamMedCount_SinceLastStart));

			//SpamHigh
			FlashGaugeManager1.Data.Add("SpamHighCountLastFiveMinutes", Convert.ToInt64(mts.spamHighCount_Last5Minutes));
			FlashGaugeManager1.Data.Add("SpamHighCountLastHour", Convert.ToInt64(mts.spamHighCount_LastHour));
			FlashGaugeManager1.Data.Add("SpamHighCountLastTwentyFourHours", Convert.ToInt64(mts.spamHighCount_Last24Hours));
			FlashGaugeManager1.Data.Add("SpamHighSinceStart", Convert.ToInt64(mts.spamHighCount_SinceLastStart));

			//Outgoing Spam Blocked
			FlashGaugeManager1.Data.Add("OutgoingBlocked5Min", Convert.ToInt64(mts.outgoing_Last5Minutes));
			// Outgoing blocked values come from the mts.outgoing_* fields. "1Day" in the key
			// corresponds to the Last24Hours field.
			FlashGaugeManager1.Data.Add("OutgoingBlocked1Hour", Convert.ToInt64(mts.outgoing_LastHour));
			FlashGaugeManager1.Data.Add("OutgoingBlocked1Day", Convert.ToInt64(mts.outgoing_Last24Hours));
			FlashGaugeManager1.Data.Add("OutgoingBlockedSinceStart", Convert.ToInt64(mts.outgoing_SinceLastStart));

			//Incoming Spam Blocked
			FlashGaugeManager1.Data.Add("IncomingSpamBlocked5Min", Convert.ToInt64(mts.incoming_Last5Minutes));
			// Incoming blocked values come from mts.incoming_*; the since-start key drops "Spam"
			// ("IncomingBlockedSinceStart"), matching its registration.
			FlashGaugeManager1.Data.Add("IncomingSpamBlocked1Hour", Convert.ToInt64(mts.incoming_LastHour));
			FlashGaugeManager1.Data.Add("IncomingSpamBlocked1Day", Convert.ToInt64(mts.incoming_Last24Hours));
			FlashGaugeManager1.Data.Add("IncomingBlockedSinceStart", Convert.ToInt64(mts.incoming_SinceLastStart));

			//Grey List Blocked
			FlashGaugeManager1.Data.Add("GreyListBlocked5Min", Convert.ToInt64(mts.greylistingBlocked_Last5Minutes));
			// Grey list blocked counts come from mts.greylistingBlocked_*, with the same 5Min,
			// 1Hour, 1Day and SinceStart mapping.
			FlashGaugeManager1.Data.Add("GreyListBlocked1Hour", Convert.ToInt64(mts.greylistingBlocked_LastHour));
			FlashGaugeManager1.Data.Add("GreyListBlocked1Day", Convert.ToInt64(mts.greylistingBlocked_Last24Hours));
			FlashGaugeManager1.Data.Add("GreyListBlockedSinceStart", Convert.ToInt64(mts.greylistingBlocked_SinceLastStart));

			//Grey List Allowed
			FlashGaugeManager1.Data.Add("GreyListAllowed5Min", Convert.ToInt64(mts.greylistingAllowed_Last5Minutes));
			// Grey list allowed counts come from mts.greylistingAllowed_*. These are the last Data
			// entries: any registered key not added above gets no value from this page.
			FlashGaugeManager1.Data.Add("GreyListAllowed1Hour", Convert.ToInt64(mts.greylistingAllowed_LastHour));
			FlashGaugeManager1.Data.Add("GreyListAllowed1Day", Convert.ToInt64(mts.greylistingAllowed_Last24Hours));
			FlashGaugeManager1.Data.Add("GreyListAllowedSinceStart", Convert.ToInt64(mts.greylistingAllowed_SinceLastStart));



		}
	}
}

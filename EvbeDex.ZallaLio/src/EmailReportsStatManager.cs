/*
 * Records server metrics in monthly statistic files, one slot per ten minutes, then reads them
 * back to draw charts that are emailed on a schedule. Callers pass raw values to
 * StatManager.ReportStats, which keeps them per type and, when a new minute or ten-minute bucket
 * starts, writes their average into the current month's file through WriteStats. ReadStats walks a
 * date range month by month and returns one flat slot array per type, with zeros where no file or
 * data exists. EmailReports runs due reports on a background thread: CreateChart picks a time
 * window and step, reads through MailServer.statManager and renders a PNG to the Temp folder, then
 * ProcessEmailReport writes .eml and .hdr spool files. The dictionary of open files is shared
 * between readers and writers and guarded by one lock.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using TcpServerLib;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.MailStore;
using System.Threading;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Data;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Drawing;
using EvbeDex.Standards;
using EvbeDex.Licensing;

namespace EvbeDex.ZallaLio
{
    #region StatisticDataCollection Objects

    /// <summary>
    /// Holds only static members; the one piece of state is the worker thread, which is used to
    /// tell whether a run is in progress.
    /// </summary>
    internal class EmailReports
    {
        /// <summary>
        /// Returns one series per requested type, in the same order as statTypes, each built from
        /// the raw ten-minute slots in the range and then condensed to the chosen step.
        /// </summary>
        private static StatisticData2[] GetStats2(DateTime startDate, DateTime endDate, StatType[] statTypes, StatisticData2Step step)
        {
            // Each read item holds every ten-minute slot from the start date's first slot through
            // the end date's last slot, so a one-day range gives 144 values per type.
            StatManagerFileReadItem[] readItems = MailServer.statManager.ReadStats(statTypes, startDate, endDate);

            List<StatisticData2> statsList = new List<StatisticData2>();

            StatisticData2 stat;
            int[] avgValues;
            foreach (StatManagerFileReadItem item in readItems)
            {
                stat = new StatisticData2();
                stat.type = MailServer.ConvertStatType(item.type);
                // The averaged array's length sets how many chart rows CreateChart builds, so
                // every series must come back with the same length.
                avgValues = MailServer.AverageStatResultsByStep(item.results, step);
                stat.values = avgValues;
                statsList.Add(stat);
            }

            return statsList.ToArray();
        }

        /// <summary>
        /// Set each time ProcessEmailReports starts a run and kept afterwards; it is only read
        /// through EmailReportsIsProcessing.
        /// </summary>
        private static Thread emailReportsThread;
        /// <summary>
        /// False before any run has started and again once the last started thread has ended.
        /// </summary>
        public static bool EmailReportsIsProcessing
        {
            get { return emailReportsThread != null && emailReportsThread.IsAlive; }
        }

        public static void ProcessEmailReports()
        {
            // A call made while a run is still alive returns without starting a second thread.
            if (EmailReportsIsProcessing)
                return;

            emailReportsThread = new Thread(new ThreadStart(ProcessEmailReportsThread));
            emailReportsThread.Start();
        }

        /// <summary>
        /// Builds one PNG line chart for a chart definition and returns its full path, or an empty
        /// string when there is nothing to draw. The start and end parameters receive the chart's
        /// window, with end exclusive, and are set before any data is read.
        /// </summary>
        private static string CreateChart(ReportingChart rc, ref DateTime start, ref DateTime end)
        {
            System.Data.DataTable reportTable = new System.Data.DataTable("data");
            // The index and dt columns come first, followed by one integer column per chart item;
            // FillChart plots the item columns against dt.
            reportTable.Columns.AddRange(new DataColumn[] { new DataColumn("index", typeof(int)), new DataColumn("dt", typeof(DateTime)) });
            List<StatType> statTypesList = new List<StatType>();

            List<string> statNameList = new List<string>();
            List<string> statFriendlyNameList = new List<string>();
            List<Color> statColorList = new List<Color>();
            foreach (ReportingItem ri in rc.reports)
            {
                // Columns are named after the item type, and later each series is stored under its
                // converted type's name, so the two names must agree or the row assignment throws.
                reportTable.Columns.Add(ri.type.ToString(), typeof(int));
                // The color is stored as the decimal text of a signed ARGB integer; text that is
                // not a number throws here and ends the whole report.
                statColorList.Add(Color.FromArgb(int.Parse(ri.color)));

                statNameList.Add(ri.type.ToString());
                // Maps each item to a display label and to the stat type to read; labels and types
                // are added in the same order as the items, so positions line up with the columns
                // and colors.
                switch (ri.type)
                {
                    case ReportingItems.CPU:
                        statFriendlyNameList.Add("CPU (%)");
                        statTypesList.Add(StatType.CPU);
                        break;
                    case ReportingItems.DeliveryThreads:
                        statFriendlyNameList.Add("Delivery Threads");
                        statTypesList.Add(StatType.DeliveryThreads);
                        break;
                    case ReportingItems.IMAPThreads:
                        statFriendlyNameList.Add("IMAP Threads");
                        statTypesList.Add(StatType.IMAPThreads);
                        break;
                    case ReportingItems.LocalMessagesDelivered:
                        statFriendlyNameList.Add("Local Messages (msgs/5min)");
                        statTypesList.Add(StatType.LocalMessagesDelivered);
                        break;
                    case ReportingItems.Memory:
                        statFriendlyNameList.Add("Memory (MB)");
                        statTypesList.Add(StatType.Memory);
                        break;
                    case ReportingItems.OnlineUsers:
                        statFriendlyNameList.Add("Online Users");
                        statTypesList.Add(StatType.OnlineUsers);
                        break;
                    case ReportingItems.PopRetrievalThreads:
                        statFriendlyNameList.Add("POP Retrieval Threads");
                        statTypesList.Add(StatType.PopRetrievalThreads);
                        break;
                    case ReportingItems.POPThreads:
                        statFriendlyNameList.Add("POP Threads");
                        statTypesList.Add(StatType.POPThreads);
                        break;
                    case ReportingItems.RemoteMessagesDelivered:
                        statFriendlyNameList.Add("Remote Messages (msgs/5min)");
                        statTypesList.Add(StatType.RemoteMessagesDelivered);
                        break;
                    case ReportingItems.SMTPThreads:
                        statFriendlyNameList.Add("SMTP Threads");
                        statTypesList.Add(StatType.SMTPThreads);
                        break;
                    case ReportingItems.SpamCount:
                        statFriendlyNameList.Add("Spam Messages (msgs/5min)");
                        statTypesList.Add(StatType.SpamCount);
                        break;
                    case ReportingItems.SpoolCount:
                        statFriendlyNameList.Add("Spool Count");
                        statTypesList.Add(StatType.SpoolCount);
                        break;
                    case ReportingItems.TotalMessagesDelivered:
                        statFriendlyNameList.Add("Total Messages (msgs/5min)");
                        statTypesList.Add(StatType.TotalMessagesDelivered);
                        break;
                    case ReportingItems.VirusCount:
                        statFriendlyNameList.Add("Viruses Removed (msgs/5min)");
                        statTypesList.Add(StatType.VirusCount);
                        break;
                    case ReportingItems.BlockedIMAPConnections:
                        statFriendlyNameList.Add("Blocked IMAP Sessions");
                        statTypesList.Add(StatType.BlockedIMAPConnections);
                        break;
                    case ReportingItems.BlockedPOPConnections:
                        statFriendlyNameList.Add("Blocked POP Sessions");
                        statTypesList.Add(StatType.BlockedPOPConnections);
                        break;
                    case ReportingItems.BlockedSMTPConnections:
                        statFriendlyNameList.Add("Blocked SMTP Connections");
                        statTypesList.Add(StatType.BlockedSMTPConnections);
                        break;
                    case ReportingItems.BlockedIMAP:
                        statFriendlyNameList.Add("Current IMAP Blocks");
                        statTypesList.Add(StatType.BlockedIMAPIP);
                        break;
                    case ReportingItems.BlockedSMTP:
                        statFriendlyNameList.Add("Current SMTP Blocks");
                        statTypesList.Add(StatType.BlockedSMTPIP);
                        break;
                    case ReportingItems.BlockedPOP:
                        statFriendlyNameList.Add("Current POP Blocks");
                        statTypesList.Add(StatType.BlockedPOPIP);
                        break;
                    case ReportingItems.SpamLow:
                        statFriendlyNameList.Add("Messages Spam Low");
                        statTypesList.Add(StatType.SpamLow);
                        break;
                    case ReportingItems.SpamMed:
                        statFriendlyNameList.Add("Messages Spam Med");
                        statTypesList.Add(StatType.SpamMed);
                        break;
                    case ReportingItems.SpamHigh:
                        statFriendlyNameList.Add("Messages Spam High");
                        statTypesList.Add(StatType.SpamHigh);
                        break;
                    case ReportingItems.IncomingSMTPSpamBlocks:
                        statFriendlyNameList.Add("Incoming Messages Blocked");
                        statTypesList.Add(StatType.IncomingSMTPSpamBlocks);
                        break;
                    case ReportingItems.OutgoingSMTPSpamBlocks:
                        statFriendlyNameList.Add("Outgoing Messages Blocked");
                        statTypesList.Add(StatType.OutgoingSMTPSpamBlocks);
                        break;
                    case ReportingItems.LDAPThreads:
                        statFriendlyNameList.Add("LDAP Threads");
                        statTypesList.Add(StatType.LDAPThreads);
                        break;
                    case ReportingItems.GreylistBlocks:
                        statFriendlyNameList.Add("Blocked by Greylisting");
                        statTypesList.Add(StatType.GreyListBlocked);
                        break;
                    case ReportingItems.GreylistAllowed:
                        statFriendlyNameList.Add("Allowed by Greylisting");
                        statTypesList.Add(StatType.GreyListAllowed);
                        break;
                }
            }

            // The window starts from today's midnight. A zero offset combined with a span that
            // contains today is moved back one unit so a finished period is charted.
            DateTime cStart = DateTime.Now.Date;
            DateTime cEnd = cStart;
            TimeSpan cStep = new TimeSpan(0, 10, 0);
            StatisticData2Step stepTime = StatisticData2Step.Minute10;
            int offset = rc.offsetTime;

            // Example: a Day report with offset 0 becomes offset 1, so with a Days offset type it
            // charts yesterday. A Month report with offset 0 only moves back when run on day 1,
            // and a Week report only when run on a Sunday.
            if (offset == 0 && rc.timeSpan == ReportingTimeSpan.Day)
                offset = 1;
            if (offset == 0 && DateTime.Now.Day == 1 && rc.timeSpan == ReportingTimeSpan.Month)
                offset = 1;
            if (offset == 0 && DateTime.Now.DayOfWeek == DayOfWeek.Sunday && rc.timeSpan == ReportingTimeSpan.Week)
                offset = 1;

            // Years are subtracted as twelve months. An offset type not listed here leaves the
            // start at today.
            switch (rc.offsetType)
            {
                case ReportingOffsetType.Days:
                    cStart = cStart.AddDays(-1 * offset);
                    break;
                case ReportingOffsetType.Months:
                    cStart = cStart.AddMonths(-1 * offset);
                    break;
                case ReportingOffsetType.Weeks:
                    cStart = cStart.AddDays(-7 * offset);
                    break;
                case ReportingOffsetType.Years:
                    cStart = cStart.AddMonths(-12 * offset);
                    break;
            }

            // An unknown span falls through to the Day case.
            switch (rc.timeSpan)
            {
                default:
                case ReportingTimeSpan.Day:
                    cEnd = cStart.AddDays(1);
                    stepTime = StatisticData2Step.Minute10;
                    break;
                case ReportingTimeSpan.Month:
                    // Moves to the first of the month; for example, from day 17, AddDays(-16)
                    // lands on day 1.
                    cStart = cStart.AddDays(1 - cStart.Day);
                    stepTime = StatisticData2Step.Hour8;
                    cEnd = cStart.AddMonths(1);
                    break;
                case ReportingTimeSpan.Week:
                    // Steps back to the most recent Sunday, or stays if the start is already a
                    // Sunday, so weeks run Sunday to Sunday.
                    while (cStart.DayOfWeek != DayOfWeek.Sunday)
                        cStart = cStart.AddDays(-1);
                    cEnd = cStart.AddDays(7);
                    stepTime = StatisticData2Step.Hour2;
                    break;
                case ReportingTimeSpan.Last7Days:
                    cEnd = cStart.AddDays(7);
                    stepTime = StatisticData2Step.Hour2;
                    break;
                case ReportingTimeSpan.Year:
                    cEnd = cStart.AddMonths(12);
                    stepTime = StatisticData2Step.Day;
                    break;
                case ReportingTimeSpan.Custom:
                    cEnd = cStart.AddDays(30);
                    stepTime = StatisticData2Step.Hour8;
                    break;
            }

            // The caller gets the exclusive end. The local end is moved back a day because
            // ReadStats reads whole days through the end date's day; for a Day report start and
            // end become the same date, which reads 144 slots.
            end = cEnd;
            cEnd = cEnd.AddDays(-1);

            start = cStart;
            // Stats are read only for types mapped in the switch above.
            StatisticData2[] stats2 = GetStats2(cStart, cEnd, statTypesList.ToArray(), stepTime);

            if (stats2.Length == 0)
                return "";

            // The row count comes from the first series; each other series is indexed with the
            // same i, so it needs at least that many values.
            int statCount = stats2[0].values.Length;
            DateTime loopStart = cStart;
            for (int i = 0; i < statCount; i++)
            {
                DataRow dr = reportTable.NewRow();
                dr["index"] = i;
                dr["dt"] = loopStart;
                foreach (StatisticData2 s2 in stats2)
                    dr[s2.type.ToString()] = s2.values[i];

                // Each row's time moves forward by the same step used for averaging, so dt marks
                // the start of each averaged bucket.
                switch (stepTime)
                {
                    case StatisticData2Step.Minute10:
                        loopStart = loopStart.AddMinutes(10);
                        break;
                    case StatisticData2Step.Hour:
                        loopStart = loopStart.AddHours(1);
                        break;
                    case StatisticData2Step.Hour2:
                        loopStart = loopStart.AddHours(2);
                        break;
                    case StatisticData2Step.Hour8:
                        loopStart = loopStart.AddHours(8);
                        break;
                    case StatisticData2Step.Day:
                        loopStart = loopStart.AddDays(1);
                        break;
                }

                reportTable.Rows.Add(dr);
            }

            if (reportTable.Rows.Count > 0)
            {
                EvbeDex.ZallaLio.MailStore.ChartLine cl = new EvbeDex.ZallaLio.MailStore.ChartLine(false);
                cl.ChartDimensions = new Size(500, 200);
                cl.SeriesColors = statColorList.ToArray();
                // This uses the shortened end, so a Day report gives 0 days and short-time labels,
                // while a Week report gives 6 days and month-day labels.
                if (cEnd.Subtract(cStart).TotalDays > 1)
                    cl.SetLabelMode(ChartBase.LabelModes.SecondaryXLabels, "MMM dd");
                else
                    cl.SetLabelMode(ChartBase.LabelModes.SecondaryXLabels, "t");
                cl.SetupChartObject();
                cl.FillChart(reportTable, "dt", statNameList.ToArray(), statFriendlyNameList.ToArray());
                // The chart object is cleaned up once the file is written. The PNG stays in Temp
                // under the mail root until ProcessEmailReportsThread deletes all PNGs after a run
                // that sent anything.
                string savedFile = cl.RenderToTempFolder(RenderType.png);
                cl.CleanUp();

                return Path.Combine(DataManager.mailRootPath, "Temp\\" + savedFile);
            }
            return "";
        }

        /// <summary>
        /// Sends one configured report. It collects the recipients, builds one chart per chart
        /// definition in every named report, writes the message body as a .eml file into the spool,
        /// then writes a matching .hdr file holding the recipient list.
        /// </summary>
        public static void ProcessEmailReport(EmailReport er)
        {
            string sendToStr = er.sendTo;
            // Recipients may be separated by semicolons, commas or line breaks; this can produce
            // empty pieces, which are dropped below.
            string[] sentToArr = sendToStr.Split(new char[] { ';', ',', '\r', '\n' });

            List<string> sentToList = new List<string>();

            List<EmailReportBuilderItem> builderItemsList = new List<EmailReportBuilderItem>();

            // Only trimmed, non-empty pieces become message recipients.
            foreach (string str in sentToArr)
                if (str.Trim().Length > 0)
                    sentToList.Add(str.Trim());

            //Build out dashboard stats
            foreach (string s in er.reports)
            {
                // Report names that no longer match a stored report return null and are skipped
                // without any error.
                ReportingReport rr = Mail.mailman.settings.reportCollection.GetReport(s);
                if (rr != null)
                    foreach (ReportingChart rc in rr.charts)
                    {
                        EmailReportBuilderItem eri = new EmailReportBuilderItem();
                        // These placeholders are replaced through the ref parameters by
                        // CreateChart's window before it reads any data. The image path can be
                        // empty when a chart has no data.
                        DateTime start = DateTime.Now;
                        DateTime end = start.AddDays(-1);
                        eri.imageFilePath = CreateChart(rc, ref start, ref end);
                        eri.name = rc.name;
                        eri.startDate = start;
                        eri.endDate = end;
                        builderItemsList.Add(eri);
                    }
            }

            // The sender display name is fixed, while the sender address comes from the report and
            // the subject is the report's name.
            EmailReportSettings ers = new EmailReportSettings();
            ers.to = sentToList.ToArray();
            ers.fromName = "Email Reports";
            ers.from = er.mailFrom;
            ers.imageFilePaths = builderItemsList.ToArray();
            ers.subject = er.name;

            // The .eml and .hdr files share one unique base name inside the spool folder given by
            // SpoolManager.NextPath.
            string fileNameNoExt = Mail.mailman.GetUniqueSpoolFileName();
            SpoolManager sm = new SpoolManager();
            string spoolPath = sm.NextPath;
            string fullPathNoExt = Path.Combine(spoolPath, fileNameNoExt);
            string mainFile = string.Format("{0}.eml", fullPathNoExt);
            string headerFile = string.Format("{0}.hdr", fullPathNoExt);
            string from = "";
            // Joins every split piece, trimmed, with commas. Empty pieces are included here,
            // unlike in ers.to.
            foreach (string s in sentToArr)
                from += from.Length == 0 ? s.Trim() : "," + s.Trim();

            // The message file is written before its header file.
            EmailReportBuilder.BuildReportEmail(ers, mainFile);

            //Dump the from header email
            StreamWriter streamWriter = null;
            try
            {
                // FileMode.Create replaces any existing header with the same name. FileShare.Read
                // lets other readers open the file while it is being written.
                Stream fileStream = new BufferedStream(new FileStream(headerFile,
                        FileMode.Create, FileAccess.Write, FileShare.Read));
                streamWriter = new StreamWriter(fileStream,
                  Encoding.Default);
                // The header holds three lines: a fixed marker, a blank line, and the comma-joined
                // recipients.
                streamWriter.WriteLine("Written ");
                streamWriter.WriteLine("");
                streamWriter.WriteLine(from);
            }
            finally
            {
                // Closing the writer also flushes and closes the buffered file stream beneath it.
                if (streamWriter != null)
                    streamWriter.Close();
            }
        }

        /// <summary>
        /// Worker body started by ProcessEmailReports. It sends every report whose interval has
        /// passed, records the send date, and saves settings and clears Temp PNGs only if at least
        /// one report was sent.
        /// </summary>
        public static void ProcessEmailReportsThread()
        {
            // Called before any settings are read.
            EvbeDex.ZallaLio.MailStore.Mailman.Get();
            bool foundOne = false;
            try
            {
                foreach (EmailReport er in Mail.mailman.settings.emailReportCollection.Reports)
                {
                    try
                    {
                        // The due time is the last send plus the interval, minus 60 seconds.
                        // Because lastSent is stored as a midnight, a daily report sent on one day
                        // becomes due at 23:59 that same day. An unlisted frequency leaves the due
                        // time at lastSent.
                        DateTime sendDate = er.lastSent;
                        switch (er.freq)
                        {
                            case EmailReportFrequency.Daily:
                                sendDate = sendDate.AddDays(1).AddSeconds(-60);
                                break;
                            case EmailReportFrequency.Weekly:
                                sendDate = sendDate.AddDays(7).AddSeconds(-60);
                                break;
                            case EmailReportFrequency.Monthly:
                                sendDate = sendDate.AddMonths(1).AddSeconds(-60);
                                break;
                        }

                        if (DateTime.Now > sendDate)
                        {
                            ProcessEmailReport(er);
                            foundOne = true;
                            // Only the date is kept, so the next due time does not drift with the
                            // hour a run happened. A report whose processing throws keeps its old
                            // lastSent and is tried again on the next run.
                            er.lastSent = DateTime.Now.Date;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            finally
            {
                // Settings are saved only when a lastSent value changed.
                if(foundOne)
                {
                    Mail.mailman.settings.Save();
                    //Cleanup
                    try
                    {
                        string tempDir = System.IO.Path.Combine(EvbeDex.ZallaLio.MailStore.DataManager.mailRootPath, "Temp\\");
                        // Deletes every PNG in Temp, not only the charts from this run; a file
                        // that cannot be deleted stops the cleanup silently.
                        foreach (string f in System.IO.Directory.GetFiles(tempDir, "*.png"))
                            System.IO.File.Delete(f);
                    }
                    catch { }
                }
            }
        }
    }
    #endregion

    #region Statistic Management Objects

    /// <summary>
    /// This class is used to process writing stats in the file
    /// </summary>
    public class StatManagerFileWriteItem
    {
        /// <summary>
        /// WriteStats uses only writeValue from this item; it works out the block index and slot
        /// offset again itself.
        /// </summary>
        public StatisticFileWriteItem writeItem;
        /// <summary>
        /// Its integer value selects the block inside the monthly file.
        /// </summary>
        public StatType type;

        public StatManagerFileWriteItem(StatisticFileWriteItem writeItem, StatType type)
        {
            this.writeItem = writeItem;
            this.type = type;
        }
    }

    /// <summary>
    /// This class is used to process reading stats in the file
    /// </summary>
    public class StatManagerFileReadItem
    {
        public StatType type;
        /// <summary>
        /// One value per ten-minute slot; it starts empty so that a read item is never null.
        /// </summary>
        public int[] results = new int[] { };
    }

    /// <summary>
    /// Manages all the Statistic files and how they are collected, reported, and written to
    /// </summary>
    public class StatManager
    {
        /// <summary>
        /// Constructs the <see cref="StatManager"/> class
        /// </summary>
        /// <param name="statDirectory">The directory where the Statistic files will be written to</param>
        public StatManager(string statDirectory)
        {
            // Sets up a value list and last-seen times for each StatType. Both arrays are indexed
            // by the enum's integer value, so StatType values must run from 0 to count minus 1.
            this.statDirectory = statDirectory;
            // The block count expected in every monthly file follows the number of StatType names.
            numReportItems = Enum.GetNames(typeof(StatType)).Length;
            this.statCollectionArr = new List<int>[numReportItems];
            for (int i = 0; i < this.statCollectionArr.Length; i++)
                this.statCollectionArr[i] = new List<int>();

            // Starting from the current minute means the first write for each type happens at the
            // next minute change rather than on the first report.
            int minute = DateTime.Now.Minute;
            int minute10 = DateTime.Now.Minute / 10;

            this.lastCollectionTimes = new int[numReportItems, 2];
            for (int i = 0; i < numReportItems; i++)
            {
                this.lastCollectionTimes[i, 0] = minute;
                this.lastCollectionTimes[i, 1] = minute10;
            }
        }

        /// <summary>
        /// Keys are "year.month" with no zero padding, for example "2024.3"; the same form is used
        /// by GetStatFile and in file names.
        /// </summary>
        private Dictionary<string, StatisticFile> statFileDict = new Dictionary<string, StatisticFile>();
        private string statDirectory = "";
        /// <summary>
        /// Set by Load; WriteStats and ReadStats call Load once while this is false.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Values reported for each type since its current ten-minute bucket began.
        /// </summary>
        private System.Collections.Generic.List<int>[] statCollectionArr;
        /// <summary>
        /// Per type: column 0 is the minute of the hour last seen, and column 1 is that minute
        /// divided by 10.
        /// </summary>
        private int[,] lastCollectionTimes;
        /// <summary>
        /// Makes the block-count check in WriteStats run only once per instance.
        /// </summary>
        private bool newBlocksChecked = false;

        private object statFileDictLockObject = new object();
        /// <summary>
        /// Replaced in the constructor by the StatType count.
        /// </summary>
        private int numReportItems = 25;

        /// <summary>
        /// Registers existing .stat files in the directory under the shared lock. A missing
        /// directory is created and counts as loaded, with no files registered.
        /// </summary>
        private void Load()
        {
            lock (statFileDictLockObject)
            {
                if (!Directory.Exists(statDirectory))
                {
                    Directory.CreateDirectory(statDirectory);
                    loaded = true;
                    return;
                }
                string[] fileArr = System.IO.Directory.GetFiles(statDirectory, "*.stat");
                foreach (string file in fileArr)
                {
                    // The lower-cased name without its extension is used as the dictionary key,
                    // which matches GetStatFile only when written unpadded as year.month.
                    string name = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
                    string[] nameArr = name.Split('.');
                    // Names made by CreateNewStatFile have two dot-separated parts. They are
                    // accepted when the year is from 2006 to the current year and the month is
                    // from 1 to 12.
                    if (nameArr.Length != 3)
                    {
                        int year = -1;
                        int month = -1;
                        if (int.TryParse(nameArr[0], out year) && int.TryParse(nameArr[1], out month) && year >= 2006)
                            if (year <= DateTime.Now.Year && month >= 1 && month <= 12)
                                this.statFileDict.Add(name, new StatisticFile(file));
                    }
                }
                loaded = true;
            }
        }

        /// <summary>
        /// Reports the Statitic to the Statistic Manager so it can be logged and averaged
        /// </summary>
        /// <param name="type">The Statistic Type to report the value to</param>
        /// <param name="statValue">The value the generator sees for the Statistic Type</param>
        public void ReportStats(StatType type, int statValue)
        {
            // Gives the average of a type's values to the file each time the minute changes.
            // Within one bucket the list keeps growing, so each write carries the running average
            // of that bucket so far.
            int lastMinute = lastCollectionTimes[(int)type, 0];
            int lastMinute10 = lastCollectionTimes[(int)type, 1];
            int currentMinute = DateTime.Now.Minute;
            int currentMinute10 = currentMinute / 10;

            // These compare only the minute of the hour, so calls exactly one hour apart count as
            // the same minute.
            bool hasNew10Occured = !(lastMinute10 == currentMinute10);
            bool hasNewMinuteOccured = !(lastMinute == currentMinute);

            System.Collections.Generic.List<int> c = this.statCollectionArr[(int)type];

            DateTime currentTime = DateTime.Now;

            //Process when a new minute or 10 minute interval has begun
            if (hasNew10Occured || hasNewMinuteOccured)
            {
                //Get the average value
                int avgValue = GetAverage(c);

                //Get the write item and write it to the file
                StatisticFileWriteItem writeItem = new StatisticFileWriteItem();

                // The slot is taken from the current time, so the first call at minute 20 writes
                // the values gathered since minute 10 into the minute-20 slot.
                writeItem.blockIndex = (int)type;
                writeItem.writeOffset = CalculateSlotOffset(currentTime.Day, currentTime.Hour, currentTime.Minute);
                writeItem.writeValue = avgValue;

                StatManagerFileWriteItem item = new StatManagerFileWriteItem(writeItem, type);
                // Each call writes a single item and takes the same path as batch writes.
                WriteStats(new StatManagerFileWriteItem[] { item });
            }

            // A new bucket clears the list, so the value added just below starts the next average.
            if (hasNew10Occured)
            {
                this.lastCollectionTimes[(int)type, 0] = currentMinute;
                this.lastCollectionTimes[(int)type, 1] = currentMinute10;
                c.Clear();
            }
            else if (hasNewMinuteOccured)
                this.lastCollectionTimes[(int)type, 0] = currentMinute;

            //Add the item to be processed
            c.Add(statValue);
        }

        /// <summary>
        /// Gets the integer average value from a Generic List{int}
        /// </summary>
        /// <param name="valueList">The Generic List {int} to calculate the average on</param>
        /// <returns>The average value from the Generic List</returns>
        public int GetAverage(System.Collections.Generic.List<int> valueList)
        {
            // An empty list counts as an average of 0, which is what gets written for a type that
            // was not reported in the bucket.
            if (valueList.Count == 0)
                return 0;

            // The total is summed as a long so that many large int values do not overflow before
            // the division.
            long total = 0;
            foreach (int item in valueList)
                total += item;

            // Integer division truncates toward zero; for example [3, 4] gives 3 and [-3, -4]
            // gives -3.
            return (int)(total / valueList.Count);
        }

        /// <summary>
        /// Writes a StatisticFileWriteItem to the StatisticFile in the corresponding year/month folder
        /// </summary>
        /// <param name="writeItems">The StatisticFileWriteItem to be written</param>
        public void WriteStats(StatManagerFileWriteItem[] writeItems)
        {
            // Loading here lets files written before startup be found instead of being created
            // again.
            if (!loaded)
                Load();

            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
            int hour = DateTime.Now.Hour;
            int minute = DateTime.Now.Minute;

            // The file for the current month is created with its blocks if it does not exist yet.
            StatisticFile statFile = GetStatFile(year, month, true);
            // Grows a file that has fewer blocks than StatType values. This check runs only on the
            // first write of this instance.
            if (!newBlocksChecked)
            {
                if (statFile.BlockCount < numReportItems)
                    AddNewBlocks();
                newBlocksChecked = true;
            }

            // Every item in the batch goes to the same slot for the current time. For example, day
            // 3 at 14:37 gives 288 + 84 + 3 = 375.
            int writeOffset = CalculateSlotOffset(day, hour, minute);

            List<StatisticFileWriteItem> itemList = new List<StatisticFileWriteItem>();
            foreach (StatManagerFileWriteItem smfwItem in writeItems)
            {
                StatisticFileWriteItem item = new StatisticFileWriteItem();
                // The block index is the StatType's integer value, matching how blocks are laid
                // out in a new file.
                item.blockIndex = (int)smfwItem.type;
                item.writeOffset = writeOffset;
                item.writeValue = smfwItem.writeItem.writeValue;
                itemList.Add(item);
            }
            statFile.WriteStats(itemList.ToArray());
        }

        /// <summary>
        /// Adds blocks to the current month's file until its count matches numReportItems. Each new
        /// block is sized to the month like the others.
        /// </summary>
        private void AddNewBlocks()
        {
            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            StatisticFile file = GetStatFile(year, month, true);
            int blockstoadd = numReportItems - file.BlockCount;
            if (blockstoadd > 0)
            {
                DateTime dt = new DateTime(year, month, 1);
                dt = dt.AddMonths(1);
                dt = dt.AddDays(-1);

                int day = dt.Day;

                // 144 ten-minute slots per day times the days in the month; a 30-day month gives
                // 4320.
                int totalBytes = day * 144;
                for (int i = 0; i < blockstoadd; i++)
                    file.AddBlock(totalBytes);
            }
        }

        /// <summary>
        /// Reads the StatisticData from the StatisticFiles from the given date range
        /// </summary>
        /// <param name="startDate">The starting date of the range</param>
        /// <param name="endDate">The ending date of the range</param>
        /// <returns>The StatisticData from the given date range</returns>
        public StatManagerFileReadItem[] ReadStats(StatType[] types, DateTime startDate, DateTime endDate)
        {
            if (!loaded)
                Load();

            // A range with start equal to end is allowed and reads that single day.
            if (startDate > endDate)
                throw new Exception("Start date is greater than the end date");

            List<StatManagerFileReadItem> readItmsList = new List<StatManagerFileReadItem>();
            foreach (StatType type in types)
            {
                StatManagerFileReadItem readItem = new StatManagerFileReadItem();
                readItem.type = type;
                readItem.results = ReadStatsForType(type, startDate, endDate);
                readItmsList.Add(readItem);
            }
            return readItmsList.ToArray();
        }

        /// <summary>
        /// Concatenates whole days of slots across month boundaries. For example, day 28 of a
        /// 30-day month through day 2 of the next month reads 3 × 144 and then 2 × 144, for 720
        /// values.
        /// </summary>
        private int[] ReadStatsForType(StatType type, DateTime startDate, DateTime endDate)
        {
            List<int> rsltList = new List<int>();

            //We start at the Start Day, and end on the last day of that month
            //We then set it to the first day of the next month, and repeat
            DateTime readMonthStart = new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
            while (readMonthStart <= endDate)
            {
                DateTime readMonthEnd;
                // Moving to the first of the month and then adding a month and subtracting a day
                // gives the month's last day at 23:59.
                DateTime readMonthEndTest = new DateTime(readMonthStart.Year, readMonthStart.Month, 1, 23, 59, 0);
                readMonthEndTest = readMonthEndTest.AddMonths(1).AddDays(-1);

                // The last chunk stops at the end date's day, so the result covers whole days
                // through endDate.
                if (readMonthEndTest > endDate)
                    readMonthEnd = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 0);
                else
                    readMonthEnd = readMonthEndTest;

                int[] readStats = ReadStatsInMonth(type, readMonthStart.Year, readMonthStart.Month, readMonthStart.Day, readMonthEnd.Day);
                rsltList.AddRange(readStats);

                // The day after the chunk's last day is the first of the next month, so the loop
                // ends once that day passes endDate.
                readMonthEnd = readMonthEnd.AddDays(1);
                readMonthStart = new DateTime(readMonthEnd.Year, readMonthEnd.Month, readMonthEnd.Day, 0, 0, 0);
            }

            return rsltList.ToArray();
        }

        /// <summary>
        /// Reads days startDay through endDay of one month for one type. A missing file or an empty
        /// read gives the same number of zeros, so later months stay aligned in time.
        /// </summary>
        private int[] ReadStatsInMonth(StatType type, int year, int month, int startDay, int endDay)
        {
            int index = (int)type;
            int[] rslt = new int[] { };

            // For example, days 5 through 6 read 288 slots starting at slot 576.
            int count = (endDay - startDay + 1) * 144;
            int offset = (startDay - 1) * 144;
            // Reads never create files, so months with no file produce zeros.
            StatisticFile file = GetStatFile(year, month, false);
            if (file == null)
            {
                rslt = new int[count];
                for (int i = 0; i < rslt.Length; i++)
                    rslt[i] = 0;
                return rslt;
            }

            rslt = file.ReadStats(index, offset, count);
            if (rslt.Length == 0)
            {
                rslt = new int[count];
                for (int i = 0; i < rslt.Length; i++)
                    rslt[i] = 0;
            }

            return rslt;
        }

        /// <summary>
        /// Looks up a month's file under the shared lock, creating and registering it when asked.
        /// Returns null when the key is missing and creation is off, or when the stored entry is
        /// null.
        /// </summary>
        private StatisticFile GetStatFile(int year, int month, bool createNewIfNotFound)
        {
            StatisticFile retFile = null;

            lock (statFileDictLockObject)
            {
                // An unpadded key, such as "2024.3", which matches the keys used by Load.
                string searchKey = String.Format("{0}.{1}", year, month);
                if (this.statFileDict.ContainsKey(searchKey))
                {
                    StatisticFile f = statFileDict[searchKey];
                    if (f != null)
                        retFile = f;
                }
                else if (createNewIfNotFound)
                {
                    // Creating the file inside the lock stops two callers from making the same
                    // month twice.
                    StatisticFile newFile = CreateNewStatFile(year, month);
                    statFileDict[searchKey] = newFile;
                    retFile = newFile;
                }
            }

            return retFile;
        }

        #region Create New Statistic Files
        /// <summary>
        /// Creates the file named year.month.stat with 28 blocks, each sized to the month's days
        /// times 144 slots. When StatType has more values, WriteStats tops the file up through
        /// AddNewBlocks.
        /// </summary>
        private StatisticFile CreateNewStatFile(int year, int month)
        {
            string path = Path.Combine(statDirectory, String.Format("{0}.{1}.stat", year, month));
            StatisticFile file = new StatisticFile(path);

            // Adding a month to the first and subtracting a day gives the month's last day; its
            // Day is the day count, such as 28 or 29 for February.
            DateTime dt = new DateTime(year, month, 1);
            dt = dt.AddMonths(1);
            dt = dt.AddDays(-1);

            int day = dt.Day;

            int totalBytes = day * 144;

            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);
            file.AddBlock(totalBytes);

            return file;
        }
        #endregion

        #region Calc Offset

        /// <summary>
        /// Maps a time to its ten-minute slot within a month: 144 slots per day, 6 per hour and one
        /// per ten minutes. For example, day 1 at 00:09 gives 0 and day 2 at 00:00 gives 144.
        /// </summary>
        private int CalculateSlotOffset(int day, int hour, int minute)
        {
            int offsetTime = (day - 1) * 144;
            offsetTime += hour * 6;
            offsetTime += (minute / 10);
            return offsetTime;
        }
        #endregion
    }
    #endregion

    #region Statistic Objects

    /// <summary>
    /// An item in the header portion of the statistic file
    /// </summary>
    public class StatisticFileHeaderItem
    {
        /// <summary>
        /// The start offset of the Statistic Block
        /// </summary>
        public int startOffset;

        /// <summary>
        /// How many slots the Statistic Block contains
        /// </summary>
        public int itemCount;

        /// <summary>
        /// Returns a string representation of this object
        /// </summary>
        /// <returns>A string representation of this object</returns>
        public override string ToString()
        {
            return string.Format("Start Offset = {0}, Data Slots = {1}", this.startOffset, this.itemCount);
        }
    }

    /// <summary>
    /// A item to write to the statistic file
    /// </summary>
    public class StatisticFileWriteItem
    {
        /// <summary>
        /// The value to write to the given slot
        /// </summary>
        public int writeValue;

        /// <summary>
        /// The block index the value is in
        /// </summary>
        public int blockIndex;

        /// <summary>
        /// The offset for the slot within the block
        /// </summary>
        public int writeOffset;
    }

    /// <summary>
    /// A item to read from the statistic file
    /// </summary>
    public class StatisticFileReadItem
    {
        /// <summary>
        /// The block index the read request is made to
        /// </summary>
        public int blockIndex;

        /// <summary>
        /// The block offset to start reading
        /// </summary>
        public int readBlockOffset;

        /// <summary>
        /// The amount of slots to read from the block
        /// </summary>
        public int readCount;
    }
    #endregion
}

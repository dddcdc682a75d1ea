/*
 * Holds static endless loops, each meant to run on its own long-lived thread. One checks alerts
 * every minute and refreshes product content weekly, one uploads online-user statistics, one
 * refreshes RSS feeds, one deletes old temp files, and one forces garbage collection. Every loop
 * except GarbageCollector catches exceptions around each step, so a failing step does not end its
 * thread, and each loop sleeps between runs. The loops share state through Global and UserCache
 * static members. UpdateSTContent writes the fetched values into Global and persists them with
 * Global.ContentSave, and DeleteOldFilesRecursive does the directory walk for CleanFiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Security.Cryptography;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using System.Security.Principal;

namespace QualeLio.HelperClasses
{
    public class BackgroundThreads
    {
        /// <summary>
        /// To prevent a thread from using too many resources, wait briefly in each run
        /// </summary>
        protected static int DelayInMilliseconds = 10;

        /// <summary>
        /// How long to wait between file cleanup runs
        /// </summary>
        protected static int DelayBetweenRuns = 900000; // 15 minutes

        /// <summary>
        /// How long to wait between garbage collections
        /// </summary>
        protected static int DelayBetweenGC = 120000; // 2 minutes

        /// <summary>
        /// Random.Next(0, 50) excludes its upper bound, so the host index in the service URL is 0
        /// to 49.
        /// </summary>
        private static void UpdateSTContent()
        {
            Random ran = new Random();
            int number = ran.Next(0, 50);
            string url = string.Format("http://a{0}.productinfo.example/ProductInfo.asmx", number);

            try
            {
                ProductInfo.ProductInfo info = new ProductInfo.ProductInfo();
                info.Url = url;
                List<string> vars = new List<string>();
                vars.Add("MasterProductName=SmarterMail");
                vars.Add("Version=" + ProductNameAndVersion.ProductVersion.ToString(3));
                LicenseData license = RemoteServers.GetLicenseInfo();
                // The edition is chosen in order: enterprise functionality first, then a beta
                // license that has not expired, then a non-empty license key reported as "Free",
                // and otherwise "Pro".
                if (CustomMailPage.HasEnterpriseFunctionality)
                    vars.Add("Edition=Ent");
                else if (license.isBeta && license.betaExpiration > DateTime.UtcNow)
                    vars.Add("Edition=Beta");
                else if (license.licenseKey != string.Empty)
                    vars.Add("Edition=Free");
                else
                    vars.Add("Edition=Pro");
                string[] lines = info.GetProductVariables(vars.ToArray());

                foreach (string line in lines)
                {
                    // Each line is split at its first '=' only, so "companylinkurl=a=b" gives the
                    // value "a=b". With RemoveEmptyEntries, a line such as "key=" or "=x" yields
                    // one part and is skipped.
                    string[] content = line.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (content.Length == 2)
                    {
                        // Keys are matched case-insensitively, and unknown keys are ignored.
                        switch (content[0].ToLowerInvariant())
                        {
                            case "mail_liteupgradeurl":
                                Global.Content_LiteUpgradeUrl = content[1];
                                break;
                            case "mail_keywordtext":
                                Global.Content_KeywordText = content[1];
                                break;
                            case "mail_keywordurl":
                                Global.Content_KeywordUrl = content[1];
                                break;
                            case "mail_producturl":
                                Global.Content_ProductUrl = content[1];
                                break;
                            case "companylinktext":
                                Global.Content_CompanyText = content[1];
                                break;
                            case "companylinkurl":
                                Global.Content_CompanyUrl = content[1];
                                break;
                            case "mail5_basehelpurl":
                                Global.Content_BaseHelpUrl = content[1];
                                break;
                        }
                    }
                }
            }
            catch { }
            // The timestamp is set and saved even when the service call failed, so the next
            // attempt waits for the following seven-day window.
            Global.Content_LastUpdate = DateTime.UtcNow;
            Global.ContentSave();
        }

        /// <summary>
        /// Runs every minute and tells the server to check for events.
        /// </summary>
        public static void EventsUpdateThread()
        {
            while (true)
            {
                try
                {
                    // Alert counts are fetched in one call for every online user's address and
                    // cached per lowercased address for two minutes. That outlasts the one-minute
                    // loop, so entries stay present between runs.
                    List<LoggedInUserInfo> users = Global.GetOnlineUsers();
                    List<string> emailAddresses = new List<string>();
                    foreach (LoggedInUserInfo user in users)
                        emailAddresses.Add(user.emailAddress);

                    Dictionary<string, int> results = RemoteWrapper.CheckForActiveAlerts((UserData)null, emailAddresses);
                    foreach (string email in results.Keys)
                        UserCache.CacheItem("activealerts--" + email.ToLowerInvariant(), results[email], new TimeSpan(0, 2, 0));
                }
                catch { }

                try
                {
                    // Content is refreshed once the last update is more than seven days old. A
                    // last update on day 0 triggers a refresh on the first pass after day 7.
                    DateTime theDate = Global.Content_LastUpdate.AddDays(7);
                    if (theDate < DateTime.UtcNow)
                        UpdateSTContent();
                }
                catch { }

                Thread.Sleep(60 * 1000);
            }
        }

        /// <summary>
        /// Runs every 60 seconds and submits the total number of online users on this server to the service to allow for host-based statistics.
        /// </summary>
        public static void UploadWebStatsToServiceThread()
        {
            // The first upload waits a full minute. Exceptions inside the loop are swallowed per
            // run, while one escaping the outer try, such as from Sleep, ends the thread quietly.
            int msGap = 60 * 1000;
            try
            {
                Thread.Sleep(msGap);
                while (true)
                {
                    try
                    {
                        WebStatistics stats = new WebStatistics();
                        stats.onlineUsers = Global.UsersInWebMail;
                        RemoteServers.UpdateWebStatistics(stats);
                    }
                    catch { }

                    Thread.Sleep(msGap);
                }
            }
            catch { }
        }

        /// <summary>
        /// Updates any cached RSS feeds 
        /// </summary>
        public static void RSSUpdateThread()
        {
            try
            {
                Thread.Sleep(15 * 1000); // give it a chance to get a head start
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                string storageFolder = Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "App_Data\\RSS");
                while (true)
                {
                    try
                    {
                        if (!Directory.Exists(storageFolder))
                            Directory.CreateDirectory(storageFolder);
                    }
                    catch { }
                    // The interval is in minutes and falls back to 60 when fetching the feed list
                    // fails. An UpdateTime of 30 sleeps 30 * 60 * 1000 = 1,800,000 ms.
                    int UpdateTime = 60;
                    try
                    {
                        RSSData rss = RemoteWrapper.GetMainRSSFeeds();
                        UpdateTime = rss.UpdateTime;
                        foreach (RSSFeedData data in rss.Feeds)
                        {
                            try
                            {
                                EvbeDex.Common.RSS.RSS feed = UserCache.RSSFeed(data.UID, data.Data);
                                if (feed != null)
                                {
                                    feed.UpdateIfNeeded();
                                    // The loop polls every 100 ms until the feed finishes updating
                                    // before loading it, then pauses one second before the next
                                    // feed.
                                    while (feed.IsUpdating)
                                    {
                                        Thread.Sleep(100);
                                    }
                                    feed.Load();
                                    Thread.Sleep(1000);
                                }
                            }
                            catch { }
                        }
                    }
                    catch { }
                    Thread.Sleep(UpdateTime * 60 * 1000);
                }
            }
            catch { }
        }

        /// <summary>
        /// Continuously goes through the processing folders and removes old files from them (processing & temp folders). A scavenger.
        /// </summary>
        public static void CleanFiles()
        {
            // Three roots are cleaned with different ages: the mail processing folder and Temp at
            // 30 minutes, and App_Data\Temp at 120 minutes. Each root has its own try, so a
            // failure in one does not stop the others.
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            while (true)
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(SmarterMailPaths.MailProcessingPath);
                    DeleteOldFilesRecursive(di, 30);
                }
                catch { }
                try
                {
                    DirectoryInfo di = new DirectoryInfo(EvbeDex.Web.WebPath.PhysicalAppPath + "Temp");
                    DeleteOldFilesRecursive(di, 30);
                }
                catch { }
                try
                {
                    DirectoryInfo di = new DirectoryInfo(EvbeDex.Web.WebPath.PhysicalAppPath + "App_Data\\Temp");
                    DeleteOldFilesRecursive(di, 60 * 2);
                }
                catch { }

                // DelayBetweenRuns is 900,000 ms, so a pass starts about every 15 minutes plus the
                // time the pass itself takes.
                Thread.Sleep(DelayBetweenRuns);
            }
        }

        /// <summary>
        /// Runs a full collection and waits for pending finalizers every DelayBetweenGC (two
        /// minutes), at below-normal priority.
        /// </summary>
        public static void GarbageCollector()
        {
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            while (true)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Thread.Sleep(DelayBetweenGC);
            }
        }

        /// <summary>
        /// Removes old files and folders in a directory and recursively in child directories
        /// </summary>
        /// <param name="di">DirectoryInfo object where you are starting</param>
        /// <param name="ageInMinutes">At what point to delete files, being a certain age in minutes</param>
        protected static void DeleteOldFilesRecursive(DirectoryInfo di, int ageInMinutes)
        {
            foreach (FileInfo fileInfo in di.GetFiles())
            {
                try
                {
                    int val = string.Compare(fileInfo.Name, "AboutThisFolder.txt", true, CultureInfo.InvariantCulture);
                    // A file is deleted when its last write is older than the age. With an age of
                    // 30 and a clock of 12:00, files last written before 11:30 go. The marker
                    // "AboutThisFolder.txt" is kept in any case, while "vssver2.scc" is kept only
                    // with that exact casing.
                    if (fileInfo.LastWriteTime < DateTime.Now.AddMinutes(ageInMinutes * -1)
                        && val != 0 && fileInfo.Name != "vssver2.scc")
                        fileInfo.Delete();
                }
                catch { }
                Thread.Sleep(DelayInMilliseconds);
            }

            // The walk is depth-first, so child folders are emptied before the parent's emptiness
            // check below.
            foreach (DirectoryInfo dirInfo in di.GetDirectories())
            {
                DeleteOldFilesRecursive(dirInfo, ageInMinutes);
                Thread.Sleep(DelayInMilliseconds);
            }

            // Files and folders are counted again after the deletions, so a folder emptied during
            // this pass can itself be removed in the same pass.
            int numOfFiles = di.GetFiles().Length;
            Thread.Sleep(DelayInMilliseconds);

            int numOfFolders = di.GetDirectories().Length;
            Thread.Sleep(DelayInMilliseconds);

            string dirname = di.Name.Replace("\\", "").ToLowerInvariant();

            // A folder is removed only when it is old and empty and its lowercased name does not
            // end with "mailprocessing" or "temp". That keeps the cleanup roots and any subfolder
            // named like them. Listing or delete errors are not caught at this level, so they end
            // the walk of that root.
            if (di.LastWriteTime < DateTime.Now.AddMinutes(ageInMinutes * -1) && numOfFiles == 0 && numOfFolders == 0
                && !dirname.EndsWith("mailprocessing") && !dirname.EndsWith("temp"))
            {
                di.Delete();
            }
        }
    }
}

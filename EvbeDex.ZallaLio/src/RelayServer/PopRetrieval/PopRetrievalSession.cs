/*
 * Downloads mail from each external POP account of one user on a background thread and files the
 * messages into that user's mailbox. Run starts ProcessUsersPopAccounts at most once per instance.
 * For every account it first delivers anything left from an earlier run, then downloads into a
 * per-account folder, then delivers again. An empty deliver.txt marker in that folder tells a
 * finished download from a partial one: delivery imports the .eml files only when the marker
 * exists and otherwise deletes them. The completion event fires with the user's address when
 * processing ends, even after a failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.ZallaLio.POP3Client;
using System.Runtime.CompilerServices;

namespace EvbeDex.ZallaLio.RelayServer.PopRetrieval
{
    public class PopRetrievalSession
    {
        #region Delegate Definitions

        /// <summary>
        /// Invoked from the finally block of ProcessUsersPopAccounts with the user's address. Add
        /// and remove are synchronized on the session instance.
        /// </summary>
        private PopRetrievalSessionCompletedDelegate sessionCompletionHandler;
        public event PopRetrievalSessionCompletedDelegate sessionCompletionEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.sessionCompletionHandler = (PopRetrievalSessionCompletedDelegate)Delegate.Combine(sessionCompletionHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.sessionCompletionHandler = (PopRetrievalSessionCompletedDelegate)Delegate.Remove(sessionCompletionHandler, value);
            }
        }


        /// <summary>
        /// Receives log lines from this session and from the POP client, each prefixed with
        /// "[ZallaLio address] ".
        /// </summary>
        private PopRetrievalSessionLogDelegate logHandler;
        public event PopRetrievalSessionLogDelegate logEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.logHandler = (PopRetrievalSessionLogDelegate)Delegate.Combine(logHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.logHandler = (PopRetrievalSessionLogDelegate)Delegate.Remove(logHandler, value);
            }
        }
        #endregion


        /// <summary>
        /// Root of the per-account download folders; each account uses a subfolder named by its
        /// guid. The worker thread reads it once for each account.
        /// </summary>
        public string popRetrievalFolderPath = @"c:\SmarterMail\PopRetrieval";
        private Mailman mailman = Mailman.Get();

        private string userName = "";
        private string domainName = "";
        private string email = "";
        /// <summary>
        /// Set once by Run and never cleared, so IsRunning turns false when the thread ends and a
        /// second Run on the same instance does nothing.
        /// </summary>
        private Thread runThread = null;

        public bool IsRunning
        {
            get
            {
                return runThread != null && runThread.IsAlive;
            }
        }


        private object runThreadLockObj = new object();

        private string smarterMailAddress = "";

        public string ZallaLioAddress
        {
            get { return smarterMailAddress; }
        }
        public PopRetrievalSession(string smarterMailAddress, string userName, string domainName)
        {
            this.userName = userName;
            this.domainName = domainName;
            this.email = string.Format("{0}@{1}", userName, domainName);
            this.smarterMailAddress = smarterMailAddress;
        }

        /// <summary>
        /// Run the Pop retrieval session
        /// </summary>
        public void Run()
        {
            // The lock lets concurrent Run calls start no more than one thread.
            lock (runThreadLockObj)
            {
                //don't start if already running
                if (null == runThread)
                {
                    //spawn new thread
                    runThread = new Thread(ProcessUsersPopAccounts);
                    runThread.Start();
                }
            }
        }

        /// <summary>
        /// Forcibly kill a hung pop retrieval
        /// </summary>
        public void Kill()
        {
            try
            {
                // Abort raises ThreadAbortException in the worker, and its finally block still
                // runs, so completion subscribers are still notified; any exception from Abort is
                // ignored.
                if (runThread != null && runThread.IsAlive)
                {
                    runThread.Abort();
                }
            }
            catch { }
        }

        private void ProcessUsersPopAccounts()
        {
            try
            {
                User currentUser = null;
                // If the user can't be loaded the method returns at once, but the finally below
                // still reports completion.
                if (!mailman.GetUser(domainName, userName, ref currentUser))
                    return;

                PopAccount[] accounts = currentUser.popAccountCollection.PopAccounts;

                string popAccountDownloadPath;
                string uidlPath;
                FileStream deliverFile;

                //for each pop account
                foreach (PopAccount account in accounts)
                {
                    // The per-account catch skips a failing account without stopping the others.
                    try
                    {
                        popAccountDownloadPath = Path.Combine(this.popRetrievalFolderPath, account.guid);
                        // UIDL state lives in the user's mailbox folder as pop_<guid>.dat and
                        // reaches the POP client through settings.uidlPath.
                        uidlPath = Path.Combine(currentUser.MailboxPath, string.Format("pop_{0}.dat", account.guid));

                        //catch up on any message delivery that didn't happen on the last retrieval
                        DeliverDownloadedMessages(email, account.downloadToFolder, popAccountDownloadPath);

                        //download pop mail
                        if (DownloadMessages(account, popAccountDownloadPath, uidlPath))
                        {
                            //successful download... set up files for mail delivery
                            deliverFile = File.Create(Path.Combine(popAccountDownloadPath, "deliver.txt"));
                            // The empty marker is created and closed only after DownloadMessages
                            // reports success, which lets the delivery that follows import the
                            // files. A failed or interrupted download leaves no marker, so the
                            // next delivery discards its .eml files instead.
                            try { }
                            finally { if (deliverFile != null) ((IDisposable)deliverFile).Dispose(); }
                        }

                        //deliver mail
                        DeliverDownloadedMessages(email, account.downloadToFolder, popAccountDownloadPath);
                    }
                    catch { }
                }
            }
            finally
            {
                //let the spool manager know we are finished
                if (this.sessionCompletionHandler != null)
                    this.sessionCompletionHandler(email);
            }
        }

        /// <summary>
        /// Imports every .eml file in downloadPath into destMailboxFolder of the mailbox for email,
        /// deleting each file after import and the marker at the end. Without the marker it only
        /// deletes the .eml files, ignoring each failed delete, and returns.
        /// </summary>
        private void DeliverDownloadedMessages(string email, string destMailboxFolder, string downloadPath)
        {
            string deliverDone = Path.Combine(downloadPath, "deliver.txt");
            if (!File.Exists(deliverDone))
            {
                if (Directory.Exists(downloadPath))
                {
                    //empty folder if deliver.txt doesnt exist
                    string[] emlFiles = Directory.GetFiles(downloadPath, "*.eml");
                    foreach (string message in emlFiles)
                    {
                        try
                        {
                            File.Delete(message);
                        }
                        catch { }
                    }
                }

                return;
            }

            MailboxManager mm = null;
            // With no mailbox manager the files and marker stay in place, so the catch-up delivery
            // on a later run tries again.
            if (!mailman.GetMailboxManager(email, out mm))
                return;

            // A missing destination folder falls back to Inbox. If Inbox is missing too, the
            // method logs and returns with the files and marker left for a later run.
            Mailbox mbx = mm.GetMailbox(destMailboxFolder);
            if (null == mbx)
            {
                AddLog(string.Format("Failed to retrieve destination folder \"{0}\".  Will deliver to Inbox.", destMailboxFolder));
                mbx = mm.GetMailbox("Inbox");
            }

            if (null == mbx)
            {
                AddLog("Failed to retrieve inbox.");
                return;
            }

            string[] emlFileList = Directory.GetFiles(downloadPath, "*.eml");
            foreach (string file in emlFileList)
            {
                // The current time is kept when no Received header is found or its date won't
                // parse.
                DateTime receivedDate = DateTime.Now;
                FileInfo fi = new FileInfo(file);

                try
                {
                    //try to grap the date from the message
                    using (StreamReader sr = new StreamReader(file))
                    {
                        // Reads until the first line starting with "Received:" in any letter case.
                        // Folded lines that start with a space or tab are appended, so "Received:
                        // from a" followed by "\tby b; <date>" become one string. Only that first
                        // header is used, because parse success and failure both break out. With
                        // no such header the whole file is read.
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            if (line.StartsWith("received:", true, System.Globalization.CultureInfo.InvariantCulture))
                            {
                                while (!sr.EndOfStream)
                                {
                                    string nextLine = sr.ReadLine();

                                    if (!(nextLine.StartsWith(" ") || nextLine.StartsWith("\t")))
                                        break;

                                    line += nextLine;
                                }

                                #region parse date
                                // Takes the text after the last ';'. With no ';' the index is -1,
                                // so the whole line including "Received:" is parsed, which fails
                                // and keeps the default.
                                int index = line.LastIndexOf(';');
                                string dateString = line.Substring(index + 1).Trim();
                                try
                                {
                                    receivedDate = DateTime.Parse(dateString);
                                    break;
                                }
                                catch { break; }
                                #endregion
                            }
                        }
                    }
                }
                catch { }

                MessageFlags mf = new MessageFlags(false, false, false, false, false, false, false);
                // Imports with all seven flags false and the on-disk size cast to int, then
                // deletes the file. An exception here leaves the remaining files and the marker in
                // place.
                mbx.AddMessageWithDate(file, mf, (int)fi.Length, receivedDate);

                File.Delete(file);
            }

            // The marker is removed only after every file has been imported and deleted.
            File.Delete(deliverDone);
        }

        /// <summary>
        /// Copies the account's server, port, credentials, APOP, leave-on-server, SSL and UIDL path
        /// into the client settings. It creates the download folder if needed and runs one
        /// retrieval. The client's Success flag is returned and decides whether the marker is
        /// created.
        /// </summary>
        private bool DownloadMessages(PopAccount popAccount, string downloadPath, string uidlPath)
        {
            POP3ClientAccountSettings settings = new POP3ClientAccountSettings(popAccount.server, popAccount.port, popAccount.userName, popAccount.password);
            settings.useAPOP = popAccount.useAPOP;
            settings.leaveMailOnServer = popAccount.leaveMailOnServer;
            settings.uidlPath = uidlPath;
            settings.useSSL = popAccount.useSSL;

            if (!Directory.Exists(downloadPath))
                Directory.CreateDirectory(downloadPath);

            POP3Client.POP3Client client = new POP3Client.POP3Client(settings, downloadPath);
            client.logEvent += new POP3Client.LogDelegate(popClient_logEvent);

            client.DoPOPRetrieval();

            return client.Success;
        }

        /// <summary>
        /// Used for this session's own delivery messages; the POP client's lines go through
        /// popClient_logEvent with the same prefix.
        /// </summary>
        private void AddLog(string logText)
        {
            if (this.logHandler != null)
                this.logHandler(string.Format("[{0}] {1}", smarterMailAddress, logText));
        }

        private void popClient_logEvent(string logText)
        {
            if (this.logHandler != null)
                this.logHandler(string.Format("[{0}] {1}", smarterMailAddress, logText));
        }
    }
}

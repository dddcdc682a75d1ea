namespace EvbeDex.ZallaLio.RelayServer.PopRetrieval
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Threading;
	using EvbeDex.ZallaLio.MailStore;

	/// <summary>
	/// Manages retrieving email messages from the pop account
	/// </summary>
	public class PopRetrievalManager
	{
		/// <summary>
		/// Keys are the trimmed, lower-cased "user@domain" address, so every lookup and removal
		/// must normalise the same way or entries are never found.
		/// </summary>
		private Dictionary<string, PopRetrievalSession> popSessionDict = new Dictionary<string, PopRetrievalSession>(); // Lookup for running pop sessions
		private object popSessionLockObj = new object();
		private object runLockObj = new object();

		private Thread runThread;
		private bool isRunning;
		private Mailman mailman;
		private Log log;

		/// <summary>
		/// Gets if manager is running or not
		/// </summary>
		public bool IsRunning
		{
			get { return isRunning; }
		}

		/// <summary>
		/// Log to be used for routing events
		/// </summary>
		public Log Log { get { return log; } set { log = value; } }

		/// <summary>
		/// Starts the pop retrieval thread
		/// </summary>
		public void Start()
		{
			if (isRunning)
				return;

			// isRunning is set by Run on the new thread, so two quick Start calls can both create
			// threads; the lock in Run lets only one of them proceed.
			runThread = new Thread(new ThreadStart(Run));
			runThread.Start();
            popRetrievalSession_logEvent("Pop retrieval server started");
		}

		/// <summary>
		/// Stop the pop retrieval thread
		/// </summary>
		public void Stop()
		{
			// Only clears the flag; the loop notices it within about 30 or 100 ms, and sessions
			// already started keep running.
			isRunning = false;
            popRetrievalSession_logEvent("Pop retrieval server stopped");
		}

		/// <summary>
		/// Kills all threads immediately
		/// </summary>
		public void KillSessions()
		{
			// The flag is cleared under the session lock so ProcessPopUser cannot add and start a
			// session while the existing ones are being killed.
			lock (popSessionLockObj)
			{
				isRunning = false;
				foreach (PopRetrievalSession ps in popSessionDict.Values)
					ps.Kill();
			}

			try
			{
				// runThread is null if Start was never called; the empty catch swallows that as
				// well as abort failures.
				runThread.Abort();
			}
			catch { }
		}

		/// <summary>
		/// Count of of the running threads
		/// </summary>
		public int ThreadCount
		{
			// Read without the lock, so it includes finished sessions not yet pruned.
			get { return popSessionDict.Count; }
		}

		/// <summary>
		/// Gets a exact count of running processing threads
		/// </summary>
		/// <returns>The exact processing thread count</returns>
		private int GetExactRunningThreadCount()
		{
			int runningCount = 0;

			lock (popSessionLockObj)
			{
				// Removal is deferred because a Dictionary cannot be changed while its Values are
				// being enumerated.
				List<string> removeList = new List<string>();

				foreach (PopRetrievalSession currentSession in popSessionDict.Values)
				{
					if (currentSession.IsRunning)
						runningCount++;
					else
						removeList.Add(currentSession.ZallaLioAddress.Trim().ToLowerInvariant());
				}

				foreach (string currentZallaLioAddress in removeList)
					if (popSessionDict.ContainsKey(currentZallaLioAddress))
						popSessionDict.Remove(currentZallaLioAddress);
			}

			return runningCount;
		}

		/// <summary>
		/// Main running loop of manager
		/// </summary>
		private void Run()
		{
			// Only the first thread to get here runs the loop; any later one returns at once.
			lock (runLockObj)
			{
				if (isRunning)
					return;

				isRunning = true;
			}

			// An interval of 0 is treated as 1 minute, so the loop never spins without waiting;
			// e.g. 5 gives a pass every 5 minutes, measured from the start of the pass.
			mailman = Mailman.Get();

			try
			{
				while (isRunning)
				{
					// Determine how long it should wait
					DateTime runUntil = DateTime.Now.AddMinutes(mailman.settings.popRetrievalInterval == 0 ? 1 : mailman.settings.popRetrievalInterval);

					// Make sure the save directory is created
					string popRetrievalDownloadPath = mailman.settings.popRetrievalDownloadPath;
					if (!Directory.Exists(popRetrievalDownloadPath))
						Directory.CreateDirectory(popRetrievalDownloadPath);

					// Get the list of accounts that should be processed
					PopRetrievalUserCacheItem[] popUsers = mailman.popRetrievalUserCache.PopUsers;

					// Retrieve mail for each user
					foreach (PopRetrievalUserCacheItem popUser in popUsers)
					{
						// Wait for available thread
						while (!ThreadsAvailable())
						{
							// This will drop out if the thread manager has been told to stop
							if (!isRunning)
								break;

							// Wait a bit before trying again
							Thread.Sleep(100);
						}

						// Once stopped, no further users are processed in this pass.
						if (!isRunning)
							break;

						ProcessPopUser(popUser, popRetrievalDownloadPath);
					}

					// Wait for the timer to expire before starting the process again
					while (DateTime.Now < runUntil)
					{
						if (!isRunning)
							break;

						Thread.Sleep(30);
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception ends the whole loop; the finally block then marks the manager
				// stopped and it does not restart by itself.
				if (log != null)
					log.Add(string.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Severe);
			}
			finally
			{
				isRunning = false;
			}
		}

		/// <summary>
		/// Returns true if there is room for more threads
		/// </summary>
		/// <returns>True if there is a thread available</returns>
		private bool ThreadsAvailable()
		{
			int thrCount = mailman.settings.maxPopRetrievalThreads;

			// The cheap dictionary count is checked first; only when it reaches the limit are
			// finished sessions pruned and running ones counted exactly.
			if (thrCount <= popSessionDict.Keys.Count)
				if (thrCount <= GetExactRunningThreadCount())
					return false;

			return true;
		}

		/// <summary>
		/// Processes a specific user for email messages.
		/// </summary>
		/// <param name="popUserItem">An object to hold the user data</param>
		/// <param name="popRetrievalPath">Path to save temp files for email retrievals</param>
		private void ProcessPopUser(PopRetrievalUserCacheItem popUserItem, string popRetrievalPath)
		{
			this.popRetrievalSession_logEvent(string.Format("Starting processing for {0}@{1}", popUserItem.userName, popUserItem.domainName));
			string emailAddress = string.Format("{0}@{1}", popUserItem.userName, popUserItem.domainName).Trim().ToLowerInvariant();

			// Get user information
			User user = null;
			// Users that cannot be found, or that have no POP accounts, are reported to the cache
			// with 0 so they are still recorded as handled.
			if (!mailman.GetUser(popUserItem.domainName, popUserItem.userName, ref user))
			{
				mailman.popRetrievalUserCache.UpdateCache(emailAddress, 0);
				return;
			}

			// No pop accounts attached?
			if (user.popAccountCollection.Count == 0)
			{
				mailman.popRetrievalUserCache.UpdateCache(emailAddress, 0);
				return;
			}
			
			// Create or update the session
			PopRetrievalSession ps;
			lock (popSessionLockObj)
			{
				// A session still running for this address is left alone, so a slow mailbox is
				// never fetched by two sessions at once.
				if (popSessionDict.ContainsKey(emailAddress))
				{
					ps = popSessionDict[emailAddress];
					if (!ps.IsRunning)
						popSessionDict.Remove(emailAddress);
				}

				if (!popSessionDict.ContainsKey(emailAddress))
				{
					ps = new PopRetrievalSession(emailAddress, popUserItem.userName, popUserItem.domainName);
					ps.popRetrievalFolderPath = popRetrievalPath;
					ps.sessionCompletionEvent += new PopRetrievalSessionCompletedDelegate(popRetrievalSession_sessionCompletionEvent);
					ps.logEvent += new PopRetrievalSessionLogDelegate(popRetrievalSession_logEvent);
					// Added before Run so a completion event that fires immediately finds the
					// entry to remove.
					popSessionDict[emailAddress] = ps;
					ps.Run();
				}
			}
		}

		/// <summary>
		/// Logs event from pop retrieval session
		/// </summary>
		/// <param name="logText">Text to be logged</param>
		private void popRetrievalSession_logEvent(string logText)
		{
			if (log != null)
				log.Add(logText, LogLevels.Information);
		}

		/// <summary>
		/// Process completion from the pop retrieval session
		/// </summary>
		/// <param name="emailAddress">Email address of the mailbox</param>
		private void popRetrievalSession_sessionCompletionEvent(string emailAddress)
		{
			string msg;

			lock (popSessionLockObj)
			{
				string es = emailAddress.Trim().ToLowerInvariant();
				if (popSessionDict.ContainsKey(es))
					popSessionDict.Remove(es);
			}

			// Log 
			msg = string.Format("Finished processing for {0}", emailAddress);
			popRetrievalSession_logEvent(msg);
		}
	}
}

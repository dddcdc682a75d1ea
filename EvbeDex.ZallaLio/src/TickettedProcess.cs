/*
 * Walks every domain, user and mailbox on a low-priority background thread, asking each user's
 * mailbox manager for each mailbox (or only the inbox) and writing any failures as HTML list
 * items. TickettedProcess is a no-op base; CleanerProcess keeps all its state in static fields, so
 * every instance reports the same run. Start launches DoWork, DoWork updates the progress fields
 * of the shared TicketResult, and UpdateStatus copies the error log into that result before
 * callers read it.
 */
using System;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Remoting;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace EvbeDex.ZallaLio
{
	public class TickettedProcess
	{
        public string TicketID = "";

        public virtual void Start(string option)
        {
        }

        public virtual void UpdateStatus()
        {
        }

        public virtual TicketResult result
        {
            get
            {
                return new TicketResult();
            }
        }

		public virtual void Abort()
		{

		}
	}

	public class CleanerProcess : TickettedProcess
	{
		public override void Abort()
		{
			if (thd != null && thd.IsAlive)
			{
				thd.Abort();
				thd = null;
			}
		}

		public override void Start(string option)
		{
			// A new run starts only when numTasks is 0 or the last run reached 100 percent;
			// otherwise the call is ignored and the running pass keeps going.
			if (innerresult.numTasks == 0 || innerresult.percentCompleteOverall == 100)
			{
				if (option == "delete") { Clean = true; }
				innerresult = new TicketResult();
				innerresult.ticket = "89CBD8DC3E384E10A416E9796563FA45";
				// Lowercased so DoWork's "inboxonly" check matches whatever case the caller used.
				innerresult.options = option.ToLowerInvariant();
				sbResults = new StringBuilder();
				thd = new Thread(new ThreadStart(DoWork));
				thd.IsBackground = true;
				thd.Name = "CleanerThread";
                thd.Priority = ThreadPriority.Lowest;   
				thd.Start();
				TicketID = innerresult.ticket;
			}
		}

		public override void UpdateStatus()
		{
			// results is only a snapshot, so callers must call this before reading result.results
			// to see the errors logged so far.
			innerresult.results = sbResults.ToString();
		}
		
		public override TicketResult result
		{
			get
			{
				return innerresult;
			}
		}

		/// <summary>
		/// Static, so these are shared by every CleanerProcess and only one pass can be tracked at
		/// a time.
		/// </summary>
		static TicketResult innerresult = new TicketResult();
        static Thread thd = null;
        static StringBuilder sbResults = null;
		static bool Clean = false;
				
		static void DoWork()
		{
			try
			{
				MailboxManager mbm;
				innerresult.currentTask = 1;
				innerresult.numTasks = 1;
				innerresult.percentCompleteOverall = 0;
                innerresult.percentCompleteTask = 0;
				innerresult.processname = "cleaner";
				innerresult.results = "";

				int domainCount = 0;
				int i = 0;
				int j = 0;
				int k = 0;
				int p = 0;
				try
				{
					List<Domain> list = MailServer.mailman.DomainsArr;
					i = list.Count;
					foreach (Domain d in list)
					{
						try
						{
							j++;
							p = d.UserCount;
							// Computed before domainCount is incremented, so with 4 domains this
							// reports 0, 25, 50 and 75, and integer division truncates; with
							// numTasks fixed at 1, the overall value equals it.
							innerresult.percentCompleteTask = (domainCount * 100) / list.Count;
							innerresult.percentCompleteOverall = (((innerresult.currentTask - 1) * 100) / innerresult.numTasks)
								+ (innerresult.percentCompleteTask / innerresult.numTasks);
							domainCount++;
							// These pauses, together with the Lowest thread priority, spread the
							// pass out over time.
							System.Threading.Thread.Sleep(25);
							k = 0;
							foreach (User u in d.UsersArr)
							{
								try
								{
									k++;
                                    // HTML progress text, for example "(3/5) domain :<br>… (2/10)
                                    // user" for the third of five domains and the second of ten
                                    // users.
                                    innerresult.currentComment = string.Format("({2}/{3}) {0} :<br>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;({4}/{5}) {1}", d.name, u.UserName, j, i, k, p);
                                string tmp = u.UserName + "@" + d.name;
                                    mbm = null;
                                    if (MailServer.mailman.GetMailboxManager(tmp, out mbm))
                                    {
                                        foreach (MailboxInfo name in mbm.MailboxNames)
                                        {
                                            try
                                            {
                                                bool pass = false;
                                                // With "inboxonly", only a mailbox whose trimmed,
                                                // lowercased name is "inbox" is requested.
                                                if (innerresult.options.IndexOf("inboxonly") >= 0)
                                                {
                                                    if (name.name.ToLowerInvariant().Trim() == "inbox")
                                                    {
                                                        pass = true;
                                                    }
                                                }
                                                else
                                                {
                                                    pass = true;
                                                }
                                                if (pass)
                                                {
                                                    innerresult.currentComment = string.Format("({3}/{4}) {0} :<br>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;({5}/{6}) {1} : {2}", d.name, u.UserName, name.name, j, i, k, p);
                                                    // Only the call matters here; its return value is
                                                    // dropped, and any exception is logged as a mailbox
                                                    // load error.
                                                    mbm.GetMailbox(name.name);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // Aborts are not logged per item; a
                                                // ThreadAbortException is raised again at the end of
                                                // each catch and reaches the outermost handler,
                                                // which records "Cleaner aborted".
                                                if (!(e is System.Threading.ThreadAbortException))
                                                {
                                                    sbResults.AppendFormat("<li>Error loading mailbox: {1} - {0}</li>", name.name, tmp);
                                                }
                                            }
                                            System.Threading.Thread.Sleep(5);
                                        }
                                    }
                                }
                                catch (Exception ex)
								{
									if (!(ex is System.Threading.ThreadAbortException))
									{ 
										sbResults.AppendFormat("<li>Error loading user: {0}</li>", u.UserName + "@" + d.name);
									}
								}
							}
						}
						catch (Exception ex)
						{
							if (!(ex is System.Threading.ThreadAbortException))
							{ 
								sbResults.AppendFormat("<li>Error loading domain: {0}</li>", d.name);
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (!(ex is System.Threading.ThreadAbortException))
					{
						sbResults.AppendFormat("<li>Error: {0}</li>", ex.ToString());
					}
				}
				// Reaching 100 marks the run finished, which lets Start begin a new one.
				innerresult.percentCompleteOverall = 100;
			}
			catch (Exception ex)
			{
				if (ex is System.Threading.ThreadAbortException)
				{
					sbResults.Append("<li>Cleaner aborted</li>");
				}
				else
				{
					sbResults.AppendFormat("<li>Error: {0}</li>", ex.ToString());
				}
                // Set here too, so an aborted or failed run also reopens Start.
                innerresult.percentCompleteOverall = 100;
            }
		}

	}
}

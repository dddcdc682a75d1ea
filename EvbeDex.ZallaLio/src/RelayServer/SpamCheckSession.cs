/*
 * Runs the configured spam checks for one spooled message and skips checks whose results the
 * message's header file already holds. The constructor first trims the header's stored results to
 * those still relevant, which rewrites the header file through the SpamCheckResults setter. It
 * then builds checkList from the enabled checks in settings and turns the stored results into
 * previouslyProcessedResults with upper-cased names. Check filters checkList against those
 * results, runs the checks that are left and hands the new results to resultsEvent. ReportSpam
 * copies a small message into a capped folder that holds bayesian filtering data.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
    using System;
    using System.Collections;
	using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;

    using EvbeDex.Common;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.MailStore.Spam1;

    /// <summary>
    /// Encapsulates the information and methods for doing spam checking on a message
    /// </summary>
    public class SpamCheckSession
    {
		//FIELDS
		private static Mailman mailman = Mailman.Get();
        /// <summary>
        /// Holds the names of enabled checks from settings, each added once. Check runs only the
        /// names that are still configured and have no earlier result.
        /// </summary>
        public ArrayList checkList = new ArrayList();
        /// <summary>
        /// Holds results read from the header file when the session was built. Their names are
        /// upper-cased so Check can compare them with upper-cased entries of checkList.
        /// </summary>
        private SpamCheckResult[] previouslyProcessedResults = new SpamCheckResult[0];
        /// <summary>
        /// Starts as an empty array, so Results and resultsEvent never see null, even if Check
        /// fails before RunChecks returns.
        /// </summary>
        private SpamCheckResult[] results = new SpamCheckResult[0];
        private SpoolMessage spoolMessage;
        private Log log;

        /// <summary>
        /// Raised from Check's finally block, so listeners hear once per Check call whether the
        /// checks ran or threw.
        /// </summary>
        public event SpamCheckResultsDelegate resultsEvent;


		public Log Log
		{
			get { return log; }
			set { log = value; }
		}

		public SpamCheckResult[] Results
		{
			get	{ return results; }
		}


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="spoolMessage"></param>
        public SpamCheckSession(SpoolMessage spoolMessage)
        {
            this.spoolMessage = spoolMessage;

			List<SpoolHeaderKeyValuePair> spamResultsList = new List<SpoolHeaderKeyValuePair>();
			// A stored result is kept when its name matches an enabled check, compared
			// case-insensitively, or when it is an external spam weight entry; anything else is
			// dropped. The external-weight test sits inside the loop over configured checks, so
			// such entries are kept only while at least one check is configured.
			foreach (SpoolHeaderKeyValuePair spamResult in spoolMessage.HeaderFile.SpamCheckResults)
			{
				foreach (SpamCheck spamCheck in mailman.settings.SpamChecks)
				{
					if (spamCheck.enabled && string.Compare(spamCheck.name, spamResult.name, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						spamResultsList.Add(spamResult);
						break;
					}
					else if (spamResult.name.StartsWith("External Spam Weight"))
					{
						spamResultsList.Add(spamResult);
						break;
					}
				}
			}
			// The setter writes the header file, so the trimmed list is saved to disk right away.
			spoolMessage.HeaderFile.SpamCheckResults = spamResultsList.ToArray();

			foreach (SpamCheck spamCheck in mailman.settings.SpamChecks)
			{
				if (spamCheck.enabled && !checkList.Contains(spamCheck.name))
				{
					checkList.Add(spamCheck.name);
				}
			}
			
			// Two stored names are mapped to the names the checks report, e.g. "_reverseDnsLookup"
			// becomes "REVERSE DNS LOOKUP". Other names are only trimmed and upper-cased.
			this.previouslyProcessedResults = new SpamCheckResult[this.spoolMessage.HeaderFile.SpamCheckResults.Length];
			for (int i = 0; i < this.spoolMessage.HeaderFile.SpamCheckResults.Length; i++)
			{
				SpoolHeaderKeyValuePair spContainer = this.spoolMessage.HeaderFile.SpamCheckResults[i];
				string scName = spContainer.name.Trim().ToUpperInvariant();
				switch (scName)
				{
					case "_REVERSEDNSLOOKUP":
						this.previouslyProcessedResults[i] = new SpamCheckResult("REVERSE DNS LOOKUP", spContainer.val);
						break;
					case "_BAYESIANFILTERING":
						this.previouslyProcessedResults[i] = new SpamCheckResult("BAYESIAN FILTERING", spContainer.val);
						break;
					default:
						this.previouslyProcessedResults[i] = new SpamCheckResult(scName, spContainer.val);
						break;
				}
			}
        }

        /// <summary>
        /// Run the checks
        /// </summary>
        public void Check()
        {
            SpamCheck[] spamChecks;

            // Cloned, so the lookups below work on a fixed copy of the configured checks.
            spamChecks = (SpamCheck[])mailman.settings.SpamChecks.Clone();

            bool checkFound = false;
            try
            {
                //Remove any checks that we have already done
                ArrayList newList = new ArrayList();
                foreach (string checkName in checkList)
                {
                    try
                    {
                        // A failure on one name is swallowed by the inner catch, so the remaining
                        // names are still considered.
                        string testName = checkName.Trim().ToUpperInvariant();
                        bool processed = false;
                        for (int i = 0; i < this.previouslyProcessedResults.Length; i++)
                        {
                            if (this.previouslyProcessedResults[i].name == testName)
                            {
                                processed = true;
                                break;
                            }
                        }
                        if (processed)
                        {
                            continue;
                        }

                        // A name is skipped when settings no longer hold a check of that name,
                        // compared in upper case.
                        checkFound = false;
                        for (int i = 0; i < spamChecks.Length; i++)
                        {
                            if (spamChecks[i].name.ToUpperInvariant() == testName)
                            {
                                checkFound = true;
                                break;
                            }
                        }
                        if (!checkFound)
                        {
                            continue;
                        }

                        newList.Add(checkName);
                    }
                    catch
                    {
                    }
                }
                // Only the names left after filtering are run; if none remain, RunChecks gets an
                // empty array.
                string[] checks = (string[])newList.ToArray(typeof(string));

                SpamCheckArgs args = new SpamCheckArgs();
                args.logFile = this.Log;
                args.messageID = this.spoolMessage.ID;
                args.sender = this.spoolMessage.HeaderFile.ReturnPath;
                // The sender's IP is taken from the message headers, skipping addresses listed in
                // the SkipIPs setting.
                args.sendersIp = this.spoolMessage.Message.Header.GetSendersIP(mailman.settings.SkipIPs);
                args.messagePath = this.spoolMessage.MessageFilePath;
                args.fileSize = this.spoolMessage.Size;

                this.results = SpamChecks.RunChecks(checks, args);
            }
            catch (Exception ex)
            {
				// Errors are logged only when a Log was set; the results then keep their earlier
				// value.
				if (this.log != null)
				{ 
					this.log.Add(String.Format("{0}\r\n{1}", ex.Message, ex.StackTrace), LogLevels.Critical);
				}
            }
            finally
            {
                if (this.resultsEvent != null)
                {
                    this.resultsEvent(spoolMessage, this.results);
                }
            }
        }

        /// <summary>
        /// Reports a spam to add to the database for bayesian filtering
        /// </summary>
        /// <param name="spoolMessage"></param>
        private void ReportSpam(SpoolMessage spoolMessage)
        {
            try
            {
                // At most 50 messages are stored per clock hour. The counter resets when the hour
                // changes, e.g. at 14:00 after 50 copies were made during 13:xx.
                if (mailman.bayesianUpdate_SpamType2Hour != DateTime.Now.Hour)
                {
                    mailman.bayesianUpdate_SpamType2Hour = DateTime.Now.Hour;
                    mailman.bayesianUpdate_SpamType2ProcessCount = 0;
                }
                else if (mailman.bayesianUpdate_SpamType2ProcessCount >= 50)
                {
                    return;
                }

                // Copies go into a Spam\Type2 folder under the mail root. The folder is created on
                // first use, with the shared count starting at 0.
                string filepath = Path.Combine(DataManager.mailRootPath, @"Spam\Type2");

                //don't take messages larger than 30k
                if (spoolMessage.Size > 30 * 1024)
                {
                    // 30 * 1024 is 30720 bytes; a message of exactly that size is still stored.
                    return;
                }

                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                    mailman.bayesianUpdate_SpamType2Count = 0;
                }
                else
                {
                    // A shared count of -1 means unknown, so the folder's .eml files are counted
                    // once and the count is then kept up to date in memory.
                    if (mailman.bayesianUpdate_SpamType2Count == -1)
                    {
                        string[] files = Directory.GetFiles(filepath, "*.eml");
                        mailman.bayesianUpdate_SpamType2Count = files.Length;
                    }

                    // The folder counts as full at half the stats threshold plus 1000 files, e.g.
                    // a threshold of 4000 gives 3000. Reaching it sets a shared flag and stores
                    // nothing.
                    if (mailman.bayesianUpdate_SpamType2Count >= (mailman.settings.spamProcessBayesianStatsThreshold / 2) + 1000)
                    {
                        mailman.bayesianUpdate_SpamType2Full = true;
                        return;
                    }
                }

                string filename = Guid.NewGuid().ToString().Replace("-", "") + ".eml";
                string fullfile = Path.Combine(filepath, filename);

                // The message is copied line by line with ReadLine and WriteLine, so the copy uses
                // WriteLine's line endings.
                using (StreamReader stream = new StreamReader(spoolMessage.MessageFilePath))
                {
                    using (StreamWriter outputStream = new StreamWriter(fullfile, false))
                    {
                        string line = stream.ReadLine();
                        while (line != null)
                        {
                            outputStream.WriteLine(line);
                            line = stream.ReadLine();
                        }
                    }
                }

                // Both shared counters move only after the copy is written. Any error is swallowed
                // by the outer catch and leaves them unchanged.
                mailman.bayesianUpdate_SpamType2Count++;
                mailman.bayesianUpdate_SpamType2ProcessCount++;
            }
            catch
            { 
            }
        }
    }
}

/*
 * Reads and writes the header file that travels with a spooled message. The first line is the
 * status, the second the return path, the third the comma-separated recipients, and any further
 * lines are "name: value" items such as retry, auth, priority, spamcheck and list. Properties load
 * the file lazily: a field still at its starting marker (recipients null, retrys -1, nextretry
 * MinValue, isWriting true) makes its getter call Load. Setters of persisted values and the
 * recipient and spam-result methods rewrite the whole file from ToString. SpoolHeaderKeyValuePair
 * holds one "name=value" spam check result.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
	using System;
	using System.Text;
	using System.IO;
	using System.Collections;
	using System.Threading;
	using System.Globalization;

	using EvbeDex.Common;
	using EvbeDex.ZallaLio.MailStore;

	/// <summary>
	/// Represents a key/value pair stored in the header file
	/// </summary>
	public class SpoolHeaderKeyValuePair
	{
		/// <summary>
		/// Both fields stay empty when the string form has no equals sign.
		/// </summary>
		public string name = "";
		public string val = "";

		public SpoolHeaderKeyValuePair(string name, string val)
		{
			this.name = name;
			this.val = val;
		}

		public SpoolHeaderKeyValuePair(string keyValStr)
		{
			// Splits at the first equals sign, so "RBL=5" gives "RBL" and "5", and "a=b=c" gives
			// "a" and "b=c".
			int indexOfEqualsSign = keyValStr.IndexOf("=");

			if (indexOfEqualsSign == -1)
			{
				return;
			}

			name = keyValStr.Substring(0, indexOfEqualsSign).Trim();
			val = keyValStr.Substring(indexOfEqualsSign + 1).Trim();
		}

		public override string ToString()
		{
			return String.Format("{0}={1}", name, val);
		}
	}

	[Serializable]
	public class SpoolHeader
	{
		//FIELDS *****************************************************
		string filePath;
		string returnPath = "";
		ArrayList recipients;
		/// <summary>
		/// Starting values such as -1, MinValue, null and true mark data not yet read from the
		/// file.
		/// </summary>
		bool isWriting = true;
		bool failed = false;
		int retrys = -1;
		DateTime nextretry = DateTime.MinValue;
		bool isAuthenticated = false;
		int decludeWt = -1;
		int priority = 5;
		bool priorityDetermined = false;
		SpoolMessageType messageType = SpoolMessageType.Normal;
		ArrayList spamCheckList = new ArrayList();
		int addSpamWeight = -1;
		string returnPathDomain = "";
		string authUser = "";
		string listAddress = "";
		bool bypassThrottling = false;
		string dkSignature = "";
		/// <summary>
		/// Fetched on first use through the mailman property rather than when the type loads.
		/// </summary>
		static Mailman _mailman = null;

        private static Mailman mailman
		{
			get
			{
				if (_mailman == null)
				{
					_mailman = Mailman.Get();
				}
				return _mailman;
			}
		}


        public SpoolHeaderKeyValuePair[] SpamCheckResults
        {
            // Returns a new array, so changing it does not change the stored list. Assign through
            // the setter instead, which also writes the file.
            get { return (SpoolHeaderKeyValuePair[])spamCheckList.ToArray(typeof(SpoolHeaderKeyValuePair)); }
            set
            {
                spamCheckList = new ArrayList(value);
                Write();
            }
        }

		/// <summary>
		/// NextRetry time
		/// </summary>
		public DateTime NextRetry
		{
			get
			{
				// Loads once while unset; if the file gives no retry time, the next retry is now.
				if (nextretry == DateTime.MinValue)
				{
					Load();
					if (nextretry == DateTime.MinValue)
					{
						nextretry = DateTime.Now;
					}
				}
				return nextretry;
			}
			set
			{
				nextretry = value;
			}
		}

		/// <summary>
		/// Number of Retrys
		/// </summary>
		public int Retrys
		{
			get
			{
				if (retrys == -1)
				{
					// Load sets retrys to at least 0, so later reads do not load again.
					Load();
				}
				return retrys;
			}
			set
			{
				retrys = value;
			}
		}

		/// <summary>
		/// Status of the message
		/// </summary>
		public bool IsWriting
		{
			get
			{
				// While the status is still writing, every read reloads the file, so a caller
				// polling this sees the writer finish. Any status other than "Writing" or "Failed"
				// ends this; "Failed" leaves it unchanged.
				if (isWriting == true)
				{
					Load();
				}
				return isWriting;
			}
		}
		public bool Failed
		{
			get
			{
				return failed;
			}
		}

		/// <summary>
		/// Hostname or full email address in From: line
		/// </summary>
		public string ReturnPath
		{
			get
			{
				// The recipient list doubles as the loaded marker for the return path.
				if (recipients == null)
				{
					Load();
				}
				return returnPath;
			}
		}

		/// <summary>
		/// Returns the domain of the return path
		/// </summary>
		public string ReturnPathDomain
		{
			get
			{
				// Derived from ReturnPath on first need and cached. An empty return path is tried
				// again on each read.
				if (returnPathDomain.Length == 0 && ReturnPath.Length > 0)
				{
					returnPathDomain = Parser.StripDomain(ReturnPath);
				}
				return returnPathDomain;
			}
		}

		public string AuthenticatedUser
		{
			get
			{
				return authUser;
			}
		}

		public string ListAddress
		{
			get
			{
				return listAddress;
			}
		}

		public string AuthenticatedUserDomain
		{
			get
			{
				// The authenticated user's domain takes precedence; otherwise the return path's
				// domain is used.
				if (isAuthenticated && authUser != null && authUser.Length > 0)
				{
					return Parser.StripDomain(authUser);
				}
				else
				{
					return ReturnPathDomain;
				}
			}
		}

		public string DkSignature
		{
			get
			{
				return dkSignature;
			}
			set
			{
				dkSignature = value;
				Write();
			}
		}

		/// <summary>
		/// Authenticated User State
		/// </summary>
		public bool IsAuthenticated
		{
			get
			{
				return isAuthenticated;
			}
		}
		/// <summary>
		/// All Recipients
		/// </summary>
		public ArrayList Recipients
		{
			get
			{
				if (recipients == null)
				{
					Load();
				}
				return recipients;
			}
		}
		/// <summary>
		/// File Path
		/// </summary>
		public string FilePath
		{
			get
			{
				return filePath;
			}
		}
		/// <summary>
		/// Declude Weight
		/// </summary>
		public int DecludeWeight
		{
			get
			{
				return decludeWt;
			}
		}
		/// <summary>
		/// Message priority
		/// </summary>
		public int Priority
		{
			get
			{
				// Outside enterprise mode every message reads as priority 5, whatever is stored.
				if (!mailman.IsEnterprise)
				{
					return 5;
				}
				else
				{
					return priority;
				}
			}
			set
			{
				// Setting the same value again after it was determined does not rewrite the file.
				// The first set always writes and marks the priority as determined.
				if(priorityDetermined && priority == value)
				{
					return;
				}
				priorityDetermined = true;
				priority = value;
				Write();
			}
		}

		/// <summary>
		/// Sets if the priority has already been determined
		/// </summary>
		public bool PriorityDetermined
		{
			get
			{
				return priorityDetermined;
			}
		}

		/// <summary>
		/// Type of message
		/// </summary>
		public SpoolMessageType MessageType
		{
			get
			{
				return messageType;
			}
			set
			{
				// The file is written only when the type changes.
				if (messageType == value)
				{
					return;
				}

				messageType = value;
				Write();
			}
		}

		/// <summary>
		/// Sets if the message bypasses throttling
		/// </summary>
		public bool BypassThrottling
		{
			get
			{
				return bypassThrottling;
			}
			// Unlike the other setters, this one does not write; the value reaches disk with the
			// next Write.
			set
			{
				bypassThrottling = value;
			}
		}

		public int AddSpamWeight
		{
			get
			{
				return addSpamWeight;
			}
		}

		//METHODS ******************************************************
		public SpoolHeader(string filePath)
		{
			this.filePath = filePath;
		}

		/// <summary>
		/// Returns a whole string of all header lines for this message
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Loads first, so a Write on an unloaded header keeps the file's contents instead of
			// writing empty fields.
			if (recipients == null)
			{
				Load();
			}

			StringBuilder text = new StringBuilder(250);
			// The status word carries a trailing space. UpdateStatus trims it, and anything other
			// than Writing or Failed reads back as finished.
			text.AppendFormat("{0}\r\n{1}\r\n{2}\r\nretry: {3};{4}\r\n"
									, isWriting ? "Writing " : "Written "
									, returnPath
									, GetRecipientLine()
									, retrys.ToString(), nextretry.ToString(CultureInfo.InvariantCulture));

			if (isAuthenticated && authUser.Length > 0)
			{
				text.AppendFormat("auth: {0}\r\n", authUser);
			}

			//spamcheck results
			foreach (SpoolHeaderKeyValuePair spamres in spamCheckList)
			{
				text.AppendFormat("spamcheck: {0}\r\n", spamres.ToString());
			}

			// Optional items are written only when they differ from their defaults, e.g. priority
			// 5, type Normal, or -1 for the weights.
			if (priority != 5)
			{
				text.AppendFormat("priority: {0}\r\n", priority);
			}

			if (priorityDetermined)
			{
				text.AppendFormat("priorityDetermined: {0}\r\n", priorityDetermined);
			}
			if (bypassThrottling)
			{
				text.AppendFormat("bypassThrottling: {0}\r\n", bypassThrottling);
			}
			if (messageType != SpoolMessageType.Normal)
			{
				text.AppendFormat("messageType: {0}\r\n", (int)messageType);
			}
			if (addSpamWeight != -1)
			{
				text.AppendFormat("addSpamWeight: {0}\r\n", addSpamWeight);
			}
			if (decludeWt != -1)
			{
				text.AppendFormat("decludeWt: {0}\r\n", decludeWt);
			}
			if (listAddress.Length > 0)
			{
				text.AppendFormat("list: {0}\r\n", listAddress);
			}
			if (dkSignature.Length > 0)
			{
				text.AppendFormat("dkSignature: {0}\r\n", dkSignature);
			}

			return text.ToString();
		}

		/// <summary>
		/// Add just one recipient
		/// </summary>
		/// <param name="recipient"></param>
		/// <param name="write"></param>
		public void AddRecipient(string recipient, bool write, bool isForward)
		{
			// Loads before the first change, so the file's existing recipients are kept.
			if (recipients == null)
			{
				Load();
				if (recipients == null)
				{
					recipients = new ArrayList();
				}
			}

			if (isForward)
			{
				// Forwarded recipients are stored with a "<fwd>" prefix and so count as different
				// from the plain address.
				recipient = "<fwd>" + recipient;
			}

			// Duplicates are detected case-insensitively, and the first spelling added is kept.
			string recipientTest = recipient.ToUpperInvariant();
			lock (recipients.SyncRoot)
			{
				foreach (string each in recipients)
				{
					if (recipientTest == each.ToUpperInvariant())
					{
						return;
					}
				}
				recipients.Add(recipient);
			}
			// Callers adding several recipients can pass false and write once at the end.
			if (write)
			{
				Write();
			}
		}

		/// <summary>
		/// Remove one recipient
		/// </summary>
		/// <param name="recipient"></param>
		public void RemoveRecipient(string recipient, bool write, bool isForward)
		{
			if (recipients == null)
			{
				Load();
				if (recipients == null)
				{
					recipients = new ArrayList();
				}
			}

			// Upper-casing the "<fwd>" prefix lets this match entries that AddRecipient stored in
			// any case.
			string testRecipient = (isForward) ? "<FWD>" + recipient.ToUpperInvariant() : recipient.ToUpperInvariant();

			lock (recipients.SyncRoot)
			{
				for (int i = 0; i < recipients.Count; i++)
				{
					if (testRecipient == ((string)recipients[i]).ToUpperInvariant())
					{
						recipients.RemoveAt(i);
						// Only the first match is removed; AddRecipient keeps entries unique.
						break;
					}
				}
			}
			if (write)
			{
				Write();
			}
		}

		/// <summary>
		/// Remove all the recipients
		/// </summary>
		public void ClearRecipients()
		{
			// Neither loads nor writes: recipients must already be loaded, and the change reaches
			// disk only with a later Write.
			lock (recipients.SyncRoot)
			{
				recipients.Clear();
			}
		}

		/// <summary>
		/// Write the header file to disk
		/// </summary>
		public void Write()
		{
			try
			{
				// Overwrites the whole file. Failures are swallowed, so the file may keep its
				// previous contents.
				using (StreamWriter file = new StreamWriter(filePath, false, System.Text.Encoding.Default))
				{
					file.Write(ToString());
				}
			}
			catch
			{
				//ignore any errors
			}
		}

		/// <summary>
		/// Output's the recipients as a long comma seperated string
		/// </summary>
		/// <returns></returns>
		private string GetRecipientLine()
		{
			// E.g. a, b and c give "a,b,c"; no recipients give an empty line.
			if (recipients.Count == 0)
			{
				return "";
			}

			StringBuilder recipientLine = new StringBuilder();
			recipientLine.Append(recipients[0]);

			for (int i = 1; i < recipients.Count; i++)
			{
				recipientLine.AppendFormat(",{0}", recipients[i]);
			}

			return recipientLine.ToString();
		}

		/// <summary>
		/// adds unique pairs to key/value stored in varhead block
		/// </summary>
		/// <param name="resultsToAdd"></param>
		public void AddSpamCheckResults(SpoolHeaderKeyValuePair[] resultsToAdd)
		{
			// Names are compared trimmed and lower-cased, and results already stored win over new
			// ones with the same name.
			Hashtable spamChecksHT = new Hashtable();

			foreach (SpoolHeaderKeyValuePair spc in spamCheckList)
			{
				spamChecksHT[spc.name.Trim().ToLowerInvariant()] = 0;
			}

			foreach (SpoolHeaderKeyValuePair addSpc in resultsToAdd)
			{
				// Only names stored before this call are checked, so two same-named entries in
				// resultsToAdd are both added.
				if (!spamChecksHT.Contains(addSpc.name.Trim().ToLowerInvariant()))
				{
					spamCheckList.Add(addSpc);
				}
			}

			Write();
		}

		/// <summary>
		/// Copies the header file out to a new location
		/// </summary>
		public void CopyForForward(string forwardAddress, string newPath)
		{
			// Saves the current state first so the copy reflects it.
			Write();

			string[] lines;

			// Retries every 10 ms until the read succeeds, e.g. while another process holds the
			// file.
			while (true)
			{
				try
				{
					lines = File.ReadAllLines(filePath);
				}
				catch
				{
					Thread.Sleep(10);
					continue;
				}
				break;
			}

			if (lines.Length > 1)
			{
				// The second line is the return path, so the copy is sent from forwardAddress;
				// status, recipients and items are kept.
				lines[1] = forwardAddress;
			}

			File.WriteAllLines(newPath, lines);
		}

		/// <summary>
		/// Load the header file
		/// </summary>
		private void Load()
		{
			Stream filestream = null;
			StreamReader file = null;
			try
			{
				// FileShare.ReadWrite lets the file be read while another writer holds it open.
				filestream = new BufferedStream(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
				file = new StreamReader(filestream);
				string headerLine = file.ReadLine();

				// A file shorter than three lines leaves recipients null, so later getters try
				// loading again.
				if (headerLine == null)
				{
					return;
				}

				UpdateStatus(headerLine);
				headerLine = file.ReadLine();
				if (headerLine == null)
				{
					return;
				}
				returnPath = headerLine;
				headerLine = file.ReadLine();
				if (headerLine == null)
				{
					return;
				}
				ParseRecipientsLine(headerLine);
				headerLine = file.ReadLine();
				// Stored results are cleared before the items are read again, so a reload does not
				// duplicate them.
				spamCheckList.Clear();
				while (headerLine != null)
				{
					LoadVariableItem(headerLine);
					headerLine = file.ReadLine();
				}
			}
			catch
			{
				// On a read error the header reads as unloaded and still writing, so the next
				// access retries.
				returnPath = "";
				recipients = null;
				isWriting = true;
			}
			finally
			{
				if(file != null)
				{
					// Closing the reader also closes the buffered stream under it.
					file.Close();
				}
				else if(filestream != null)
				{
					filestream.Close();
				}
				// A loaded header never reports -1 retries, which would make Retrys reload on
				// every read.
				if (retrys == -1)
				{
					retrys = 0;
				}
			}
		}

		/// <summary>
		/// Loads the variable headers
		/// </summary>
		/// <param name="headerLine"></param>
		private void LoadVariableItem(string headerLine)
		{
			try
			{
				// Splits at the first colon, so values may themselves hold colons. Names are
				// matched in lower case, and unknown names are ignored.
				int colon = headerLine.IndexOf(":");
				if (colon == -1)
				{
					return;
				}
				string itemName = headerLine.Substring(0, colon).Trim().ToLowerInvariant();
				string itemVal = headerLine.Substring(colon + 1).Trim();
				int messageTypeInt;
				switch (itemName)
				{
					case "auth":
						isAuthenticated = true;
						authUser = itemVal;
						break;
					case "addspamweight":
						// The external weight is also kept as a spam result, e.g. 7 gives the name
						// "External Spam Weight: 7" and the value "7". The pair is added before
						// parsing, so a non-numeric value keeps the pair but leaves addSpamWeight
						// at its earlier value.
						spamCheckList.Add(new SpoolHeaderKeyValuePair("External Spam Weight: " + itemVal + "=" + itemVal));
						addSpamWeight = int.Parse(itemVal);
						break;
					case "decludewt":
                        // TryParse stores 0 when parsing fails.
                        int.TryParse(itemVal, out decludeWt);
						break;
					case "priority":
                        // A value that does not parse leaves priority at 0, not the default 5.
                        int.TryParse(itemVal, out priority);
						break;
					case "prioritydetermined":
                        bool.TryParse(itemVal, out priorityDetermined);
						break;
					case "bypassthrottling":
                        bool.TryParse(itemVal, out bypassThrottling);
						break;
					case "messagetype":
						messageTypeInt = 0;
                        int.TryParse(itemVal, out messageTypeInt);
						try
						{
							messageType = (SpoolMessageType)messageTypeInt;
						}
						catch
						{
						}
						break;
					case "list":
						listAddress = itemVal;
						break;
					case "spamcheck":
						spamCheckList.Add(new SpoolHeaderKeyValuePair(itemVal));
						break;
					case "dksignature":
						dkSignature = itemVal;
						break;
					case "retry":
						ParseRetry(itemVal);
						break;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Load in the status from the retry line.
		/// </summary>
		/// <param name="retryLine"></param>
		private void ParseRetry(string retryLine)
		{
			// "3;<time>" gives 3 retries and that time, parsed with the invariant culture; a bare
			// "3" means retry now. Any parse failure resets retries to 0 and, in the two-part
			// form, also sets the time to now.
			string[] parts = retryLine.Split(';');
			int numParts = parts.Length;
			if (numParts == 1)
			{
				try
				{
					retrys = int.Parse(parts[0]);
					nextretry = DateTime.Now;
				}
				catch
				{
					retrys = 0;
				}
			}
			else
			{
				try
				{
					retrys = int.Parse(parts[0]);
                    nextretry = DateTime.Parse(parts[1], CultureInfo.InvariantCulture);
				}
				catch
				{
					retrys = 0;
					nextretry = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// parses the recipient to the spool header recipient array
		/// </summary>
		/// <param name="recipientsLine"></param>
		private void ParseRecipientsLine(string recipientsLine)
		{
			// E.g. "a, b.,,c" gives three recipients a, b and c: the trailing period is dropped
			// and the empty entry is skipped.
			string tolist = recipientsLine.Replace("\r\n", "");
			string[] recipientsArray = tolist.Split(',');
			recipients = new ArrayList();
			lock (recipients.SyncRoot)
			{
				for (int i = 0; i < recipientsArray.Length; i++)
				{

					recipientsArray[i] = recipientsArray[i].Trim();
					// we need to remove any trailing periods
					while (recipientsArray[i].EndsWith("."))
					{
						recipientsArray[i] = recipientsArray[i].Substring(0, recipientsArray[i].Length - 1);
					}
					if (recipientsArray[i].Length > 0)
					{
						recipients.Add(recipientsArray[i]);
					}
				}
			}
		}

		/// <summary>
		/// Processes the first line of the header file to get the status for the message
		/// </summary>
		/// <param name="statusLine"></param>
		private void UpdateStatus(string statusLine)
		{
			// The status is trimmed and upper-cased, so "Written " and "finished" both count as
			// done. "Failed" sets the failed flag without touching isWriting.
			switch (statusLine.Trim().ToUpperInvariant())
			{
				case "WRITING":
					isWriting = true;
					break;
				case "FAILED":
					failed = true;
					break;
				default:
					isWriting = false;
					break;
			}
		}
	}
}

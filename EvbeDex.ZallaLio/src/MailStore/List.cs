/*
 * Holds one mailing list's settings and membership, all kept as files in the list's directory. The
 * constructor normalizes the name and moderator, then Load parses list.xml into the settings, the
 * digest settings, the kill list and the poster list. Save writes them back through a temporary
 * file. Regular and digest subscribers live in two plain text files with one address per line, and
 * each file has its own lock. Adding or setting addresses in one file then removes those addresses
 * from the other file. CanPost combines the moderator, the kill list, the posting permission, the
 * poster list and both subscriber files into one decision.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	public class List
	{
		/// <summary>
		/// Set from the trimmed constructor argument and never reloaded from XML, so GetHashKey
		/// always reflects the value passed in.
		/// </summary>
		public string name = "";
		public string directory = "";
		public string description = "";
		/// <summary>
		/// The constructor stores this trimmed and lower-cased, but Load_ListInfo overwrites it
		/// with the raw XML text, so comparisons against it must normalize both sides, as CanPost
		/// does.
		/// </summary>
		public string moderator = "";
		public ListBaseSettings settings = new ListBaseSettings();
		public ListDigestSettings digestSettings = new ListDigestSettings();

		/// <summary>
		/// Both arrays are replaced wholesale at the end of Load and compared case-insensitively
		/// after trimming.
		/// </summary>
		public string[] posterList = new string[0];
		public string[] killList = new string[0];
		public ThrottleWatcher throttleWatcher_MessagesOut = new ThrottleWatcher();
		public ThrottleWatcher throttleWatcher_BandwidthOut = new ThrottleWatcher();

		public List(string directory, string name) : this(directory, name, "", "")
		{}

		/// <summary>
		/// The name and moderator must not be null because they are trimmed. Load runs last, so a
		/// ListInfo section in an existing list.xml overrides the moderator and description passed
		/// in here.
		/// </summary>
		public List(string directory, string name, string moderator, string description)
		{
			this.name = name.Trim();
			this.directory = directory;
			this.moderator = moderator.Trim().ToLowerInvariant();
			this.description = description;
			
			Load();
		}

		/// <summary>
		/// The name is already trimmed, so this equals the static GetHashKey(name): " Sales " gives
		/// "SALES" either way.
		/// </summary>
		public string GetHashKey()
		{
			return name.ToUpperInvariant();
		}

		/// <summary>
		/// Filled in by Load. Until then the subscriber methods would work on an empty path, so
		/// Load must stay in the constructor.
		/// </summary>
		private string subscribedFilePath = "";
		private string digestSubscribedFilePath = "";

		/// <summary>
		/// dataSetLockObj serializes list.xml reads and writes. The other two locks each guard one
		/// subscriber file, so regular and digest files can be used at the same time.
		/// </summary>
		private object dataSetLockObj = new object();
		private object subscriberFileLockObj = new object();
		private object digestSubscriberFileLockObj = new object();

		/// <summary>
		/// First recomputes nextSendDate from lastSendDate, which discards any nextSendDate read
		/// from XML, and then chooses by trigger type.
		/// </summary>
		public bool CheckDigestTrigger(long digestSize)
		{
			DateTime now = DateTime.Now;

			try
			{
				DateTime digestSendTime = digestSettings.lastSendDate;
			}
			catch
			{
			}
			UpdateNextSendDate();
			switch (digestSettings.sendTriggerType)
			{
				case DigestSendTriggerType.Manual:
					return false;
				case DigestSendTriggerType.SizeExceeds:
					// The size is compared in whole kilobytes, truncated. With sendTriggerSize
					// 100, a 103424-byte digest gives 101 and triggers, while 102400 bytes gives
					// exactly 100 and does not.
					return digestSettings.sendTriggerSize < (int)(digestSize / 1024);
				default:
					// Reached by every time-based type. Manual and SizeExceeds return earlier, and
					// UpdateNextSendDate sets MaxValue for them, so this comparison could never
					// fire for those two.
					return DateTime.Compare(digestSettings.nextSendDate, DateTime.Now) < 0;
			}
		}

		/// <summary>
		/// Every interval counts from lastSendDate, not from the current time. AddMonths clamps the
		/// day to the target month's length, so a last send on the 31st lands on a shorter month's
		/// last day.
		/// </summary>
		public void UpdateNextSendDate()
		{
			switch (digestSettings.sendTriggerType)
			{
				case DigestSendTriggerType.Biweekly:
					digestSettings.nextSendDate = digestSettings.lastSendDate.AddDays(14);
					break;
				case DigestSendTriggerType.Daily:
					digestSettings.nextSendDate = digestSettings.lastSendDate.AddDays(1);
					break;
				case DigestSendTriggerType.Monthly:
					digestSettings.nextSendDate = digestSettings.lastSendDate.AddMonths(1);
					break;
				case DigestSendTriggerType.UserDefined:
					// For UserDefined, sendTriggerSize is reused as a count of days: a value of 3
					// schedules three days after the last send.
					digestSettings.nextSendDate = digestSettings.lastSendDate.AddDays(
						digestSettings.sendTriggerSize
					);
					break;
				case DigestSendTriggerType.Weekly:
					digestSettings.nextSendDate = digestSettings.lastSendDate.AddDays(7);
					break;
				default:
					digestSettings.nextSendDate = DateTime.MaxValue;
					break;
			}
		}

		/// <summary>
		/// The order of checks decides precedence. The moderator always passes, even if listed in
		/// the kill list. A killed address is refused under every permission. Anyone admits the
		/// rest. An enabled poster list admits an address even under Moderator-only. Moderator-only
		/// then refuses everyone else. Any other permission admits regular or digest subscribers.
		/// </summary>
		public bool CanPost(string address)
		{
			if (address.Trim().ToLowerInvariant() == moderator.Trim().ToLowerInvariant())
				return true;

			if (IsKilled(address))
				return false;

			if (settings.postingPermissions == PostPermissionType.Anyone)
				return true;

			if (settings.enablePosterList && IsPoster(address))
				return true;

			if (settings.postingPermissions == PostPermissionType.Moderator)
				return false;

			if (IsSubscriber(address))
				return true;

			return false;
		}

		/// <summary>
		/// A linear scan over the loaded kill list, trimming and lower-casing each entry on every
		/// call, so the XML entries may be in any case.
		/// </summary>
		private bool IsKilled(string address)
		{
			string curAddress = address.Trim().ToLowerInvariant();

			lock (killList.SyncRoot)
			{
				for (int i = 0; i < killList.Length; i++)
				{
					if (curAddress == killList[i].Trim().ToLowerInvariant())
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Same matching as IsKilled, but over the poster list.
		/// </summary>
		private bool IsPoster(string address)
		{
			string curAddress = address.Trim().ToLowerInvariant();

			lock (posterList.SyncRoot)
			{
				for (int i = 0; i < posterList.Length; i++)
				{
					if (curAddress == posterList[i].Trim().ToLowerInvariant())
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Compares each raw file line with the normalized address, so a match relies on the file
		/// holding trimmed lower-case entries, as the Set and Add methods write them. Any failure,
		/// such as a missing file, yields false.
		/// </summary>
		public bool IsRegularSubscriber(string address)
		{
			string curAddress = address.Trim().ToLowerInvariant();
			bool isSubscriber = false;
			
			try
			{
				string line;
		
				lock (subscriberFileLockObj)
				{
					using (StreamReader reader = new StreamReader(this.subscribedFilePath, Encoding.Default))
					{
						line = reader.ReadLine();

						while (line != null)
						{
							// Stops at the first match, so duplicate lines in the file cost
							// nothing extra.
							if (line == curAddress)
							{
								isSubscriber = true;
								break;
							}

							line = reader.ReadLine();
						}
					}
				}
			}
			catch
			{
				return false;
			}
			
			return isSubscriber;
		}

		/// <summary>
		/// Same scan as IsRegularSubscriber, but over the digest file under the digest lock.
		/// </summary>
		public bool IsDigestSubscriber(string address)
		{
			string curAddress = address.Trim().ToLowerInvariant();
			bool isSubscriber = false;
			
			try
			{
				string line;
		
				lock (digestSubscriberFileLockObj)
				{
					using (StreamReader reader = new StreamReader(this.digestSubscribedFilePath, Encoding.Default))
					{
						line = reader.ReadLine();

						while (line != null)
						{
							if (line == curAddress)
							{
								isSubscriber = true;
								break;
							}

							line = reader.ReadLine();
						}
					}
				}
			}
			catch
			{
				return false;
			}
			
			return isSubscriber;
		}

		public bool IsSubscriber(string address)
		{
			// Short-circuits, so the digest file is read only when the address is not a regular
			// subscriber.
			return IsRegularSubscriber(address) || IsDigestSubscriber(address);
		}

		/// <summary>
		/// Overwrites the whole file. An unknown file type throws from GetFilePath before any file
		/// is opened.
		/// </summary>
		public void SetFileText(ListFileType listFileType, string text)
		{
			using (StreamWriter streamWriter = new StreamWriter(GetFilePath(listFileType), false, Encoding.Default))
			{
				streamWriter.Write(text);
			}
		}

		/// <summary>
		/// A missing file reads as an empty string, so callers need not create these text files in
		/// advance.
		/// </summary>
		public string GetFileText(ListFileType listFileType)
		{
			string text = "";

			string filePath = GetFilePath(listFileType);

			if (!File.Exists(filePath))
			{
				return "";
			}

			using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
			{
				text = streamReader.ReadToEnd();
			}

			return text;
		}

		/// <summary>
		/// Maps each type to a fixed file name inside the list directory. Any value without a case
		/// throws.
		/// </summary>
		public string GetFilePath(ListFileType listFileType)
		{
			switch (listFileType)
			{
				case ListFileType.DigestFooter:
					return Path.Combine(directory, "digestFooter.txt");
				case ListFileType.DigestHeader:
					return Path.Combine(directory, "digestHeader.txt");
				case ListFileType.DigestSeparator:
					return Path.Combine(directory, "digestSeparator.txt");
				case ListFileType.Footer:
					return Path.Combine(directory, "footer.txt");
				case ListFileType.Header:
					return Path.Combine(directory, "header.txt");
				case ListFileType.HelpResponse:
					return Path.Combine(directory, "helpResponse.txt");
				case ListFileType.SubscribeResponse:
					return Path.Combine(directory, "subscribeResponse.txt");
				default:
					throw new Exception(string.Format("Invalid mailing list file type: {0}.", listFileType.ToString()));
			}
		}

		/// <summary>
		/// Streams the regular subscribers to the callback in batches. With countPerFeed 3 the
		/// buffer is raised to 10, and 25 lines produce calls of 10, 10 and 5 and a return of 25.
		/// </summary>
		public int FeedSubscribers(ListSubcriberFeederDelegate feedFunction, int countPerFeed)
		{
			int totalSubscribers = 0;
			int i = 0;
			string line = "";
			// Batches are never smaller than 10 entries, whatever countPerFeed asks for.
			string[] subscribersToFeed = new string[(countPerFeed < 10) ? 10 : countPerFeed];
			
			// A missing file still produces one call with an empty array, so the callback is
			// always invoked at least once.
			if (!File.Exists(subscribedFilePath))
			{
				feedFunction(new string[0]);
				return 0;
			}

			// The callback runs while this lock is held, so other threads' subscriber-file
			// operations wait until every batch has been fed.
			lock (subscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(subscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						// A full buffer is handed over only once another line exists. With exactly
						// 20 lines, the second batch of 10 therefore goes out through the trimmed
						// copy below.
						if (i >= subscribersToFeed.Length)
						{
							// The same array instance is passed for every full batch and is
							// overwritten afterwards, so the callback must copy anything it keeps.
							feedFunction(subscribersToFeed);
							totalSubscribers += subscribersToFeed.Length;
							i = 0;
						}

						subscribersToFeed[i++] = line;
						line = reader.ReadLine();
					}

					// The final call gets a right-sized copy. It is empty when the file exists but
					// has no lines.
					string[] lastSubscribersToFeed = new string[i];
					for (int j = 0; j < lastSubscribersToFeed.Length; j++)
					{
						lastSubscribersToFeed[j] = subscribersToFeed[j];
					}

					feedFunction(lastSubscribersToFeed);
					totalSubscribers += lastSubscribersToFeed.Length;
				}
			}

			return totalSubscribers;
		}

		/// <summary>
		/// Returns the lines exactly as stored, in file order. A missing file gives an empty array.
		/// </summary>
		public string[] GetSubscribers()
		{
			string line;
			ArrayList subscribers = new ArrayList();

			if (!File.Exists(subscribedFilePath))
			{
				return new string[0];
			}

			lock (subscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						subscribers.Add(line);
						line = reader.ReadLine();
					}
				}
			}

			return (string[])subscribers.ToArray(typeof(string));
		}

		/// <summary>
		/// Replaces the regular file with the given addresses, trimmed and lower-cased, skipping
		/// empty strings. It then drops those addresses from the digest file, which may normalize
		/// the caller's array in place.
		/// </summary>
		public void SetSubscribers(string[] subscribers)
		{
			lock (subscriberFileLockObj)
			{
				using (StreamWriter writer = new StreamWriter(this.subscribedFilePath, false, Encoding.Default))
				{
					for (int j = 0; j < subscribers.Length; j++)
					{
						if (subscribers[j].Length != 0)
							writer.WriteLine(subscribers[j].Trim().ToLowerInvariant());
					}
				}
			}

			RemoveDigestSubscribers(subscribers);
		}

		/// <summary>
		/// Appends only addresses not already in the regular file, then removes the given addresses
		/// from the digest file. The caller's array is modified: entries are normalized, and those
		/// already present are blanked.
		/// </summary>
		public void AddSubscribers(string[] newSubscribers)
		{
			string line = "";

			// Does this file exist?  Create it otherwise.
			if (!File.Exists(subscribedFilePath))
			{
				// With no file yet, this becomes a full write, which also creates the file.
				SetSubscribers(newSubscribers);
				return;
			}

			bool first = true;
			
			lock (subscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						for (int i=0; i < newSubscribers.Length; i++)
						{
							// Normalization happens while checking the first file line. If the
							// file exists but is empty, this never runs, and the write loop
							// normalizes instead.
							if (first) { newSubscribers[i] = newSubscribers[i].Trim().ToLowerInvariant(); }
							if (line == newSubscribers[i])
							{
								// Blanked entries are skipped when appending. Duplicates within
								// the input itself are not collapsed, so each copy is appended.
								newSubscribers[i] = "";
							}
						}

						first = false;
						line = reader.ReadLine();
					}
				}
				
				// Opened in append mode after the reader is closed, but still inside the lock, so
				// no other writer can slip in between the check and the append.
				using (StreamWriter writer = new StreamWriter(this.subscribedFilePath, true, Encoding.Default))
				{
					for (int i=0; i < newSubscribers.Length; i++)
					{
						string subscriber = newSubscribers[i].Trim().ToLowerInvariant();
						if (subscriber.Length != 0) 
							writer.WriteLine(subscriber);
					}
				}
			}

			RemoveDigestSubscribers(newSubscribers);
		}

		/// <summary>
		/// Makes two passes over the regular file under one lock. The first collects which
		/// requested addresses are actually present; the second rewrites the file without them.
		/// Nothing is rewritten when none are present or the file is missing. Unlike the add and
		/// set methods, this does not touch the digest file.
		/// </summary>
		public void RemoveSubscribers(string[] subscribers)
		{
			ArrayList updatedSubscribersArray = new ArrayList();
			ArrayList actualSubscribers = new ArrayList();
			string[] actualSubs;
			string line = "";
			bool first = true;
			bool foundMatch = false;
	
			// Does this file exist?  return otherwise.
			if (!File.Exists(subscribedFilePath))
			{
				return;
			}

			lock (subscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						for (int i = 0; i < subscribers.Length; i++)
						{
							if (first) { subscribers[i] = subscribers[i].Trim().ToLowerInvariant(); }
							if (line == subscribers[i])
							{
								actualSubscribers.Add(subscribers[i]);
								// On the first line every address still has to be normalized.
								if (!first) { break; }
							}
						}

						first = false;
						line = reader.ReadLine();
					}

					if (actualSubscribers.Count == 0)
					{
						// Returning here leaves the using and lock blocks, so the file is left
						// untouched.
						return;
					}
				
					actualSubs = (string[])actualSubscribers.ToArray(typeof(string));

					// Rewinds for the second pass. The buffered data must be discarded, or the
					// reader would continue from text already read ahead.
					reader.BaseStream.Seek(0,SeekOrigin.Begin);
					reader.DiscardBufferedData();
					// If the next character is U+FEFF it is consumed, so a byte order mark is not
					// read as part of the first address and that address can still be removed.
					if (reader.Peek() == 0xFEFF) reader.Read();
					
					line = reader.ReadLine();
					while (line != null)
					{
						foundMatch = true;
						for (int i = 0; i < actualSubs.Length; i++)
						{
							if (line == actualSubs[i])
							{
								foundMatch = false;
								break;
							}
						}

						if (foundMatch == true)
						{
							updatedSubscribersArray.Add(line);
						}
						line = reader.ReadLine();
					}
				}

				// Rewrites the file from the kept lines, also dropping blank lines that were in
				// it.
				using (StreamWriter writer = new StreamWriter(this.subscribedFilePath, false, Encoding.Default))
				{
					for (int i=0; i < updatedSubscribersArray.Count; i++)
					{
						line = (string)updatedSubscribersArray[i];
						if (line.Length != 0)
							writer.WriteLine(line);
					}
				}
			}
		}


		/// <summary>
		/// Mirrors FeedSubscribers over the digest file and its lock, with the same minimum batch
		/// size, the same reused buffer and the same guaranteed final call.
		/// </summary>
		public int FeedDigestSubscribers(ListSubcriberFeederDelegate feedFunction, int countPerFeed)
		{
			int totalSubscribers = 0;
			int i = 0;
			string line = "";
			string[] subscribersToFeed = new string[(countPerFeed < 10) ? 10 : countPerFeed];
			
			if (!File.Exists(digestSubscribedFilePath))
			{
				feedFunction(new string[0]);
				return 0;
			}

			lock (digestSubscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(digestSubscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						if (i >= subscribersToFeed.Length)
						{
							feedFunction(subscribersToFeed);
							totalSubscribers += subscribersToFeed.Length;
							i = 0;
						}

						subscribersToFeed[i++] = line;
						line = reader.ReadLine();
					}

					string[] lastSubscribersToFeed = new string[i];
					for (int j = 0; j < lastSubscribersToFeed.Length; j++)
					{
						lastSubscribersToFeed[j] = subscribersToFeed[j];
					}

					feedFunction(lastSubscribersToFeed);
					totalSubscribers += lastSubscribersToFeed.Length;
				}
			}

			return totalSubscribers;
		}

		/// <summary>
		/// Reads every digest file line as stored. A missing file gives an empty array.
		/// </summary>
		public string[] GetDigestSubscribers()
		{
			string line;
			ArrayList subscribers = new ArrayList();

			if (!File.Exists(digestSubscribedFilePath))
			{
				return new string[0];
			}

			lock (digestSubscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(digestSubscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						subscribers.Add(line);
						line = reader.ReadLine();
					}
				}
			}

			return (string[])subscribers.ToArray(typeof(string));
		}

		/// <summary>
		/// Replaces the digest file, then removes the same addresses from the regular file, so
		/// setting an address here moves it out of regular delivery.
		/// </summary>
		public void SetDigestSubscribers(string[] subscribers)
		{
			lock (digestSubscriberFileLockObj)
			{
				using (StreamWriter writer = new StreamWriter(digestSubscribedFilePath, false, Encoding.Default))
				{
					for (int j = 0; j < subscribers.Length; j++)
					{
						if (subscribers[j].Length != 0)
							writer.WriteLine(subscribers[j].Trim().ToLowerInvariant());
					}
				}
			}

			RemoveSubscribers(subscribers);
		}

		/// <summary>
		/// Mirrors AddSubscribers for the digest file, including the in-place changes to the
		/// caller's array. It finishes by removing the addresses from the regular file.
		/// </summary>
		public void AddDigestSubscribers(string[] newDigestSubscribers)
		{
			string line = "";

			// Does this file exist?  Create it otherwise.
			if (!File.Exists(digestSubscribedFilePath))
			{
				SetDigestSubscribers(newDigestSubscribers);
				return;
			}

			bool first = true;
			
			lock (digestSubscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(digestSubscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						for (int i = 0; i < newDigestSubscribers.Length; i++)
						{
							if (first) { newDigestSubscribers[i] = newDigestSubscribers[i].Trim().ToLowerInvariant(); }
							if (line == newDigestSubscribers[i])
							{
								newDigestSubscribers[i] = "";
							}
						}

						first = false;
						line = reader.ReadLine();
					}
				}
				
				using (StreamWriter writer = new StreamWriter(digestSubscribedFilePath, true, Encoding.Default))
				{
					for (int i = 0; i < newDigestSubscribers.Length; i++)
					{
						string subscriber = newDigestSubscribers[i].Trim().ToLowerInvariant();
						if (subscriber.Length != 0) 
							writer.WriteLine(subscriber);
					}
				}
			}

			RemoveSubscribers(newDigestSubscribers);
		}

		/// <summary>
		/// Mirrors RemoveSubscribers for the digest file: two passes, the byte order mark skipped
		/// on the second, and no rewrite when nothing matches.
		/// </summary>
		public void RemoveDigestSubscribers(string[] subscribers)
		{
			ArrayList updatedSubscribersArray = new ArrayList();
			ArrayList actualSubscribers = new ArrayList();
			string[] actualSubs;
			string line = "";
			bool first = true;
			bool foundMatch = false;
	
			// Does this file exist?  return otherwise.
			if (!File.Exists(digestSubscribedFilePath))
			{
				return;
			}

			lock (digestSubscriberFileLockObj)
			{
				using (StreamReader reader = new StreamReader(digestSubscribedFilePath, Encoding.Default))
				{
					line = reader.ReadLine();
					while (line != null)
					{
						for (int i = 0; i < subscribers.Length; i++)
						{
							if (first) { subscribers[i] = subscribers[i].Trim().ToLowerInvariant(); }
							if (line == subscribers[i])
							{
								actualSubscribers.Add(subscribers[i]);
								// On the first line every address still has to be normalized.
								if (!first) { break; }
							}
						}

						first = false;
						line = reader.ReadLine();
					}

					if (actualSubscribers.Count == 0)
					{
						return;
					}
				
					actualSubs = (string[])actualSubscribers.ToArray(typeof(string));

					reader.BaseStream.Seek(0,SeekOrigin.Begin);
					reader.DiscardBufferedData();
					if (reader.Peek() == 0xFEFF) reader.Read();
					
					line = reader.ReadLine();
					while (line != null)
					{
						foundMatch = true;
						for (int i = 0; i < actualSubs.Length; i++)
						{
							if (line == actualSubs[i])
							{
								foundMatch = false;
								break;
							}
						}

						if (foundMatch == true)
						{
							updatedSubscribersArray.Add(line);
						}
						line = reader.ReadLine();
					}
				}

				using (StreamWriter writer = new StreamWriter(digestSubscribedFilePath, false, Encoding.Default))
				{
					for (int i = 0; i < updatedSubscribersArray.Count; i++)
					{
						line = (string)updatedSubscribersArray[i];
						if (line.Length != 0) { writer.WriteLine(line); }
					}
				}
			}
		}


		/// <summary>
		/// The subscriber paths are set before list.xml is parsed, so they are valid even when
		/// parsing fails.
		/// </summary>
		private void Load()
		{
			subscribedFilePath = Path.Combine(directory, "subscribers.txt");
			digestSubscribedFilePath = Path.Combine(directory, "digestSubscribers.txt");

			string lastEtag = "";
			string filePath;
			ArrayList killArray, postArray;
		
			lock (dataSetLockObj)
			{
				filePath = Path.Combine(directory, "list.xml");
				
				killArray = new ArrayList();
				postArray = new ArrayList();
				
				XmlTextReader reader = new XmlTextReader(filePath);
				// With no resolver, external DTDs or entities referenced by the document are not
				// fetched.
				reader.XmlResolver = null;
				
				try
				{
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								// Section names are matched case-insensitively. Each section
								// handler reads up to its own end tag, so this loop resumes after
								// the section.
								lastEtag = reader.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
								switch (lastEtag)
								{
									case "listinfo":
										Load_ListInfo(reader);
										break;

									case "listoptions":
										Load_ListOptions(reader);
										break;

									case "digestoptions":
										Load_DigestOptions(reader);
										break;

									case "killlist":
										Load_KillList(reader, killArray);
										break;

									case "postlist":
										Load_PostList(reader, postArray);
										break;
								}
								break;
						}
					}
				}
				catch
				{
				}
				finally
				{
					reader.Close();
				}
				// Save writes each address in its own KillList or PostList element, and every such
				// element appends to the same array, so all of them accumulate here.
				killList = (string[])killArray.ToArray(typeof(string));
				posterList = (string[])postArray.ToArray(typeof(string));

			}
		}
		
		/// <summary>
		/// Remembers the most recent start tag and assigns the following text to it. An element
		/// with no text produces no Text node and leaves the field unchanged.
		/// </summary>
		public void Load_ListInfo(XmlTextReader reader)
		{
			string lastEtag = "";
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						lastEtag = reader.Name;
						break;

					case XmlNodeType.Text:
						switch (lastEtag.ToLower(System.Globalization.CultureInfo.InvariantCulture))
						{
							case "description":
								description = reader.Value;
								break;

							case "moderator":
								// Stored raw, without the trimming and lower-casing the
								// constructor applies.
								moderator = reader.Value;
								break;
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name.ToLowerInvariant() == "listinfo")
						{
							return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Same last-start-tag scheme as Load_ListInfo. Unknown tags are ignored, and reading stops
		/// at the ListOptions end tag.
		/// </summary>
		public void Load_ListOptions(XmlTextReader reader)
		{
			string lastEtag = "";

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						lastEtag = reader.Name;
						break;

					case XmlNodeType.Text:
						switch (lastEtag.ToLower(System.Globalization.CultureInfo.InvariantCulture))
						{
							case "postingpermissions":
								settings.postingPermissions = GetPostPermissionType(reader.Value);
								break;

							case "replytolist":
								settings.replyToList = StringToBool(reader.Value);
								break;

							case "disablelistcommand":
								settings.disableListCommand = StringToBool(reader.Value);
								break;

							case "disablesubscriptions":
								settings.disableSubscriptions = StringToBool(reader.Value);
								break;

							case "enabledigest":
								settings.enableDigest = StringToBool(reader.Value);
								break;

							case "enableposterlist":
								settings.enablePosterList = StringToBool(reader.Value);
								break;

							case "prependsubject":
								settings.prependSubject = StringToBool(reader.Value);
								break;

							case "subject":
								settings.subject = reader.Value;
								break;

							case "requirepassword":
								settings.requirePassword = StringToBool(reader.Value);
								break;

							case "password":
								settings.password = reader.Value;
								break;

							case "useheader":
								settings.useHeader = StringToBool(reader.Value);
								break;

							case "usetrailer":
								settings.useTrailer = StringToBool(reader.Value);
								break;

							case "allowunsubscribeviasubject":
								settings.allowUnsubscribeViaSubject = StringToBool(reader.Value);
								break;

							case "maxmessagesize":
							{
								try
								{
									// If int.Parse fails here, the previous value is kept. The
									// TryParse cases below instead reset their field to 0 or false
									// on bad text.
									settings.maxMessageSize = int.Parse(reader.Value);
								}
								catch { }
								break;
							}
							case "recipientspermessage":
							{
								try
								{
									settings.recipientsPerMessage = int.Parse(reader.Value);
								}
								catch { }
								break;
							}							
							case "maxmessagessentperhourenabled":
								bool.TryParse(reader.Value, out settings.maxMessagesSentPerHourEnabled);
								break;

							case "maxmessagessentperhour":
							{
								int.TryParse(reader.Value, out settings.maxMessagesSentPerHour);
								break;
							}
							case "maxsmtpoutbandwidthperhourenabled":
								bool.TryParse(reader.Value, out settings.maxSmtpOutBandwidthPerHourEnabled);
								break;

							case "maxsmtpoutbandwidthperhour":
							{
								int.TryParse(reader.Value, out settings.maxSmtpOutBandwidthPerHour);
								break;
							}
							case "disabled":
								settings.disabled = StringToBool(reader.Value);
								break;

							case "sendsubscribeemail":
							// Both spellings of the tag are accepted and set the same flag.
							case "sendsubcribeemail":
								settings.sendSubscribeEmail = this.StringToBool(reader.Value);
								break;

							case "sendunsubscribeemail":
								settings.sendUnsubscribeEmail = this.StringToBool(reader.Value);
								break;
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name.ToLowerInvariant() == "listoptions")
						{
							return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Parses the digest section. Tags such as subject, useheader and usetrailer repeat names
		/// from ListOptions, but go to digestSettings because each section has its own handler.
		/// </summary>
		public void Load_DigestOptions(XmlTextReader reader)
		{
			string lastEtag = "";
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						lastEtag = reader.Name;
						break;

					case XmlNodeType.Text:
						switch (lastEtag.ToLower(System.Globalization.CultureInfo.InvariantCulture))
						{
							case "mailbox":
								digestSettings.mailbox = reader.Value;
								break;

							case "subject":
								digestSettings.subject = reader.Value;
								break;

							case "stripnontextattachments":
								digestSettings.stripNonTextAttachments = StringToBool(reader.Value);
								break;

							case "useseparator":
								digestSettings.useSeparator = StringToBool(reader.Value);
								break;

							case "useheader":
								digestSettings.useHeader = StringToBool(reader.Value);
								break;

							case "usetrailer":
								digestSettings.useTrailer = StringToBool(reader.Value);
								break;

							case "sendtriggertype":
								digestSettings.sendTriggerType = GetTriggerType(reader.Value);
								break;

							case "sendtype":
								digestSettings.sendType = GetSendType(reader.Value);
								break;

							case "sendtriggersize":
							{
								try
								{
									digestSettings.sendTriggerSize = int.Parse(reader.Value);
								}
								catch { }
								break;
							}
							case "lastsenddate":
							{
								try
								{
									// DateTime.Parse uses the current culture, like the ToString
									// in WriteDigestOptions, so a saved date reads back reliably
									// only under the same culture.
									digestSettings.lastSendDate = DateTime.Parse(reader.Value);
								}
								catch { }
								break;
							}
							case "nextsenddate":
							{
								try
								{
									digestSettings.nextSendDate = DateTime.Parse(reader.Value);
								}
								catch { }
								break;
							}
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name.ToLowerInvariant() == "digestoptions")
						{
							return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Collects the text of every address element until the KillList end tag. Entries are kept
		/// raw; IsKilled normalizes them when comparing.
		/// </summary>
		public void Load_KillList(XmlTextReader reader, ArrayList killArray)
		{
			string lastEtag = "";
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						lastEtag = reader.Name;
						break;

					case XmlNodeType.Text:
						switch (lastEtag.ToLower(System.Globalization.CultureInfo.InvariantCulture))
						{
							case "address":
								killArray.Add(reader.Value);
								break;
						}
						break;
					case XmlNodeType.EndElement:
						if (reader.Name.ToLowerInvariant() == "killlist")
						{							
							return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Same as Load_KillList, but for the poster list, ending at the PostList end tag.
		/// </summary>
		public void Load_PostList(XmlTextReader reader, ArrayList postArray)
		{
			string lastEtag = "";
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						lastEtag = reader.Name;
						break;

					case XmlNodeType.Text:
						switch (lastEtag.ToLower(System.Globalization.CultureInfo.InvariantCulture))
						{
							case "address":
								postArray.Add(reader.Value);
								break;
						}
						break;
					case XmlNodeType.EndElement:
						if (reader.Name.ToLowerInvariant() == "postlist")
						{
							return;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Builds the whole document in list_temp.xml under the data lock, then passes the
		/// temporary, backup and final paths to DataManager.CommitTempFile. The section order here
		/// does not matter to Load.
		/// </summary>
		public void Save()
		{
			string tempFile = Path.Combine(directory, "list_temp.xml");
			string filePath = Path.Combine(directory, "list.xml");
			string backupPath = Path.Combine(directory, "list_bak.xml");

			lock (dataSetLockObj)
			{
				// Written as UTF-8, which XmlTextReader detects from the declaration when Load
				// reads it back.
				XmlTextWriter writer =  new XmlTextWriter(tempFile, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("List");

				WriteListInfo(writer);
				WriteListOptions(writer);
				WriteDigestOptions(writer);
				WritePostList(writer);
				WriteKillList(writer);

				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
				writer = null;

				DataManager.CommitTempFile(tempFile, backupPath, filePath);
			}
		}

		public void WriteListInfo(XmlTextWriter writer)
		{
			writer.WriteStartElement("ListInfo");

			writer.WriteElementString("description", description);
			// Writes the moderator as currently held, so the raw XML value survives a load-save
			// round trip.
			writer.WriteElementString("moderator", moderator);

			writer.WriteEndElement();
		}

		public void WriteListOptions(XmlTextWriter writer)
		{
			writer.WriteStartElement("ListOptions");

			// Booleans are written as "True" or "False" and enums by name. StringToBool and
			// GetPostPermissionType lower-case these on load, so the values round-trip.
			writer.WriteElementString("postingPermissions", settings.postingPermissions.ToString());
			writer.WriteElementString("replyToList", this.settings.replyToList.ToString());
			writer.WriteElementString("disableListCommand", this.settings.disableListCommand.ToString());
			writer.WriteElementString("disableSubscriptions", this.settings.disableSubscriptions.ToString());
			writer.WriteElementString("enableDigest", this.settings.enableDigest.ToString());
			writer.WriteElementString("enablePosterList", this.settings.enablePosterList.ToString());
			writer.WriteElementString("prependSubject", this.settings.prependSubject.ToString());
			writer.WriteElementString("subject", this.settings.subject);
			writer.WriteElementString("requirePassword", this.settings.requirePassword.ToString());
			writer.WriteElementString("password", this.settings.password);
			writer.WriteElementString("useHeader", this.settings.useHeader.ToString());
			writer.WriteElementString("useTrailer", this.settings.useTrailer.ToString());
			writer.WriteElementString("allowUnsubscribeViaSubject", this.settings.allowUnsubscribeViaSubject.ToString());
			writer.WriteElementString("maxMessageSize", this.settings.maxMessageSize.ToString());
			writer.WriteElementString("recipientsPerMessage", this.settings.recipientsPerMessage.ToString());
			writer.WriteElementString("maxMessagesSentPerHourEnabled", this.settings.maxMessagesSentPerHourEnabled.ToString());
			writer.WriteElementString("maxMessagesSentPerHour", this.settings.maxMessagesSentPerHour.ToString());
			writer.WriteElementString("maxSmtpOutBandwidthPerHourEnabled", this.settings.maxSmtpOutBandwidthPerHourEnabled.ToString());
			writer.WriteElementString("maxSmtpOutBandwidthPerHour", this.settings.maxSmtpOutBandwidthPerHour.ToString());
			writer.WriteElementString("disabled", this.settings.disabled.ToString());
			writer.WriteElementString("sendSubscribeEmail", this.settings.sendSubscribeEmail.ToString());
			writer.WriteElementString("sendUnsubscribeEmail", this.settings.sendUnsubscribeEmail.ToString());

			writer.WriteEndElement();
		}

		public void WriteDigestOptions(XmlTextWriter writer)
		{
			writer.WriteStartElement("DigestOptions");

			writer.WriteElementString("mailbox", digestSettings.mailbox);
			writer.WriteElementString("subject", digestSettings.subject);
			writer.WriteElementString("stripNonTextAttachments", digestSettings.stripNonTextAttachments.ToString());
			writer.WriteElementString("useSeparator", digestSettings.useSeparator.ToString());
			writer.WriteElementString("useHeader", digestSettings.useHeader.ToString());
			writer.WriteElementString("useTrailer", digestSettings.useTrailer.ToString());
			// The enum name, for example "SizeExceeds", lower-cases to a label GetTriggerType
			// recognizes.
			writer.WriteElementString("sendTriggerType", digestSettings.sendTriggerType.ToString());
			writer.WriteElementString("sendType", digestSettings.sendType.ToString());
			writer.WriteElementString("sendTriggerSize", digestSettings.sendTriggerSize.ToString());
			writer.WriteElementString("lastSendDate", digestSettings.lastSendDate.ToString());
			writer.WriteElementString("nextSendDate", digestSettings.nextSendDate.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one PostList wrapper per address. An empty list writes nothing, which Load reads
		/// back as an empty array.
		/// </summary>
		public void WritePostList(XmlTextWriter writer)
		{
			foreach (string address in posterList)
			{
				writer.WriteStartElement("PostList");
				writer.WriteElementString("address", address);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes one KillList wrapper per address, mirroring WritePostList.
		/// </summary>
		public void WriteKillList(XmlTextWriter writer)
		{
			foreach (string address in killList)
			{
				writer.WriteStartElement("KillList");
				writer.WriteElementString("address", address);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Any unrecognized text, including an empty element value, falls back to Weekly.
		/// </summary>
		private DigestSendTriggerType GetTriggerType(string triggerStr)
		{
			switch (triggerStr.ToLowerInvariant())
			{
				case "biweekly":
					return DigestSendTriggerType.Biweekly;
				case "daily":
					return DigestSendTriggerType.Daily;
				case "manual":
					return DigestSendTriggerType.Manual;
				case "monthly":
					return DigestSendTriggerType.Monthly;
				case "sizeexceeds":
					return DigestSendTriggerType.SizeExceeds;
				case "userdefined":
					return DigestSendTriggerType.UserDefined;
				case "weekly":
					return DigestSendTriggerType.Weekly;
				default:
					return DigestSendTriggerType.Weekly;
			}
		}

		/// <summary>
		/// Any unrecognized text falls back to Both. The HTML enum name lower-cases to "html", so
		/// it round-trips.
		/// </summary>
		private DigestSendType GetSendType(string triggerStr)
		{
			switch (triggerStr.ToLowerInvariant())
			{
				case "both":
					return DigestSendType.Both;
				case "html":
					return DigestSendType.HTML;
				case "plaintext":
					return DigestSendType.PlainText;
			}
			return DigestSendType.Both;
		}


		/// <summary>
		/// Only "true", in any letter case, gives true. Values like "1" or "yes" read as false.
		/// </summary>
		private bool StringToBool(string boolStr)
		{
			switch (boolStr.ToLowerInvariant())
			{
				case "true":
					return true;
			}
			return false;
		}


		/// <summary>
		/// Unknown text falls back to Moderator, the setting under which CanPost admits only the
		/// moderator and, when enabled, poster-list addresses.
		/// </summary>
		private PostPermissionType GetPostPermissionType(string permissionStr)
		{
			switch (permissionStr.ToLowerInvariant())
			{
				case "anyone":
					return PostPermissionType.Anyone;
				case "subscribers":
					return PostPermissionType.Subscribers;
				case "moderator":
					return PostPermissionType.Moderator;
			}
			return PostPermissionType.Moderator;
		}

		private string StripDomain(string email)
		{
			int atPosition = email.LastIndexOf('@');
			if (atPosition != -1) { return email.Substring(atPosition + 1); }
			return email;
		}

		/// <summary>
		/// Trims before upper-casing so raw names match the key of a constructed list.
		/// </summary>
		public static string GetHashKey(string listName)
		{
			return listName.Trim().ToUpperInvariant();
		}


		/// <summary>
		/// Creates the directory when it is missing and sets up Inbox and Digest mailboxes for
		/// name@domainName. It then constructs and saves the list. Any exception returns false;
		/// list stays null unless the failure came from list.Save, in which case it already holds
		/// the new list.
		/// </summary>
		public static bool Create(string directory, string name, string domainName, string moderator, string description, out List list)
		{
			list = null;
			string address = string.Format("{0}@{1}", name, domainName);

			try
			{
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				MailboxManager mailbox = new MailboxManager(address, directory);
				mailbox.Rebuild();

				// Create standard folders here.
				mailbox.CreateMailbox("Inbox");
				mailbox.CreateMailbox("Digest");

				mailbox.Save();

				// If list.xml already exists in the directory, the constructor's Load replaces the
				// given moderator and description with the stored ones before this Save.
				list = new List(directory, name, moderator, description);
				list.Save();
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}

/*
 * Greylists mail by the triple of sender IP, return path and recipient, keeping one entry per
 * triple in a dictionary guarded by a single lock. IsBlocked creates an entry the first time a
 * triple is seen and reports a block while that entry's block expiration lies ahead.
 * MessageAccepted then counts a pass and extends the record's life. An entry expires once its pass
 * window ends with no pass, or once its record expiration passes; IsBlocked, Clean and Write all
 * apply that same test. Write and Load persist the entries to a binary file, and Load also reads
 * an older layout.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Text;
using EvbeDex;
using EvbeDex.Common;
using EvbeDex.Events;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Grey List Manager
	/// </summary>
	public class GreyListManager
	{
		public static int blockPeriodInMinutes = 60;

		public static int passedMessageExpirationInMinutes = 60 * 4;

		/// <summary>
		/// Applied with AddDays, so an entry is kept this many days after it is created or after
		/// its latest accepted message.
		/// </summary>
		public static int recordExpirationInDays = 36;

		/// <summary>
		/// Keyed by GreyListEntry.GetHashKey of the sender IP, return path and recipient triple.
		/// </summary>
		Dictionary<long, GreyListEntry> greyListDict = new Dictionary<long, GreyListEntry>();

		/// <summary>
		/// Guards greyListDict across concurrent callers.
		/// </summary>
		object greyListDictLockObj = new object();

		/// <summary>
		/// Returns true while the triple's block lasts, with the remaining wait in timeLeft;
		/// otherwise it returns false with timeLeft zero. A new triple, or one whose entry has
		/// expired, gets a fresh entry whose block expiration comes from the GreyListEntry
		/// constructor. Example: if the block expiration is 10:30 and the call comes at 10:05, the
		/// result is true with timeLeft of 25 minutes.
		/// </summary>
		public bool IsBlocked(string sendersIP, string returnPath, string recipientAddress, out TimeSpan timeLeft)
		{
			lock (greyListDictLockObj)
			{
				long hashCode = GreyListEntry.GetHashKey(sendersIP, returnPath, recipientAddress);
				DateTime now = DateTime.Now;

				GreyListEntry entry = null;
				if (greyListDict.ContainsKey(hashCode))
				{
					entry = greyListDict[hashCode];

					// remove expired records
					if ((now > entry.passedMessageExpirationDate && entry.passCount == 0)
					    || now > entry.recordExpirationDate)
					{
						greyListDict.Remove(hashCode);
						entry = null;
					}
				}

				if (entry == null)
				{
					entry = new GreyListEntry(sendersIP, returnPath, recipientAddress);
					// MessageAccepted later pushes this date further out each time a message
					// passes.
					entry.recordExpirationDate = now.AddDays(recordExpirationInDays);
					greyListDict[hashCode] = entry;
				}

				// The out parameter must be assigned on every return path, so it is set to zero
				// before the block check.
				timeLeft = new TimeSpan(0);

				if (now < entry.blockExpirationDate)
				{
					// message should be blocked
					timeLeft = entry.blockExpirationDate.Subtract(now);

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only updates an entry that already exists, so a triple never seen by IsBlocked is
		/// ignored. A positive passCount keeps the entry alive past its pass window, and the record
		/// lifetime restarts at recordExpirationInDays from now.
		/// </summary>
		public void MessageAccepted(string sendersIP, string returnPath, string recipientAddress)
		{
			lock (greyListDictLockObj)
			{
				long hashCode = GreyListEntry.GetHashKey(sendersIP, returnPath, recipientAddress);

				GreyListEntry entry = null;
				if (greyListDict.ContainsKey(hashCode))
				{
					entry = greyListDict[hashCode];
					entry.recordExpirationDate = DateTime.Now.AddDays(recordExpirationInDays);
					entry.passCount++;
				}
			}
		}

		/// <summary>
		/// Removes expired entries
		/// </summary>
		public void Clean()
		{
			lock (greyListDictLockObj)
			{
				// Expired entries are gathered first and removed afterward, because removing from
				// a Dictionary while enumerating its Values throws.
				List<GreyListEntry> expiredList = new List<GreyListEntry>();

				foreach (GreyListEntry entry in greyListDict.Values)
				{
					if ((DateTime.Now > entry.passedMessageExpirationDate && entry.passCount == 0)
					    || DateTime.Now > entry.recordExpirationDate)
					{
						expiredList.Add(entry);
					}
				}

				foreach (GreyListEntry entry in expiredList)
				{
					// Removal uses the key the entry computes for itself.
					greyListDict.Remove(entry.GetHashKey());
				}
			}
		}

		/// <summary>
		/// Builds a text report: the entry count, a blank line, then each entry's ToString on its
		/// own line.
		/// </summary>
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("{0} Entries\r\n\r\n", greyListDict.Values.Count);

			foreach (GreyListEntry entry in greyListDict.Values)
			{
				sb.Append(entry.ToString() + "\r\n");
			}

			return sb.ToString();
		}

		public void Write(string filePath)
		{
			lock (greyListDictLockObj)
			{
				// Entries are written to a sibling file with a .tmp extension first, so filePath
				// is replaced only after the whole write completes.
				string tempFilePath = Path.ChangeExtension(filePath, ".tmp");

				List<GreyListEntry> validEntries = new List<GreyListEntry>();
				foreach (GreyListEntry entry in greyListDict.Values)
				{
					bool isValid = true;
					// Expired entries are left out of the file, using the same test that IsBlocked
					// uses.
					if ((DateTime.Now > entry.passedMessageExpirationDate && entry.passCount == 0)
						|| DateTime.Now > entry.recordExpirationDate)
					{
						isValid = false;
					}

					if (isValid)
					{
						validEntries.Add(entry);
					}
				}

				using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(tempFilePath)))
				{
					// The header is -1, a fixed marker, then the entry count. Load reads a leading
					// -1 as the sign of this layout, because in the older layout the first integer
					// was the entry count.
					int maxAccountVersion = -1;
					int validation = 0x76543210;
					writer.Write(maxAccountVersion);
					writer.Write(validation);
					writer.Write(validEntries.Count);

					foreach (GreyListEntry entry in validEntries)
					{
						writer.Write(entry.sendersIP);
						writer.Write(entry.returnPath);
						writer.Write(entry.recipientAddress);
						writer.Write(entry.recordExpirationDate.ToBinary());
						writer.Write(entry.creationDate.ToBinary());
						writer.Write(entry.passCount);
					}
				}

				// File.Move fails when the target exists, so the old file is deleted first.
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}

				File.Move(tempFilePath, filePath);
			}
		}

		/// <summary>
		/// Fills the dictionary from filePath, adding to or overwriting entries already held; a
		/// missing file leaves the dictionary unchanged. Any exception is swallowed, so a truncated
		/// or unreadable file keeps whatever entries were read before the failure.
		/// </summary>
		public void Load(string filePath)
		{
			try
			{
				lock (greyListDictLockObj)
				{
					if (!File.Exists(filePath))
					{
						return;
					}

					using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
					{
						int entryCount = reader.ReadInt32();

						if (entryCount == -1)
						{
							int validation = reader.ReadInt32();

							// With any other marker value, nothing is loaded.
							if (validation == 0x76543210)
							{
								entryCount = reader.ReadInt32();

								for (int idx = 0; idx < entryCount; idx++)
								{
									uint sendersIP = reader.ReadUInt32();
									uint returnPath = reader.ReadUInt32();
									uint recipientAddress = reader.ReadUInt32();
									DateTime recordExpirationDate = DateTime.FromBinary(reader.ReadInt64());
									DateTime creationDate = DateTime.FromBinary(reader.ReadInt64());
									int passCount = reader.ReadInt32();

									GreyListEntry entry = new GreyListEntry(sendersIP, returnPath, recipientAddress);
									entry.recordExpirationDate = recordExpirationDate;
									entry.passCount = passCount;
									entry.creationDate = creationDate;

									greyListDict[entry.GetHashKey()] = entry;
								}
							}
						}
						else
						{
							// Older layout, per entry: three strings, two skipped dates, the
							// record expiration, a skipped integer, and the pass count.
							for (int idx = 0; idx < entryCount; idx++)
							{
								string sendersIP = reader.ReadString();
								string returnPath = reader.ReadString();
								string recipientAddress = reader.ReadString();
								DateTime.FromBinary(reader.ReadInt64());
								DateTime.FromBinary(reader.ReadInt64());
								DateTime recordExpirationDate = DateTime.FromBinary(reader.ReadInt64());
								reader.ReadInt32();
								int passCount = reader.ReadInt32();

								GreyListEntry entry = new GreyListEntry(sendersIP, returnPath, recipientAddress);
								entry.recordExpirationDate = recordExpirationDate;
								entry.passCount = passCount;
								// The older layout supplies no usable creation date, so creation
								// is set to the load time.
								entry.creationDate = DateTime.Now;

								greyListDict[entry.GetHashKey()] = entry;
							}
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}

/*
 * Holds addresses that bypass SMTP authentication in two stores: ranges in a list, and single
 * addresses in a hashtable keyed by the address text. Each store is locked on its own SyncRoot.
 * Add sends hyphenated "start-end" text to the range store and everything else to the table,
 * rejecting duplicates. Check tries every range, then looks for an exact match.
 */
#region Namespaces

using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security.Policy;
using System.Text;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex;


#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Summary description for SmtpAuthBypassManager.
	/// </summary>
	public class SmtpAuthBypassManager
	{
		private class Bypass
		{
			public string ip = "Unassigned";

			public override string ToString()
			{
				return String.Format("{0}", ip);
			}

			public string GetHashKey()
			{
				return ip;
			}

			public static string GetHashKey(string ip)
			{
				return ip;
			}
		}

		ArrayList bypassIPRangeArr = new ArrayList();

		Hashtable bypassIPHash = new Hashtable();

		public SmtpAuthBypassManager()
		{
		}

		public bool Add(string ip)
		{
			Bypass bypass = new Bypass();

			// Any hyphen marks a range. Text with two or more hyphens splits into more than two
			// parts and is rejected. The two parts go to IPRange unchanged.
			if (ip.IndexOf("-") != -1)
			{
				string[] arr = ip.Split('-');

				if (arr.Length != 2)
				{
					return false;
				}

				return Add(new IPRange(arr[0], arr[1]));
			}

			bypass.ip = ip;

			string hashKey = bypass.GetHashKey();
			lock(bypassIPHash.SyncRoot)
			{
				// A repeated address returns false and keeps the first entry.
				if (bypassIPHash.Contains(hashKey))
				{
					return false;
				}
				
				bypassIPHash.Add(hashKey, bypass);
			}
			
			return true;
		}

		public bool Add(IPRange ipRange)
		{
			bool isAdded = true;

			lock(bypassIPRangeArr.SyncRoot)
			{
				foreach (IPRange testIPRange in bypassIPRangeArr)
				{
					// Duplicates are detected with IPRange's == operator.
					if (testIPRange == ipRange)
					{
						isAdded = false;
						break;
					}
				}

				if (isAdded)
				{
					bypassIPRangeArr.Add(ipRange);
				}
			}

			return isAdded;
		}

		/// <summary>
		/// Returns true when any range accepts ip or when the exact text is in the table. Ranges
		/// are scanned one by one, while the table lookup is a single hash probe.
		/// </summary>
		public bool Check(string ip)
		{
			string hashKey = Bypass.GetHashKey(ip);

			lock(bypassIPRangeArr.SyncRoot)
			{
				// Check ip ranges first
				foreach (IPRange ipRange in bypassIPRangeArr)
				{
					if (ipRange.CheckIP(ip))
					{
						return true;
					}
				}
			}

			// Now check hash
			lock(bypassIPHash.SyncRoot)
			{
				if (bypassIPHash.Contains(hashKey))
				{
					return true;
				}
			}			
			
			return false;
		}

		/// <summary>
		/// Lists ranges first, then single addresses, one per line, or a fixed message when both
		/// stores are empty.
		/// </summary>
		private string Dump()
		{
			StringBuilder dump = new StringBuilder();

			if (bypassIPHash.Values.Count == 0 && bypassIPRangeArr.Count == 0)
			{
				dump.Append("No white listed ip's\r\n");
			}
			else
			{
				foreach (IPRange ipRange in bypassIPRangeArr)
				{
					dump.AppendFormat("{0}\r\n", ipRange.ToString());
				}

				foreach (Bypass bypass in bypassIPHash.Values)
				{
					dump.Append(bypass.ToString() + "\r\n");
				}
			}
			return dump.ToString();
		}
	}
}

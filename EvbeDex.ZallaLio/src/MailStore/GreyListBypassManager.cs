using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Sender addresses that greylisting lets through at once: single IPs or "low-high" ranges.
	/// </summary>
	public class GreyListBypassManager
	{
		private string[] entries = new string[0];

		public string[] Entries
		{
			get { return (string[])entries.Clone(); }
			set { entries = value == null ? new string[0] : (string[])value.Clone(); }
		}

		public bool Check(string ip)
		{
			foreach (string entry in entries)
			{
				if (entry == null)
					continue;
				string[] range = entry.Trim().Split('-');
				if (range.Length == 2)
				{
					if (new IPRange(range[0].Trim(), range[1].Trim()).CheckIP(ip))
						return true;
				}
				else if (entry.Trim() == ip)
					return true;
			}
			return false;
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Decides which addresses a service refuses: the Deny entries of its IP access list, and
	/// addresses its temporary blocking rules have blocked for too many attempts. Allow entries
	/// are never blocked. The list and rules are read from the settings on each call.
	/// </summary>
	public class IPAccessManager
	{
		private Func<ArrayList> accessList;
		private Func<TemporaryIPBlocking[]> rules;
		private Dictionary<string, List<DateTime>> attempts = new Dictionary<string, List<DateTime>>();
		private Dictionary<string, DateTime> blockedUntil = new Dictionary<string, DateTime>();

		public int BlockedConnections;

		public IPAccessManager(Func<ArrayList> accessList, Func<TemporaryIPBlocking[]> rules)
		{
			this.accessList = accessList;
			this.rules = rules;
		}

		private bool Listed(string ip, IPAccessType type)
		{
			ArrayList list = accessList == null ? null : accessList();
			if (list != null)
				foreach (object item in list)
				{
					IPAccess access = item as IPAccess;
					if (access != null && access.type == type && access.Matches(ip))
						return true;
				}
			return false;
		}

		public bool IsPermanentlyWhiteListed(string ip)
		{
			return Listed(ip, IPAccessType.Allow);
		}

		/// <summary>
		/// Counts an attempt of the address, then tells whether it is refused.
		/// </summary>
		public bool IsBlackListed(string ip)
		{
			if (IsPermanentlyWhiteListed(ip))
				return false;
			if (IsBlackListedNoIncrement(ip))
				return true;
			DateTime now = DateTime.Now;
			lock (attempts)
			{
				List<DateTime> times;
				if (!attempts.TryGetValue(ip, out times))
					attempts[ip] = times = new List<DateTime>();
				times.Add(now);
				TemporaryIPBlocking[] current = rules == null ? null : rules();
				if (current == null)
					return false;
				foreach (TemporaryIPBlocking rule in current)
				{
					if (rule.tempBlockConnectionThreshold <= 0)
						continue;
					int count = 0;
					foreach (DateTime time in times)
						if (time > now.AddMinutes(-rule.tempBlockWatchPeriod))
							count++;
					if (count > rule.tempBlockConnectionThreshold)
					{
						blockedUntil[ip] = now.AddMinutes(rule.tempBlockPeriod);
						times.Clear();
						return true;
					}
				}
				int longest = 0;
				foreach (TemporaryIPBlocking rule in current)
					longest = Math.Max(longest, rule.tempBlockWatchPeriod);
				times.RemoveAll(delegate(DateTime time) { return time <= now.AddMinutes(-longest); });
			}
			return false;
		}

		/// <summary>
		/// Tells whether the address is refused, without counting an attempt.
		/// </summary>
		public bool IsBlackListedNoIncrement(string ip)
		{
			if (IsPermanentlyWhiteListed(ip))
				return false;
			if (Listed(ip, IPAccessType.Deny))
				return true;
			lock (attempts)
			{
				DateTime until;
				if (blockedUntil.TryGetValue(ip, out until))
				{
					if (DateTime.Now < until)
						return true;
					blockedUntil.Remove(ip);
				}
			}
			return false;
		}

		public string[] GetCurrentTemporaryBlockedIpAddresses()
		{
			List<string> list = new List<string>();
			lock (attempts)
				foreach (KeyValuePair<string, DateTime> entry in blockedUntil)
					if (DateTime.Now < entry.Value)
						list.Add(entry.Key);
			return list.ToArray();
		}

		public void RemoveTemporaryIPBlock(string ip)
		{
			lock (attempts)
			{
				blockedUntil.Remove(ip);
				attempts.Remove(ip);
			}
		}

		/// <summary>
		/// Forgets all counted attempts and temporary blocks.
		/// </summary>
		public void ClearHash()
		{
			lock (attempts)
			{
				attempts.Clear();
				blockedUntil.Clear();
			}
		}
	}
}

using System;
using System.Collections;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The senders SMTP refuses: the kill list (KillListItem entries) and the senders blocked for a
	/// while (addresses in TemporaryBlockList).
	/// </summary>
	public class KillListManager
	{
		private ArrayList killList = new ArrayList();
		private ArrayList temporaryBlockList = new ArrayList();

		public ArrayList KillList
		{
			get { lock (this) return (ArrayList)killList.Clone(); }
			set { lock (this) killList = value == null ? new ArrayList() : (ArrayList)value.Clone(); }
		}

		public ArrayList TemporaryBlockList
		{
			get { lock (this) return (ArrayList)temporaryBlockList.Clone(); }
		}

		public bool IsBlocked(string sender)
		{
			if (string.IsNullOrEmpty(sender))
				return false;
			lock (this)
			{
				foreach (string blocked in temporaryBlockList)
					if (string.Equals(blocked, sender.Trim(), StringComparison.OrdinalIgnoreCase))
						return true;
				foreach (KillListItem item in killList)
					if (item.Matches(sender))
						return true;
			}
			return false;
		}

		public void RemoveTemporarySenderBlock(string sender)
		{
			lock (this)
				for (int i = temporaryBlockList.Count - 1; i >= 0; i--)
					if (string.Equals((string)temporaryBlockList[i], (sender ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
						temporaryBlockList.RemoveAt(i);
		}
	}
}

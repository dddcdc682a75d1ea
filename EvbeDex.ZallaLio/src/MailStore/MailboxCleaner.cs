using System;
using System.Threading;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Cleans folders by their auto-clean rules, each request on a pool thread.
	/// </summary>
	public class MailboxCleaner
	{
		private Mailman mailman;

		public MailboxCleaner(Mailman mailman)
		{
			this.mailman = mailman;
		}

		/// <summary>
		/// The rule that applies to a user's folder: the user's own when the user overrides and the
		/// domain allows it, else the domain's when it overrides and the server allows it, else the
		/// server's. True when an enabled rule is found that wants the folder cleaned now (for a
		/// rule by size, when the folder is over its threshold).
		/// </summary>
		public static bool GetAutoCleanSetting(Domain domain, User user, string folder, long folderSize, ref AutoCleanSetting setting)
		{
			if (domain == null || folder == null)
				return false;
			MailmanSettings global = Mailman.Get().settings;
			AutoCleanSetting[] rules = global.autoCleanGlobalSettings;
			if (domain.settings.autoCleanOverrideActive && global.autoCleanAllowDomainOverride)
				rules = domain.settings.autoCleanDomainSettings;
			if (user != null && user.Settings.autoCleanOverrideActive && domain.settings.autoCleanAllowUserOverride)
				rules = user.Settings.autoCleanUserSettings;
			if (rules == null)
				return false;
			if (folder.Trim().ToLowerInvariant() == "inbox" && !global.autoCleanAllowInbox)
				return false;
			foreach (AutoCleanSetting rule in rules)
			{
				if (rule == null || !rule.Enabled || !string.Equals(rule.FolderName.Trim(), folder.Trim(), StringComparison.OrdinalIgnoreCase))
					continue;
				if (rule.Type == AutoCleanType.Size && folderSize <= (long)rule.ProcessThresholdMB * 1048576)
					return false;
				setting = rule;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cleans a folder of an address by the rule, on a pool thread.
		/// </summary>
		public void Add(string address, string folder, AutoCleanSetting setting)
		{
			ThreadPool.QueueUserWorkItem(delegate(object state)
			{
				try
				{
					MailboxManager manager;
					if (!mailman.GetMailboxManager(address, out manager))
						return;
					Mailbox mailbox = manager.GetMailbox(folder);
					if (mailbox == null)
						return;
					if (setting.Type == AutoCleanType.Size)
						mailbox.Trim(setting.ProcessGoalMB);
					else
						mailbox.TrimDate(setting.ThresholdDays);
				}
				catch { }
			});
		}
	}
}

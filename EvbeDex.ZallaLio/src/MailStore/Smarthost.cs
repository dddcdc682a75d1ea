using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Relaying as a smart host: when enabled, mail for a remote domain is taken if one of the
	/// domain's mail hosts is among the smart host servers (addresses or "low-high" ranges).
	/// </summary>
	public class Smarthost
	{
		private MailmanSettings settings;

		public Smarthost(MailmanSettings settings)
		{
			this.settings = settings;
		}

		public bool Enabled { get { return settings.enableAsSmarthost; } }

		public bool Accept(string ip)
		{
			if (settings.smarthostServers == null)
				return false;
			foreach (string server in settings.smarthostServers)
				if (new IPAccess(server, "", IPAccessType.Allow).Matches(ip))
					return true;
			return false;
		}
	}
}

using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The SSL bindings of the server: each SSLSetting gives an IP with its SMTP, POP and IMAP ports.
	/// </summary>
	[Serializable]
	public class SSLSettings
	{
		public List<SSLSetting> settings = new List<SSLSetting>();

		public void Add(SSLSetting setting)
		{
			settings.Add(setting);
		}

		public void Clear()
		{
			settings.Clear();
		}
	}
}

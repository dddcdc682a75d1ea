using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A user's automatic reply (sent while UserSettings.useAutoResponse is on).
	/// </summary>
	[Serializable]
	public class AutoResponder
	{
		public string subject = "";
		public string body = "";
		public bool ishtml;
		public AutoResponseRestrictionOptions restriction = AutoResponseRestrictionOptions.All;
	}
}

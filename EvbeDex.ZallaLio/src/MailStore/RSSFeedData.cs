using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One RSS feed of RSSData: Data is its address, Folder the folder it is shown in.
	/// </summary>
	[Serializable]
	public class RSSFeedData
	{
		public string UID = "";
		public string Name = "";
		public string Folder = "";
		public string LastRefreshed = "";
		public string Data = "";
	}
}

using System;

namespace EvbeDex.Common.RSS
{
	/// <summary>
	/// One item of a feed.
	/// </summary>
	[Serializable]
	public class RSSItem
	{
		public string Title = "";
		public string Link = "";
		public string Description = "";
		public string Author = "";
		public string Category = "";
		/// <summary>
		/// The publication date as the feed wrote it.
		/// </summary>
		public string DateString = "";
		public DateTime PubDate = DateTime.MinValue;
		/// <summary>
		/// The item's id within its feed (its guid, else a hash of link and title).
		/// </summary>
		public string UID = "";
		/// <summary>
		/// Set by the web interface: whether the user has seen the item, and what a double click opens.
		/// </summary>
		public bool read = false;
		public string DblClickLink = "";
	}
}

using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A named content filter: its filters (all or any must match) and the actions taken on a match.
	/// </summary>
	[Serializable]
	public class ContentFilterGroup
	{
		public int id;
		public string title = "";
		public ContentFilterGroupMatchType matchType = ContentFilterGroupMatchType.And;
		public ContentFilterAction2[] actions = new ContentFilterAction2[0];
		public ContentFilter2[] filters = new ContentFilter2[0];

		public ContentFilterGroup() { }

		public ContentFilterGroup(int id, string title)
		{
			this.id = id;
			this.title = title;
		}

		public ContentFilterGroup(int id, string title, ContentFilterGroupMatchType matchType)
			: this(id, title)
		{
			this.matchType = matchType;
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a group of content filters for a domain
	/// </summary>
	[Serializable]
	public class ContentFilterGroup
	{
		/// <summary>
		/// Used to identify the group
		/// </summary>
		public int id = 0;
		
		/// <summary>
		/// The name of the group
		/// </summary>
		public string title = "";

		/// <summary>
		/// Whether the group is matched to all filters (Should Match All Rules) or only when required
		/// </summary>
		public ContentFilterGroupMatchType matchType;
		
		/// <summary>
		/// These actions are taken for emails where this group matches
		/// </summary>
		public ContentFilterAction2[] actions = new ContentFilterAction2[0];

		/// <summary>
		/// These are the actual filters for this content filter group
		/// </summary>
		public ContentFilter2[] filters = new ContentFilter2[0]; 

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="id">ID of the group (used with delete)</param>
		/// <param name="title">Title to be displayed</param>
		public ContentFilterGroup(int id, string title)
		{
			// Leaves matchType at the enum's zero value when this two-argument form is used.
			this.id = id;
			this.title = title;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="id">ID of the group (used with delete)</param>
		/// <param name="title">Title to be displayed</param>
		/// <param name="matchType">MatchType of the group used to determine how the group should match the filters contained within it</param>
		public ContentFilterGroup(int id, string title, ContentFilterGroupMatchType matchType)
		{
			// The id identifies the group for deletion, so it should be unique among a domain's
			// groups.
			this.id = id;
			this.title = title;
			// Actions and filters stay as empty arrays until they are assigned.
			this.matchType = matchType;
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a RSS feed.
	/// </summary>
	[Serializable]
	public class RSSFeedData
	{
		/// <summary>
		/// The unique ID for this feed.
		/// </summary>
		public string UID;
		/// <summary>
		/// The name of the feed.
		/// </summary>
		public string Name;
		/// <summary>
		/// The folder to refresh this feed in.
        /// See <see cref="RSSData.Folders"/> to get a list of folders to choose from.
		/// </summary>
		public string Folder;
		/// <summary>
		/// The last time that the feed was updated.
		/// </summary>
		public string LastRefreshed;
		/// <summary>
		/// The path to where the feed resides on disk.
		/// </summary>
		public string Data;
		/// <summary>
		/// Create a new RSSFeedData
		/// </summary>
		public RSSFeedData(){}
		
	}

	/// <summary>
	/// Holds a collection of RSS Feeds
	/// </summary>
	[Serializable]
	public class RSSData
	{
		/// <summary>
		/// UpdateTime defaults to 60; its unit is not set here.
		/// </summary>
		public string RSSPath = "";
		public ArrayList Feeds = new ArrayList();
		public int UpdateTime = 60;

		/// <summary>
		/// Contains a list of folders for the rss feeds to be inserted into.
		/// </summary>
		public List<String> Folders = new List<String>();

        /// <summary>
        /// Create a new rss data
        /// </summary>
		public RSSData(){}
		private void Clear()
		{
			// This removes only the feeds; RSSPath, UpdateTime and Folders are left as they are.
			Feeds.Clear();
		}
	}
}

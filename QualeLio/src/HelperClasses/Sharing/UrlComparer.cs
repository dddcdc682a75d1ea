namespace QualeLio.HelperClasses.Sharing
{
	using System;
    using System.Collections.Generic;

	/// <summary>
	/// Class for comparing URLs.
	/// </summary>
	internal class UrlComparer
	{
        /// <summary>Initializes a new instance of the <see cref="UrlComparer" /> class.</summary>
		/// <param name="original">The url to compare against.</param>
		public UrlComparer(string original)
		{
			// All comparisons are case-insensitive because both URLs are lowercased.
			this.original = original.ToLowerInvariant();
			ParseUrl(this.original, out originalPage, out originalQueryItems);
		}

		/// <summary>Compares a given url to the original passed into the construtor.
		/// The higher the number returned, the better the match.
		/// If the url is the exact same then 9999999 is returned.</summary>
		/// <param name="url">The URL to compare against the original.</param>
		public int Compare(string url)
		{
			url = url.ToLowerInvariant();
			int correlation = 0;
			
			// An exact match scores 9999999, which is far above any score from the parts below.
			if(url == this.original)
				return 9999999;

			// parse this url
			string thisPage;
			Dictionary<string, string> thisQueryItems;
			ParseUrl(url, out thisPage, out thisQueryItems);

			// if the same page then add 100
			if(thisPage == this.originalPage)
				correlation += 100;

			// add in correlation based upon equal query values
			foreach(string q in this.originalQueryItems.Keys)
			{
				if(thisQueryItems.ContainsKey(q))
				{
					correlation += 1;

					if(thisQueryItems[q] == this.originalQueryItems[q])
						correlation += 10;
				}
			}

			return correlation;
		}

		/// <summary>Gets a page and it's query dictionary from a URL</summary>
		/// <param name="url">The url to parse.</param>
		/// <param name="page">The resultant page.</param>
		/// <param name="query">The query dictionary.</param>
		public void ParseUrl(string url, 
			out string page, 
			out Dictionary<string, string> query)
		{
			page = "";
			string rawQuery = "";
			query = new Dictionary<string, string>();

			// get the Page
			int pageStart = url.IndexOf('?');
			if(pageStart == -1)
				pageStart = url.Length;
			// The page is the text after the last '/' before the query. A URL with no '/' yields
			// an empty page and an empty query.
			int pageDirectoryEnd = url.LastIndexOf('/', pageStart-1);
			if(pageDirectoryEnd == -1)
				return;

			page = url.Substring(pageDirectoryEnd + 1, pageStart - pageDirectoryEnd - 1);

			// get the query
			if(pageStart < url.Length)
				rawQuery = url.Substring(pageStart + 1);

			// Pairs that do not split into exactly two parts on '=' are dropped, such as "a" or
			// "a=b=c". Later duplicates overwrite earlier ones.
			string[] queryKeysValues = rawQuery.Split('&');
			string[] pair;
			foreach(string pairAttempt in queryKeysValues)
			{
				pair = pairAttempt.Split('=');
				if(pair.Length == 2)
					query[pair[0]] = pair[1];
			}

		}

		#region Privates
		private string original;
		private string originalPage;
		private Dictionary<string, string> originalQueryItems;
		#endregion
	}
}

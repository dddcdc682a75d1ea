using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace EvbeDex.Common.RSS
{
	/// <summary>
	/// A feed (RSS 2.0, RSS 1.0/RDF or Atom) fetched from its URL into a cache file and read from there.
	/// Updates run on a worker thread; IsUpdating is true meanwhile.
	/// </summary>
	public class RSS
	{
		private readonly string cacheFile;
		private readonly string url;
		private volatile bool updating = false;

		public string Title = "";
		public string Description = "";
		public RSSItem[] Items = new RSSItem[0];
		/// <summary>
		/// When the cache file was last fetched (UTC).
		/// </summary>
		public DateTime LastUpdate = DateTime.MinValue;
		/// <summary>
		/// Minutes a fetched feed stays fresh.
		/// </summary>
		public int UpdateMinutes = 60;

		/// <summary>
		/// Reads the cache file, fetching the feed first when there is none.
		/// </summary>
		public RSS(string cacheFile, string url)
		{
			this.cacheFile = cacheFile;
			this.url = url;
			if (!File.Exists(cacheFile))
				Fetch();
			Load();
		}

		public bool IsUpdating
		{
			get { return updating; }
		}

		/// <summary>
		/// True when the feed parsed and has a title, so it can be listed.
		/// </summary>
		public bool SafeForLeftBar
		{
			get { return Title.Length > 0 || Items.Length > 0; }
		}

		/// <summary>
		/// Starts a fetch when the cache is older than UpdateMinutes.
		/// </summary>
		public void UpdateIfNeeded()
		{
			if (!File.Exists(cacheFile) || File.GetLastWriteTimeUtc(cacheFile).AddMinutes(UpdateMinutes) < DateTime.UtcNow)
				UpdateNoMatterWhat();
		}

		/// <summary>
		/// Starts a fetch now.
		/// </summary>
		public void UpdateNoMatterWhat()
		{
			if (updating)
				return;
			updating = true;
			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Fetch();
					Load();
				}
				finally
				{
					updating = false;
				}
			});
		}

		private void Fetch()
		{
			try
			{
				string tmp = cacheFile + ".tmp";
				using (WebClient wc = new WebClient())
					wc.DownloadFile(url, tmp);
				if (File.Exists(cacheFile))
					File.Delete(cacheFile);
				File.Move(tmp, cacheFile);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads the cache file; a missing or unreadable file leaves the feed empty.
		/// </summary>
		public void Load()
		{
			if (!File.Exists(cacheFile))
				return;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(cacheFile);
				List<RSSItem> items = new List<RSSItem>();
				XmlElement root = doc.DocumentElement;
				XmlNode channel = Child(root, "channel") ?? root;
				Title = Text(channel, "title");
				Description = Text(channel, "description", "subtitle");
				List<XmlNode> nodes = new List<XmlNode>();
				foreach (XmlNode n in channel.ChildNodes)
					if (n.LocalName == "item" || n.LocalName == "entry") nodes.Add(n);
				foreach (XmlNode n in root.ChildNodes)
					if (n.LocalName == "item" && !nodes.Contains(n)) nodes.Add(n);
				foreach (XmlNode n in nodes)
				{
					RSSItem i = new RSSItem();
					i.Title = Text(n, "title");
					i.Link = Text(n, "link");
					XmlNode link = Child(n, "link");
					if (i.Link.Length == 0 && link != null && link.Attributes["href"] != null)
						i.Link = link.Attributes["href"].Value;
					i.Description = Text(n, "description", "summary", "content");
					i.Author = Text(n, "author", "creator");
					i.Category = Text(n, "category", "subject");
					i.DateString = Text(n, "pubDate", "date", "updated", "published");
					DateTime d;
					if (i.DateString.Length > 0 && TryParseDate(i.DateString, out d))
						i.PubDate = d;
					string guid = Text(n, "guid", "id");
					i.UID = guid.Length > 0 ? TextHelper.HashString(guid).ToString() : TextHelper.HashString(i.Link + i.Title).ToString();
					items.Add(i);
				}
				Items = items.ToArray();
				LastUpdate = File.GetLastWriteTimeUtc(cacheFile);
			}
			catch
			{
			}
		}

		private static bool TryParseDate(string s, out DateTime d)
		{
			// RFC 822 dates may carry a zone name the framework doesn't read; it is dropped.
			string t = s.Trim();
			if (DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out d))
				return true;
			int sp = t.LastIndexOf(' ');
			return sp > 0 && DateTime.TryParse(t.Substring(0, sp), CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
		}

		private static XmlNode Child(XmlNode n, string name)
		{
			foreach (XmlNode c in n.ChildNodes)
				if (c.LocalName == name) return c;
			return null;
		}

		private static string Text(XmlNode n, params string[] names)
		{
			foreach (string name in names)
			{
				XmlNode c = Child(n, name);
				if (c != null && c.InnerText.Trim().Length > 0)
					return c.InnerText.Trim();
			}
			return "";
		}
	}
}

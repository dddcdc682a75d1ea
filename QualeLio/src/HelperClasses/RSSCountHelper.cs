using System;
using System.Collections.Generic;
using System.Text;
using System.Web.SessionState;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using QualeLio.HelperClasses;

namespace QualeLio.HelperClasses
{
	public class RSSCountHelper
	{
		public static void SetCount(HttpSessionState Session, string rss, int count)
		{
			if (Session["RSSCounts"] == null)
				return;

			Dictionary<string, int> d = Session["RSSCounts"] as Dictionary<string, int>;

			d[rss.ToLowerInvariant()] = count;
		}

		public static int GetCount(HttpSessionState Session, string rss)
		{
			if (Session["RSSCounts"] == null)
				return 0;

			Dictionary<string, int> d = Session["RSSCounts"] as Dictionary<string, int>;
			string header = rss.ToLowerInvariant();

			if (d.ContainsKey(header))
				return d[header];

			return 0;
		}

		public static void Changed(HttpSessionState Session, string rss, int count, StringBuilder sb)
		{
			string tagname = "rss" + (TextHelper.HashString(rss.ToLowerInvariant()));
			string rssRequired = rss.Substring(rss.LastIndexOf('\\') + 1);

			SetCount(Session, rss, count);

			if (count == 0)
			{
				sb.AppendLine("ChangeFolderList('" + tagname + "','" + TextHelper.EscapeString(rssRequired) + "');");
			}
			else
			{
				string specialColor = "Unread";

				string tmpAppend = " <span class=\"" + specialColor + "\">(" + count.ToString() + ")</span>";

				sb.AppendLine("ChangeFolderListBold('" + tagname + "','" + TextHelper.EscapeString(rssRequired) + tmpAppend + "');");
			}
		}

		public static string DetectChanges(HttpSessionState Session)
		{
			if (Global.CurrentUser == null || Global.CurrentUser == UserData.Empty || Global.CurrentUser.EmailAddress.EndsWith("@"))
				return null;

			NavigationSection section = NavigationSection.GetCurrentSection(Session);
			if (String.Compare(section.SectionName, "UserWorkspace", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
				return null;

			if (Session["RSSCounts"] == null)
				Session["RSSCounts"] = new Dictionary<string, int>();

			Dictionary<string, int> d = Session["RSSCounts"] as Dictionary<string, int>;

			if (d.ContainsKey("~~.lastchecktime"))
			{
				int diff = (Environment.TickCount - d["~~.lastchecktime"]);
				if (diff > 0 && diff < 1000)
					return null;
			}

			d["~~.lastchecktime"] = Environment.TickCount;

			StringBuilder sb = new StringBuilder();

			RSSData rssFolders = RemoteWrapper.GetRSSFeeds(Global.CurrentUser, Global.CurrentUser.domain, Global.CurrentUser.userName);
			foreach (RSSFeedData r in rssFolders.Feeds)
			{
				int oldCount = GetCount(Session, r.Name);
				int rssCount = GetRSSCount(r);
				if (oldCount != rssCount)
					Changed(Session, r.Name, rssCount, sb);
			}

			return sb.ToString();
		}

		private static int GetRSSCount(RSSFeedData rfd)
		{
			int count = 0;
			EvbeDex.Common.RSS.RSS rss = UserCache.RSSFeed(rfd.UID, rfd.Data);

			if (rss != null && rss.SafeForLeftBar)
			{
				if (rss.Items.Length == 0)
				{
					return 0;
				}
				else
				{
					for (int i = 0; i < rss.Items.Length; i++)
					{
						if (rss.Items[i].Title == rfd.LastRefreshed)
							break;

						count++;
					}
				}
			}


			return count;
		}
	}
}

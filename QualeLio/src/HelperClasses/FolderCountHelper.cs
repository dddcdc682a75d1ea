using System;
using System.Collections.Generic;
using System.Text;
using System.Web.SessionState;
using EvbeDex.Common;
using EvbeDex.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Keeps the unread counts of the user's folders in the session and gives the script that
	/// updates the folder list of the sidebar when a count changed (checked at most once a second,
	/// only in the mail section).
	/// </summary>
	public class FolderCountHelper
	{
		private const string SessionKey = "FolderCounts";

		/// <summary>Forgets the counts, so the next check writes every folder again.</summary>
		public static void InvalidateFolderCounts(HttpSessionState Session)
		{
			Session[SessionKey] = null;
		}

		public static string DetectChanges(HttpSessionState Session)
		{
			if (Global.CurrentUser == null || Global.CurrentUser == UserData.Empty || Global.CurrentUser.EmailAddress.EndsWith("@"))
				return null;

			NavigationSection section = NavigationSection.GetCurrentSection(Session);
			if (String.Compare(section.SectionName, "UserEmail", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
				return null;

			Dictionary<string, int> d = Session[SessionKey] as Dictionary<string, int>;
			if (d == null)
				Session[SessionKey] = d = new Dictionary<string, int>();

			if (d.ContainsKey("~~.lastchecktime"))
			{
				int diff = (Environment.TickCount - d["~~.lastchecktime"]);
				if (diff > 0 && diff < 1000)
					return null;
			}
			d["~~.lastchecktime"] = Environment.TickCount;

			StringBuilder sb = new StringBuilder();
			foreach (Folder folder in RemoteWrapper.ListFoldersRecursively(Global.CurrentUser, Global.CurrentUser.EmailAddress))
				Check(d, folder, sb);
			return sb.ToString();
		}

		private static void Check(Dictionary<string, int> d, Folder folder, StringBuilder sb)
		{
			string key = folder.Path.ToLowerInvariant();
			int old;
			if (!d.TryGetValue(key, out old) || old != folder.UnRead)
			{
				d[key] = folder.UnRead;
				string tagname = "fl" + TextHelper.HashString(key);
				if (folder.UnRead == 0)
					sb.AppendLine("ChangeFolderList('" + tagname + "','" + TextHelper.EscapeString(folder.TranslatedName) + "');");
				else
					sb.AppendLine("ChangeFolderListBold('" + tagname + "','" + TextHelper.EscapeString(folder.TranslatedName) + " <span class=\"" + (key == "junk e-mail" ? "UnreadJunk" : "Unread") + "\">(" + folder.UnRead + ")</span>');");
			}
			if (folder.SubFolders != null)
				foreach (Folder child in folder.SubFolders)
					Check(d, child, sb);
		}
	}
}

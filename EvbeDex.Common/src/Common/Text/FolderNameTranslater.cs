using System;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Maps the standard folders between the names the mail store keeps (Inbox, Sent Items ...) and the names
	/// shown in the user's language (translation ids FolderName_Inbox ...). Other names, and the parts of a
	/// folder path other than its standard folders, pass unchanged.
	/// </summary>
	public class FolderNameTranslater
	{
		private static readonly string[] standard = { "Inbox", "Sent Items", "Deleted Items", "Drafts", "Junk E-Mail" };

		private static string Shown(string stored)
		{
			return ResourceManager.GetGlobalResourceString("FolderName_" + stored.Replace(" ", "").Replace("-", ""));
		}

		/// <summary>
		/// The stored name for a name as shown.
		/// </summary>
		public static string Translate(string shown)
		{
			if (shown == null)
				return "";
			string[] parts = shown.Split('/', '\\');
			int pos = 0;
			for (int i = 0; i < parts.Length; i++)
			{
				foreach (string s in standard)
				{
					if (string.Compare(parts[i].Trim(), Shown(s), StringComparison.CurrentCultureIgnoreCase) == 0 || string.Compare(parts[i].Trim(), s, StringComparison.OrdinalIgnoreCase) == 0)
					{
						shown = shown.Substring(0, pos) + s + shown.Substring(pos + parts[i].Length);
						parts[i] = s;
						break;
					}
				}
				pos += parts[i].Length + 1;
			}
			return shown;
		}

		/// <summary>
		/// The name to show for a stored name.
		/// </summary>
		public static string UnTranslate(string stored)
		{
			if (stored == null)
				return "";
			string[] parts = stored.Split('/', '\\');
			int pos = 0;
			string result = stored;
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				foreach (string s in standard)
				{
					if (string.Compare(part, s, StringComparison.OrdinalIgnoreCase) == 0)
					{
						string shown = Shown(s);
						result = result.Substring(0, pos) + shown + result.Substring(pos + part.Length);
						part = shown;
						break;
					}
				}
				pos += part.Length + 1;
			}
			return result;
		}
	}
}

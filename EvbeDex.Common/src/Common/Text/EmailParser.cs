using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Reads addresses out of address lists such as header values: "A" &lt;a@x&gt;, b@y; c@z (d).
	/// </summary>
	public class EmailParser
	{
		private static readonly Regex rxAddress = new Regex(@"[A-Za-z0-9!#$%&'*+/=?^_`{|}~.-]+@[A-Za-z0-9.-]+[A-Za-z0-9]", RegexOptions.Compiled);

		/// <summary>
		/// Every address of the list with its display name; encoded words in names are decoded.
		/// Items without an '@' are left out.
		/// </summary>
		public static EmailAddress[] GetEmailAddressesFromString(string list)
		{
			List<EmailAddress> result = new List<EmailAddress>();
			foreach (string item in SplitList(list ?? ""))
			{
				string s = item.Trim();
				if (s.Length == 0)
					continue;
				string name = "", address;
				int lt = s.LastIndexOf('<');
				int gt = s.LastIndexOf('>');
				if (lt >= 0 && gt > lt)
				{
					address = s.Substring(lt + 1, gt - lt - 1).Trim();
					name = s.Substring(0, lt).Trim();
				}
				else
				{
					address = s;
					int paren = s.IndexOf('(');
					if (paren > 0 && s.EndsWith(")"))
					{
						name = s.Substring(paren + 1, s.Length - paren - 2).Trim();
						address = s.Substring(0, paren).Trim();
					}
				}
				name = CommonTextConverter.FindAndDecodeWords(name.Trim('"', ' ', '\''));
				if (address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
					address = address.Substring(7);
				if (address.IndexOf('@') < 0)
					continue;
				result.Add(new EmailAddress(name, address));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The bare addresses of the list.
		/// </summary>
		public static string[] GetEmailAddresses(string list)
		{
			EmailAddress[] all = GetEmailAddressesFromString(list);
			string[] r = new string[all.Length];
			for (int i = 0; i < all.Length; i++)
				r[i] = all[i].Address;
			return r;
		}

		/// <summary>
		/// The first address of the text; throws when it holds none.
		/// </summary>
		public static string GetEmailAddress(string text)
		{
			EmailAddress[] all = GetEmailAddressesFromString(text);
			if (all.Length == 0)
				throw new FormatException("No email address in \"" + text + "\"");
			return all[0].Address;
		}

		/// <summary>
		/// The first address of the text, or "" when it holds none.
		/// </summary>
		public static string GetEmailAddressNoEx(string text)
		{
			try
			{
				return GetEmailAddress(text);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Every string shaped like an address anywhere in the text.
		/// </summary>
		public static List<string> GetEmailAddressesWithRegex(string text)
		{
			List<string> list = new List<string>();
			foreach (Match m in rxAddress.Matches(text ?? ""))
				list.Add(m.Value);
			return list;
		}

		/// <summary>
		/// Splits at commas and semicolons outside quotes, angle brackets and parentheses.
		/// </summary>
		private static List<string> SplitList(string list)
		{
			List<string> parts = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false;
			int angle = 0, paren = 0;
			foreach (char c in list)
			{
				if (c == '"') quoted = !quoted;
				else if (!quoted && c == '<') angle++;
				else if (!quoted && c == '>' && angle > 0) angle--;
				else if (!quoted && c == '(') paren++;
				else if (!quoted && c == ')' && paren > 0) paren--;
				if ((c == ',' || c == ';') && !quoted && angle == 0 && paren == 0)
				{
					parts.Add(cur.ToString());
					cur.Length = 0;
					continue;
				}
				cur.Append(c);
			}
			parts.Add(cur.ToString());
			return parts;
		}
	}
}

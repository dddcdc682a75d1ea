using System;
using System.Text;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// A pattern where '*' stands for any run of characters and '?' for one; it must match the whole text, ignoring case.
	/// </summary>
	public class WildCard
	{
		private readonly Regex regex;

		public WildCard(string pattern)
		{
			StringBuilder sb = new StringBuilder("^");
			foreach (char c in pattern ?? "")
			{
				if (c == '*') sb.Append(".*");
				else if (c == '?') sb.Append('.');
				else sb.Append(Regex.Escape(c.ToString()));
			}
			sb.Append('$');
			regex = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		public bool Match(ref string text)
		{
			return text != null && regex.IsMatch(text);
		}
	}
}

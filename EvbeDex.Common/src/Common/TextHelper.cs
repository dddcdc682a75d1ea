using System;
using System.Globalization;
using System.Text;

namespace EvbeDex.Common
{
	/// <summary>
	/// Small text helpers shared by the service and the web interface.
	/// </summary>
	public class TextHelper
	{
		/// <summary>
		/// The text made safe inside a quoted JavaScript string: backslashes, quotes and line breaks are escaped.
		/// </summary>
		public static string EscapeString(string text)
		{
			if (text == null)
				return "";
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '\'': sb.Append("\\'"); break;
					case '"': sb.Append("\\\""); break;
					case '\r': sb.Append("\\r"); break;
					case '\n': sb.Append("\\n"); break;
					case '<': sb.Append("\\x3C"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The current local time as RFC 822 writes it, for example "Mon, 01 Jan 2024 10:00:00 +0100".
		/// </summary>
		public static string GetRFC822Date()
		{
			DateTime now = DateTime.Now;
			TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(now);
			string zone = (offset < TimeSpan.Zero ? "-" : "+") + Math.Abs(offset.Hours).ToString("00") + Math.Abs(offset.Minutes).ToString("00");
			return now.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + zone;
		}

		/// <summary>
		/// A hash of the text that is the same in every process and on every platform (stored in data and URLs).
		/// </summary>
		public static int HashString(string text)
		{
			unchecked
			{
				int hash = 5381;
				foreach (char c in text ?? "")
					hash = ((hash << 5) + hash) ^ c;
				return hash;
			}
		}

		/// <summary>
		/// A stable hash of all the strings in order.
		/// </summary>
		public static int HashStringArray(string[] texts)
		{
			unchecked
			{
				int hash = 17;
				if (texts != null)
				{
					foreach (string t in texts)
						hash = hash * 31 + HashString(t);
				}
				return hash;
			}
		}

		/// <summary>
		/// Puts a &lt;wbr&gt; into every run of more than maxRun characters without a space (tags and entities kept
		/// whole), so that long words can wrap.
		/// </summary>
		public static string InsertWBRsIntoHtml(string html, int maxRun)
		{
			if (string.IsNullOrEmpty(html) || maxRun <= 0)
				return html ?? "";
			StringBuilder sb = new StringBuilder();
			int run = 0;
			for (int i = 0; i < html.Length; i++)
			{
				char c = html[i];
				if (c == '<' || c == '&')
				{
					int end = html.IndexOf(c == '<' ? '>' : ';', i);
					if (end > i)
					{
						sb.Append(html, i, end - i + 1);
						i = end;
						if (c == '&') run++;
						continue;
					}
				}
				if (char.IsWhiteSpace(c))
					run = 0;
				else if (++run > maxRun)
				{
					sb.Append("<wbr>");
					run = 1;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The text cut to maxLength characters, ending in "..." when cut.
		/// </summary>
		public static string SizeDownString(string text, int maxLength)
		{
			if (text == null || text.Length <= maxLength)
				return text ?? "";
			if (maxLength <= 3)
				return text.Substring(0, Math.Max(maxLength, 0));
			return text.Substring(0, maxLength - 3) + "...";
		}
	}
}

using System;
using System.Text.RegularExpressions;
using System.Web;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Turns message HTML into plain text, or into HTML that can sit inside another page.
	/// </summary>
	public class HtmlConverter
	{
		private const RegexOptions opts = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled;
		private static readonly Regex rxDrop = new Regex(@"<(head|style|script|title)[^>]*>.*?</\1\s*>", opts);
		private static readonly Regex rxComment = new Regex(@"<!--.*?-->", opts);
		private static readonly Regex rxBreak = new Regex(@"<br\s*/?>|</?(p|div|tr|h[1-6]|li|blockquote|table)[^>]*>", opts);
		private static readonly Regex rxCell = new Regex(@"</t[dh]\s*>", opts);
		private static readonly Regex rxHr = new Regex(@"<hr[^>]*>", opts);
		private static readonly Regex rxTag = new Regex(@"<[^>]*>", opts);
		private static readonly Regex rxSpaces = new Regex(@"[ \t]+", RegexOptions.Compiled);
		private static readonly Regex rxBlankLines = new Regex(@"(\r\n\s*){3,}", RegexOptions.Compiled);
		private static readonly Regex rxBody = new Regex(@"<body[^>]*>(.*?)(</body\s*>|$)", opts);

		public static string HtmlToPlainText(string html)
		{
			if (string.IsNullOrEmpty(html))
				return "";
			string t = html.Replace("\r", "").Replace("\n", " ");
			t = rxComment.Replace(t, "");
			t = rxDrop.Replace(t, "");
			t = rxHr.Replace(t, "\r\n----------------------------------------\r\n");
			t = rxCell.Replace(t, "\t");
			t = rxBreak.Replace(t, "\r\n");
			t = rxTag.Replace(t, "");
			t = HttpUtility.HtmlDecode(t).Replace('\u00A0', ' ');
			t = rxSpaces.Replace(t, " ");
			t = t.Replace("\r\n ", "\r\n");
			t = rxBlankLines.Replace(t, "\r\n\r\n");
			return t.Trim();
		}

		/// <summary>
		/// The body's content without the document's head, scripts and styles.
		/// </summary>
		public static string HtmlToEmbeddableHtml(string html)
		{
			if (string.IsNullOrEmpty(html))
				return "";
			Match m = rxBody.Match(html);
			string body = m.Success ? m.Groups[1].Value : html;
			body = rxDrop.Replace(body, "");
			return Regex.Replace(body, @"</?(html|body|head)[^>]*>", "", RegexOptions.IgnoreCase);
		}
	}
}

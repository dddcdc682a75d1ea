using System;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Removes what can run code from message HTML: script, object, embed, applet, iframe, frame and
	/// meta-refresh elements, on... event attributes and javascript:/vbscript: links and CSS expressions.
	/// HTML with nothing dangerous is given back unchanged.
	/// </summary>
	public class HtmlFilter
	{
		private const RegexOptions opts = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled;
		private static readonly Regex rxElements = new Regex(@"<(script|object|embed|applet|iframe|frameset|frame)\b[^>]*>.*?</\1\s*>|<(script|object|embed|applet|iframe|frame|frameset)\b[^>]*/?>", opts);
		private static readonly Regex rxMetaRefresh = new Regex(@"<meta\b[^>]*http-equiv\s*=\s*[""']?refresh[^>]*>", opts);
		private static readonly Regex rxEvents = new Regex(@"(<[^>]*?)\s+on[a-z]+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", opts);
		private static readonly Regex rxScriptUrl = new Regex(@"(href|src|action|background|lowsrc|dynsrc)\s*=\s*([""']?)\s*(javascript|vbscript|livescript)\s*:", opts);
		private static readonly Regex rxExpression = new Regex(@"expression\s*\(", opts);

		/// <summary>
		/// The HTML with dangerous content removed; maxPasses bounds the repeated passes that catch content
		/// rebuilt by an earlier removal.
		/// </summary>
		public static string filter(string html, int maxPasses)
		{
			if (string.IsNullOrEmpty(html))
				return html ?? "";
			string result = html;
			for (int i = 0; i < Math.Max(1, maxPasses); i++)
			{
				string before = result;
				result = rxElements.Replace(result, "");
				result = rxMetaRefresh.Replace(result, "");
				while (rxEvents.IsMatch(result))
					result = rxEvents.Replace(result, "$1");
				result = rxScriptUrl.Replace(result, "$1=$2#blocked:");
				result = rxExpression.Replace(result, "blocked(");
				if (result == before)
					break;
			}
			return result;
		}
	}
}

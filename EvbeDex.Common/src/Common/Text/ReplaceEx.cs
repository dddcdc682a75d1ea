using System;
using System.Text;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Replacing text without regard to case.
	/// </summary>
	public static class ReplaceEx
	{
		/// <summary>
		/// Replaces every occurrence of pattern in original, compared without case, by replacement.
		/// </summary>
		public static string Replace(string original, string pattern, string replacement)
		{
			int position = original.IndexOf(pattern, StringComparison.OrdinalIgnoreCase);
			if (position < 0)
				return original;
			StringBuilder sb = new StringBuilder(original.Length);
			int last = 0;
			while (position >= 0)
			{
				sb.Append(original, last, position - last).Append(replacement);
				last = position + pattern.Length;
				position = original.IndexOf(pattern, last, StringComparison.OrdinalIgnoreCase);
			}
			return sb.Append(original, last, original.Length - last).ToString();
		}
	}
}

namespace System
{
	/// <summary>
	/// (In System so that every caller sees them.) String comparisons that ignore case under the invariant culture.
	/// </summary>
	public static class StringExtensions
	{
		public static bool EqualsInvariant(this string text, string value)
		{
			return String.Equals(text, value, StringComparison.InvariantCultureIgnoreCase);
		}

		public static bool ContainsInvariant(this string text, string value)
		{
			return text.IndexOf(value, StringComparison.InvariantCultureIgnoreCase) != -1;
		}

		public static bool StartsWithInvariant(this string text, string value)
		{
			return text.StartsWith(value, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// True when the text is null or empty.
		/// </summary>
		public static bool IsNullOrEmpty(this string text)
		{
			return String.IsNullOrEmpty(text);
		}

		/// <summary>
		/// True when the text is neither null nor empty.
		/// </summary>
		public static bool HasValue(this string text)
		{
			return !String.IsNullOrEmpty(text);
		}
	}
}

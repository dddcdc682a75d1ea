namespace System
{
	/// <summary>
	/// (In System so that every caller sees them.) Joining a list of strings and splitting one into its trimmed parts.
	/// </summary>
	public static class StringListExtensions
	{
		/// <summary>
		/// The strings joined with the separator between them ("" for none).
		/// </summary>
		public static string Join(this string[] values, string separator)
		{
			return values == null ? "" : String.Join(separator, values);
		}

		/// <summary>
		/// The parts between the separators, each trimmed; empty parts are left out ("a, ,b" gives a and b).
		/// </summary>
		public static string[] SplitAndTrim(this string text, params char[] separators)
		{
			Collections.Generic.List<string> parts = new Collections.Generic.List<string>();
			foreach (string part in (text ?? "").Split(separators))
			{
				if (part.Trim().Length > 0)
					parts.Add(part.Trim());
			}
			return parts.ToArray();
		}
	}
}

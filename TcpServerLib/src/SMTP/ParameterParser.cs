using System;
using System.Collections.Generic;

namespace TcpServerLib.SMTP
{
	/// <summary>
	/// Splits the arguments of MAIL and RCPT into their parameters
	/// </summary>
	public class ParameterParser
	{
		private ParameterParser()
		{
		}

		/// <summary>
		/// Finds each of the names (their separator included, as "FROM:") at the start of an argument,
		/// case ignored, and takes the text after it up to the next space as its value; spaces between
		/// the name and the value are skipped. Arguments matching no name are left out.
		/// </summary>
		public static Parameter[] Parse(string text, string[] names, string[] separators)
		{
			List<Parameter> result = new List<Parameter>();
			int i = 0;
			text = text == null ? "" : text;
			while (i < text.Length)
			{
				while (i < text.Length && text[i] == ' ')
					i++;
				if (i >= text.Length)
					break;
				string found = null;
				foreach (string name in names)
				{
					if (string.Compare(text, i, name, 0, name.Length, StringComparison.OrdinalIgnoreCase) == 0)
					{
						found = name;
						break;
					}
				}
				if (found != null)
				{
					i += found.Length;
					while (i < text.Length && text[i] == ' ')
						i++;
				}
				int end = text.IndexOf(' ', i);
				if (end == -1)
					end = text.Length;
				if (found != null)
					result.Add(new Parameter(found, text.Substring(i, end - i)));
				i = end;
			}
			return result.ToArray();
		}

		/// <summary>
		/// Parses "TO:&lt;address&gt; [NAME=value ...]" into parameters named TO, SIZE ... (upper
		/// case, no separator). Returns false when the text does not start with TO:.
		/// </summary>
		public static bool ParseRecipientArguments(string text, out Parameter[] parameters)
		{
			parameters = new Parameter[0];
			text = text == null ? "" : text.Trim();
			if (!text.StartsWith("TO:", StringComparison.OrdinalIgnoreCase))
				return false;

			List<Parameter> result = new List<Parameter>();
			string rest = text.Substring(3).TrimStart();
			int end = rest.IndexOf(' ');
			if (end == -1)
				end = rest.Length;
			result.Add(new Parameter("TO", rest.Substring(0, end)));
			foreach (string argument in rest.Substring(end).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int separator = argument.IndexOf('=');
				if (separator == -1)
					result.Add(new Parameter(argument.ToUpperInvariant(), ""));
				else
					result.Add(new Parameter(argument.Substring(0, separator).ToUpperInvariant(), argument.Substring(separator + 1)));
			}
			parameters = result.ToArray();
			return true;
		}
	}
}

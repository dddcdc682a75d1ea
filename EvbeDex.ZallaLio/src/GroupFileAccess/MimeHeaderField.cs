using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// One MIME header field such as 'Content-Type: text/plain; charset="utf-8"'. The value is
	/// unfolded; the parameters after the first ';' are read through the indexer.
	/// </summary>
	public class MimeHeaderField : RFC2822HeaderField
	{
		private string primaryValue;
		private Dictionary<string, string> parameters;

		public MimeHeaderField(string name, string value)
			: base(name, value)
		{
		}

		/// <summary>
		/// The value before the first ';', e.g. "text/plain" or "attachment".
		/// </summary>
		public string PrimaryValue
		{
			get
			{
				if (primaryValue == null)
					Parse();
				return primaryValue;
			}
		}

		/// <summary>
		/// A parameter's value with quotes removed, or "" when the field has no such parameter.
		/// </summary>
		public string this[string parameterName]
		{
			get
			{
				if (parameters == null)
					Parse();
				string parameterValue;
				return parameters.TryGetValue(parameterName.ToLowerInvariant(), out parameterValue) ? parameterValue : "";
			}
		}

		/// <summary>
		/// Every parameter, by lower-case name.
		/// </summary>
		public Dictionary<string, string> Parameters
		{
			get
			{
				if (parameters == null)
					Parse();
				return parameters;
			}
		}

		private void Parse()
		{
			Dictionary<string, string> found = new Dictionary<string, string>();
			List<string> pieces = SplitOutsideQuotes(Value);
			primaryValue = pieces[0].Trim();

			for (int i = 1; i < pieces.Count; i++)
			{
				int equals = pieces[i].IndexOf('=');
				if (equals <= 0)
					continue;

				string key = pieces[i].Substring(0, equals).Trim().ToLowerInvariant();
				if (!found.ContainsKey(key))
					found[key] = RFC2822Helper.DeQuote(pieces[i].Substring(equals + 1).Trim());
			}

			parameters = found;
		}

		private static List<string> SplitOutsideQuotes(string text)
		{
			List<string> pieces = new List<string>();
			bool quoted = false;
			int start = 0;

			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && quoted)
					i++;
				else if (text[i] == '"')
					quoted = !quoted;
				else if (text[i] == ';' && !quoted)
				{
					pieces.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}

			pieces.Add(text.Substring(start));
			return pieces;
		}
	}
}

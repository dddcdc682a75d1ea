using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.ZallaLio
{
	/// <summary>
	/// A message header read field by field. ToString gives back the header text as stored,
	/// with any field set through the indexer changed in place. The group file reader, the
	/// spool MIME reader and the delivery code all read headers through this one type.
	/// </summary>
	public class RFC2822Header
	{
		/// <summary>
		/// One field as it stands in the text: its name and its raw value, folding and line
		/// ending included.
		/// </summary>
		public class Field
		{
			public string Name;
			public string Value;

			public Field(string name, string value)
			{
				Name = name;
				Value = value;
			}
		}

		private List<Field> fields;

		/// <summary>
		/// The text is read up to its first empty line.
		/// </summary>
		public RFC2822Header(string text)
		{
			fields = SplitFields(text);
		}

		/// <summary>
		/// The unfolded, trimmed value of the first field of that name, or "" when there is none.
		/// Setting replaces the first field of that name, or adds the field at the end.
		/// </summary>
		public string this[string name]
		{
			get
			{
				Field field = Find(name);
				return field == null ? "" : Unfold(field.Value).Trim();
			}
			set
			{
				Field field = Find(name);
				if (field == null)
					fields.Add(new Field(name, " " + value + "\r\n"));
				else
					field.Value = " " + value + "\r\n";
			}
		}

		/// <summary>
		/// The values of every field of that name, in order.
		/// </summary>
		public string[] GetValues(string name)
		{
			List<string> values = new List<string>();
			foreach (Field field in fields)
			{
				if (String.Compare(field.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
					values.Add(Unfold(field.Value).Trim());
			}
			return values.ToArray();
		}

		/// <summary>
		/// The address of the Return-Path field without its angle brackets.
		/// </summary>
		public string ReturnPath
		{
			get { return this["return-path"].Trim('<', '>', ' '); }
		}

		/// <summary>
		/// The address in brackets of the topmost Received field, as the SMTP server writes it
		/// ("Received: from helo [1.2.3.4] by ..."), or "".
		/// </summary>
		public string SendersIP
		{
			get { return GetSendersIP(null); }
		}

		/// <summary>
		/// Like SendersIP, but Received fields whose address is one of skipIPs (gateways that
		/// pass mail on) are passed over.
		/// </summary>
		public string GetSendersIP(IEnumerable skipIPs)
		{
			foreach (string received in GetValues("received"))
			{
				int open = received.IndexOf('[');
				int close = open == -1 ? -1 : received.IndexOf(']', open);
				if (close == -1)
					continue;

				string ip = received.Substring(open + 1, close - open - 1).Trim();
				bool skip = false;
				if (skipIPs != null)
				{
					foreach (object skipIP in skipIPs)
					{
						if (skipIP != null && skipIP.ToString() == ip)
							skip = true;
					}
				}
				if (!skip)
					return ip;
			}
			return "";
		}

		private Field Find(string name)
		{
			foreach (Field field in fields)
			{
				if (String.Compare(field.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
					return field;
			}
			return null;
		}

		/// <summary>
		/// The header text followed by the empty line that ends it.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Field field in fields)
				sb.Append(field.Name).Append(':').Append(field.Value);
			sb.Append("\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Splits header text into fields, stopping at the first empty line. A line that starts
		/// with a space or tab continues the field before it; a line without a colon is skipped.
		/// </summary>
		public static List<Field> SplitFields(string text)
		{
			List<Field> result = new List<Field>();
			Field current = null;
			int position = 0;

			while (position < text.Length)
			{
				int lineEnd = text.IndexOf('\n', position);
				string line = lineEnd == -1 ? text.Substring(position) : text.Substring(position, lineEnd + 1 - position);
				position = lineEnd == -1 ? text.Length : lineEnd + 1;

				if (line.TrimEnd('\r', '\n').Length == 0)
					break;

				if ((line[0] == ' ' || line[0] == '\t') && current != null)
				{
					current.Value += line;
					continue;
				}

				int colon = line.IndexOf(':');
				if (colon <= 0)
				{
					current = null;
					continue;
				}

				current = new Field(line.Substring(0, colon).Trim(), line.Substring(colon + 1));
				result.Add(current);
			}

			return result;
		}

		/// <summary>
		/// Removes the line breaks of a folded value.
		/// </summary>
		public static string Unfold(string value)
		{
			return value.Replace("\r\n", "").Replace("\n", "").Replace("\r", "");
		}
	}
}

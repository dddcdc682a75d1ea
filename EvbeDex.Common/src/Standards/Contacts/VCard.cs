using System;
using System.Collections.Generic;
using System.Text;
using EvbeDex.Standards.Calendaring;

namespace EvbeDex.Standards.Contacts
{
	/// <summary>
	/// A vCard (2.1 or 3.0): its properties in order, each with its types (HOME, WORK, FAX ...)
	/// and its values split at ';'. Written back as vCard 3.0.
	/// </summary>
	[Serializable]
	public class VCard
	{
		[Serializable]
		private class Property
		{
			public string Name;
			public List<string> Types = new List<string>();
			public string[] Values;
		}

		private List<Property> m_properties = new List<Property>();

		/// <summary>
		/// The FN property: the name the contact is shown by.
		/// </summary>
		public string FormattedName
		{
			get { return GetValue("FN"); }
			set { Set("FN", value); }
		}

		/// <summary>
		/// Reads the first vCard of a text. Quoted-printable values (vCard 2.1) are decoded.
		/// </summary>
		public static VCard Parse(string text)
		{
			// join the soft line breaks of quoted-printable values before unfolding
			List<string> raw = new List<string>((text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'));
			for (int i = 0; i < raw.Count - 1; i++)
			{
				if (raw[i].EndsWith("=") && raw[i].ToUpperInvariant().Contains("QUOTED-PRINTABLE"))
				{
					raw[i] = raw[i].Substring(0, raw[i].Length - 1) + raw[i + 1];
					raw.RemoveAt(i + 1);
					i--;
				}
			}

			VCard card = null;
			foreach (CalendarLine line in CalendarLine.Read(string.Join("\n", raw.ToArray())))
			{
				if (line.Name == "BEGIN" && line.Value.Trim().ToUpperInvariant() == "VCARD")
				{
					card = new VCard();
					continue;
				}
				if (card == null)
					continue;
				if (line.Name == "END")
					break;
				if (line.Name == "VERSION")
					continue;

				Property p = new Property();
				int dot = line.Name.IndexOf('.');
				p.Name = dot >= 0 ? line.Name.Substring(dot + 1) : line.Name;
				int cut = line.Raw.Length - line.Value.Length - 1;
				string head = cut >= 0 && line.Raw[cut] == ':' ? line.Raw.Substring(0, cut) : line.Raw;
				string[] parts = head.Split(';');
				string charset = "";
				bool qp = false;
				for (int i = 1; i < parts.Length; i++)
				{
					string param = parts[i].Trim();
					int eq = param.IndexOf('=');
					string pname = eq < 0 ? "TYPE" : param.Substring(0, eq).Trim().ToUpperInvariant();
					string pvalue = eq < 0 ? param : param.Substring(eq + 1).Trim('"');
					if (pname == "TYPE")
					{
						foreach (string t in pvalue.Split(','))
							p.Types.Add(t.Trim().ToUpperInvariant());
					}
					else if (pname == "ENCODING" && pvalue.ToUpperInvariant() == "QUOTED-PRINTABLE")
						qp = true;
					else if (pname == "CHARSET")
						charset = pvalue;
					if (eq < 0 && pvalue.ToUpperInvariant() == "QUOTED-PRINTABLE")
						qp = true;
				}
				string value = qp ? DecodeQuotedPrintable(line.Value, charset) : line.Value;
				p.Values = SplitValues(value);
				card.m_properties.Add(p);
			}
			if (card == null)
				throw new FormatException("The text holds no vCard.");
			return card;
		}

		/// <summary>
		/// The values of the first property of this name whose types include all of the given ones.
		/// </summary>
		public string[] GetValues(string name, params string[] types)
		{
			foreach (Property p in m_properties)
			{
				if (p.Name != name)
					continue;
				bool all = true;
				foreach (string t in types)
					if (!p.Types.Contains(t))
						all = false;
				if (all)
					return p.Values;
			}
			return null;
		}

		/// <summary>
		/// The whole value of the first property of this name with the given types ("" if none).
		/// </summary>
		public string GetValue(string name, params string[] types)
		{
			string[] values = GetValues(name, types);
			return values == null ? "" : string.Join(";", values);
		}

		/// <summary>
		/// Adds a property; nothing is added when all its values are empty.
		/// </summary>
		public void Add(string name, string[] types, params string[] values)
		{
			bool any = false;
			foreach (string v in values)
				if (!string.IsNullOrEmpty(v))
					any = true;
			if (!any)
				return;
			Property p = new Property();
			p.Name = name;
			p.Types.AddRange(types ?? new string[0]);
			p.Values = values;
			m_properties.Add(p);
		}

		private void Set(string name, string value)
		{
			m_properties.RemoveAll(delegate(Property p) { return p.Name == name; });
			Add(name, null, value);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("BEGIN:VCARD\r\nVERSION:3.0\r\n");
			foreach (Property p in m_properties)
			{
				StringBuilder line = new StringBuilder(p.Name);
				if (p.Types.Count > 0)
					line.Append(";TYPE=").Append(string.Join(",", p.Types.ToArray()));
				line.Append(':');
				for (int i = 0; i < p.Values.Length; i++)
				{
					if (i > 0)
						line.Append(';');
					line.Append(p.Name == "CATEGORIES" ? (p.Values[i] ?? "").Replace("\\", "\\\\").Replace(";", "\\;") : CalendarLine.Escape(p.Values[i]));
				}
				CalendarLine.Write(sb, line.ToString());
			}
			sb.Append("END:VCARD\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Splits a value at the ';' that are not escaped and unescapes each part.
		/// </summary>
		private static string[] SplitValues(string value)
		{
			List<string> values = new List<string>();
			StringBuilder current = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '\\' && i + 1 < value.Length)
				{
					current.Append(value[i]).Append(value[i + 1]);
					i++;
				}
				else if (value[i] == ';')
				{
					values.Add(CalendarLine.Unescape(current.ToString()));
					current.Length = 0;
				}
				else
					current.Append(value[i]);
			}
			values.Add(CalendarLine.Unescape(current.ToString()));
			return values.ToArray();
		}

		private static string DecodeQuotedPrintable(string value, string charset)
		{
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '=' && i + 2 < value.Length && Uri.IsHexDigit(value[i + 1]) && Uri.IsHexDigit(value[i + 2]))
				{
					bytes.Add(Convert.ToByte(value.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
					bytes.Add((byte)value[i]);
			}
			Encoding encoding = Encoding.UTF8;
			try
			{
				if (charset.Length > 0)
					encoding = Encoding.GetEncoding(charset);
			}
			catch (ArgumentException)
			{
			}
			return encoding.GetString(bytes.ToArray());
		}
	}
}

using System;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// One unfolded content line of an iCalendar text: NAME;PARAM=VALUE:value.
	/// </summary>
	[Serializable]
	public class CalendarLine
	{
		public string Name = "";
		public Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string Value = "";
		/// <summary>
		/// The line as read, written back unchanged for properties the classes don't hold.
		/// </summary>
		public string Raw = "";

		public string Param(string name)
		{
			string v;
			return Parameters.TryGetValue(name, out v) ? v : "";
		}

		/// <summary>
		/// Splits an iCalendar text into unfolded content lines.
		/// </summary>
		public static List<CalendarLine> Read(string text)
		{
			List<CalendarLine> lines = new List<CalendarLine>();
			List<string> unfolded = new List<string>();
			foreach (string l in (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
			{
				if ((l.StartsWith(" ") || l.StartsWith("\t")) && unfolded.Count > 0)
					unfolded[unfolded.Count - 1] += l.Substring(1);
				else if (l.Length > 0)
					unfolded.Add(l);
			}
			foreach (string u in unfolded)
			{
				CalendarLine cl = new CalendarLine();
				cl.Raw = u;
				bool quoted = false;
				int colon = -1;
				for (int i = 0; i < u.Length; i++)
				{
					if (u[i] == '"') quoted = !quoted;
					else if (u[i] == ':' && !quoted) { colon = i; break; }
				}
				string head = colon < 0 ? u : u.Substring(0, colon);
				cl.Value = colon < 0 ? "" : u.Substring(colon + 1);
				string[] parts = head.Split(';');
				cl.Name = parts[0].Trim().ToUpperInvariant();
				for (int i = 1; i < parts.Length; i++)
				{
					int eq = parts[i].IndexOf('=');
					if (eq > 0)
						cl.Parameters[parts[i].Substring(0, eq).Trim()] = parts[i].Substring(eq + 1).Trim('"');
				}
				lines.Add(cl);
			}
			return lines;
		}

		public static string Unescape(string s)
		{
			return (s ?? "").Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\,", ",").Replace("\\;", ";").Replace("\\\\", "\\");
		}

		public static string Escape(string s)
		{
			return (s ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
		}

		/// <summary>
		/// Writes a line folded at 75 characters.
		/// </summary>
		public static void Write(StringBuilder sb, string line)
		{
			while (line.Length > 75)
			{
				sb.Append(line.Substring(0, 75)).Append("\r\n ");
				line = line.Substring(75);
			}
			sb.Append(line).Append("\r\n");
		}

		internal static string DateLine(string name, DateTimeZone d)
		{
			if (d.DateOnly)
				return name + ";VALUE=DATE:" + d;
			if (d.TimeZone != "UTC" && d.TimeZone != "LOCAL" && !string.IsNullOrEmpty(d.TimeZone))
				return name + ";TZID=" + d.TimeZone + ":" + d;
			return name + ":" + d;
		}
	}
}

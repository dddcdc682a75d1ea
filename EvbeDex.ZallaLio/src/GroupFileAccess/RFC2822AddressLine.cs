using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// The addresses of an address header such as From or To: 'Name &lt;local@domain&gt;, other@domain'.
	/// </summary>
	public class RFC2822AddressLine
	{
		private RFC2822Address[] addresses;

		public RFC2822AddressLine(string line)
		{
			List<RFC2822Address> found = new List<RFC2822Address>();
			string displayName = "";
			int i = 0;

			while (i < line.Length)
			{
				char c = line[i];
				if (c == '"')
				{
					int end = RFC2822Helper.GetQuotedStringEndIndex(line, i);
					displayName += RFC2822Helper.DeQuote(line.Substring(i, end - i + 1));
					i = end + 1;
				}
				else if (c == '(')
					i = RFC2822Helper.GetCommentEndIndex(line, i) + 1;
				else if (c == '<')
				{
					int end = RFC2822Helper.GetAngledAddressEndIndex(line, i);
					Add(found, line.Substring(i + 1, end - i - 1), displayName.Trim());
					displayName = "";
					i = end + 1;
				}
				else if (c == ',' || c == ';')
				{
					displayName = "";
					i++;
				}
				else if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
				{
					if (displayName.Length > 0)
						displayName += " ";
					i++;
				}
				else
				{
					int end = RFC2822Helper.GetAtomEndIndex(line, i);
					string atom = line.Substring(i, end - i + 1);
					int angle = atom.IndexOf('<');
					if (angle > 0)
						end = i + angle - 1;
					else if (atom.IndexOf('@') != -1 && NextIsSeparator(line, end + 1))
					{
						Add(found, atom, "");
						displayName = "";
					}
					else
						displayName += atom;

					if (angle > 0)
						displayName += atom.Substring(0, angle);
					i = end + 1;
				}
			}

			addresses = found.ToArray();
		}

		private static bool NextIsSeparator(string line, int index)
		{
			for (; index < line.Length; index++)
			{
				if (line[index] == ',' || line[index] == ';' || line[index] == '(')
					return true;
				if (line[index] != ' ' && line[index] != '\t')
					return false;
			}
			return true;
		}

		private static void Add(List<RFC2822Address> list, string address, string displayName)
		{
			RFC2822Address entry = new RFC2822Address();
			int at = address.LastIndexOf('@');
			if (at == -1)
				entry.localPart = address.Trim();
			else
			{
				entry.localPart = address.Substring(0, at).Trim();
				entry.domain = address.Substring(at + 1).Trim();
			}
			if (displayName.Length > 0)
				entry.displayName = displayName;
			list.Add(entry);
		}

		public RFC2822Address[] Addresses
		{
			get { return addresses; }
		}
	}
}

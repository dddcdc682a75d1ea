using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The sequence sets and uid sets of an IMAP SEARCH, such as "1:4,7,9:*". "*" stands for
	/// the highest number, so "n:*" takes everything from n on.
	/// </summary>
	public class MessageSet
	{
		private List<uint[]> sequenceRanges = new List<uint[]>();
		private List<uint[]> uidRanges = new List<uint[]>();

		/// <summary>
		/// False, adding nothing, when the text is not a set.
		/// </summary>
		public bool AddSequenceSet(string set)
		{
			return Parse(set, sequenceRanges);
		}

		public bool AddUIDSet(string set)
		{
			return Parse(set, uidRanges);
		}

		public bool IsSequenceNumberInMessageSet(uint number)
		{
			return Contains(sequenceRanges, number);
		}

		public bool IsUIDInMessageSet(uint uid)
		{
			return Contains(uidRanges, uid);
		}

		private static bool Contains(List<uint[]> ranges, uint number)
		{
			foreach (uint[] range in ranges)
			{
				if (number >= range[0] && number <= range[1])
					return true;
			}
			return false;
		}

		private static bool Parse(string set, List<uint[]> ranges)
		{
			List<uint[]> parsed = new List<uint[]>();
			foreach (string member in set.Split(','))
			{
				string[] ends = member.Split(':');
				uint first, last;
				if (ends.Length > 2 || !ParseNumber(ends[0], out first) || !ParseNumber(ends[ends.Length - 1], out last))
					return false;
				parsed.Add(first <= last ? new uint[] { first, last } : new uint[] { last, first });
			}
			ranges.AddRange(parsed);
			return true;
		}

		private static bool ParseNumber(string text, out uint number)
		{
			text = text.Trim();
			if (text == "*")
			{
				number = uint.MaxValue;
				return true;
			}
			return UInt32.TryParse(text, out number) && number > 0;
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A sender address (or its start or end) whose mail SMTP refuses.
	/// </summary>
	[Serializable]
	public class KillListItem
	{
		public string CompareStr = "";
		public string Description = "";
		public KillListComparisonType ComparisonType = KillListComparisonType.Equals;

		public KillListItem() { }

		/// <summary>
		/// comparisonType names a KillListComparisonType without regard to case; others compare equal.
		/// </summary>
		public KillListItem(string compareStr, string description, string comparisonType)
		{
			CompareStr = compareStr;
			Description = description;
			foreach (KillListComparisonType type in Enum.GetValues(typeof(KillListComparisonType)))
				if (string.Equals(type.ToString(), comparisonType, StringComparison.OrdinalIgnoreCase))
					ComparisonType = type;
		}

		public bool Matches(string sender)
		{
			string address = (sender ?? "").Trim().ToLowerInvariant();
			string item = (CompareStr ?? "").Trim().ToLowerInvariant();
			if (item.Length == 0)
				return false;
			switch (ComparisonType)
			{
				case KillListComparisonType.BeginsWith:
					return address.StartsWith(item);
				case KillListComparisonType.EndsWith:
					return address.EndsWith(item);
				default:
					return address == item;
			}
		}
	}
}

using System;
using EvbeDex.Common.Text;

namespace EvbeDex.Common
{
	/// <summary>
	/// Helpers that read email addresses.
	/// </summary>
	public class Parser
	{
		/// <summary>
		/// The display name of the first address of a header value ("John" &lt;j@x&gt; gives John), or
		/// its bare address when it has no name; text without an address is given back trimmed.
		/// </summary>
		public static string GetFriendlyEmail(string address)
		{
			EmailAddress[] all = EmailParser.GetEmailAddressesFromString(address);
			if (all.Length > 0)
				return all[0].FriendlyIfPossible;
			return (address ?? "").Trim();
		}
	}
}

using System.Text.RegularExpressions;
using EvbeDex.Common.Text;

namespace EvbeDex.Common
{
	/// <summary>
	/// Splits and checks email addresses.
	/// </summary>
	public class Parser
	{
		private static Regex rxEmail = new Regex(@"^[^@\s<>""]+@[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?)+$");

		private Parser()
		{
		}

		/// <summary>
		/// The domain part of an address (after the last @); an address without @ is given back whole.
		/// </summary>
		public static string StripDomain(string email)
		{
			int at = email.LastIndexOf('@');
			return at == -1 ? email : email.Substring(at + 1);
		}

		/// <summary>
		/// The user part of an address (before the last @); an address without @ is given back whole.
		/// </summary>
		public static string StripUserName(string email)
		{
			int at = email.LastIndexOf('@');
			return at == -1 ? email : email.Substring(0, at);
		}

		/// <summary>
		/// The first address of a header value such as "Name" &lt;a@b&gt;, or "" when it holds none.
		/// </summary>
		public static string StripAddress(string text)
		{
			return EmailParser.GetEmailAddressNoEx(text);
		}

		/// <summary>
		/// The display name of the first address, or the address when it has none; the text trimmed
		/// when it holds no address.
		/// </summary>
		public static string GetFriendlyEmail(string text)
		{
			EmailAddress[] all = EmailParser.GetEmailAddressesFromString(text);
			return all.Length == 0 ? (text ?? "").Trim() : all[0].FriendlyIfPossible;
		}

		/// <summary>
		/// True for a plain address: user@domain with a dotted domain name.
		/// </summary>
		public static bool VerifyEmail(string email)
		{
			return email != null && rxEmail.IsMatch(email.Trim());
		}
	}
}

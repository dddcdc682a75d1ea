<<<<<<< HEAD
<<<<<<< HEAD
using System;
=======
using System.Text.RegularExpressions;
>>>>>>> h-common
=======
using System.Text.RegularExpressions;
>>>>>>> h-relay
using EvbeDex.Common.Text;

namespace EvbeDex.Common
{
	/// <summary>
<<<<<<< HEAD
<<<<<<< HEAD
	/// Helpers that read email addresses.
=======
	/// Splits and checks email addresses.
>>>>>>> h-relay
	/// </summary>
	public class Parser
	{
		private static Regex rxEmail = new Regex(@"^[^@\s<>""]+@[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?)+$");

		private Parser()
		{
<<<<<<< HEAD
			EmailAddress[] all = EmailParser.GetEmailAddressesFromString(address);
			if (all.Length > 0)
				return all[0].FriendlyIfPossible;
			return (address ?? "").Trim();
=======
	/// Splits and checks email addresses.
	/// </summary>
	public class Parser
	{
		private static Regex rxEmail = new Regex(@"^[^@\s<>""]+@[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?(\.[A-Za-z0-9]([A-Za-z0-9\-]*[A-Za-z0-9])?)+$");

		private Parser()
		{
=======
>>>>>>> h-relay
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
<<<<<<< HEAD
<<<<<<< HEAD
		/// The display name of the first address, or the address when it has none; the text itself
=======
		/// The display name of the first address, or the address when it has none; the text trimmed
>>>>>>> h-relay
=======
		/// The display name of the first address, or the address when it has none; the text itself
>>>>>>> h-tcp
		/// when it holds no address.
		/// </summary>
		public static string GetFriendlyEmail(string text)
		{
			EmailAddress[] all = EmailParser.GetEmailAddressesFromString(text);
<<<<<<< HEAD
<<<<<<< HEAD
			return all.Length == 0 ? text : all[0].FriendlyIfPossible;
=======
			return all.Length == 0 ? (text ?? "").Trim() : all[0].FriendlyIfPossible;
>>>>>>> h-relay
=======
			return all.Length == 0 ? text : all[0].FriendlyIfPossible;
>>>>>>> h-tcp
		}

		/// <summary>
		/// True for a plain address: user@domain with a dotted domain name.
		/// </summary>
		public static bool VerifyEmail(string email)
		{
			return email != null && rxEmail.IsMatch(email.Trim());
<<<<<<< HEAD
>>>>>>> h-common
=======
>>>>>>> h-relay
		}
	}
}

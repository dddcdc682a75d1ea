using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// The system's password requirements (GlobalMailSettingsData: minimum length, capital, lower
	/// case, digit, symbol, not the user name; none when strength checks are disabled) and whether a
	/// password meets them. A login with a weak password marks the session ("WeakPassword") until the
	/// password is changed.
	/// </summary>
	public static class PasswordStrength
	{
		/// <summary>Whether the logged-in user's password was not found weak at login.</summary>
		public static bool IsPasswordSecure()
		{
			HttpContext context = HttpContext.Current;
			return context == null || context.Session == null || !(context.Session["WeakPassword"] is bool && (bool)context.Session["WeakPassword"]);
		}

		/// <summary>Checks the current user's password; <paramref name="message"/> lists what it lacks.</summary>
		public static bool CheckForPasswordRequirements(string password, out string message, bool html)
		{
			UserData user = Global.CurrentUser;
			string userName = user == null ? "" : user.EmailAddress.Split('@')[0];
			List<string> missing = Missing(UserCache.GetGlobalMailSettings(user), userName, password);
			message = Format(missing, html);
			return missing.Count == 0;
		}

		/// <summary>The same check for a web service call, with the settings read by the calling user.</summary>
		public static bool CheckForPasswordRequirementsWebService(string userName, string password, UserData caller, out string message)
		{
			List<string> missing = Missing(RemoteWrapper.GetGlobalMailSettings(caller), userName, password);
			message = Format(missing, false);
			return missing.Count == 0;
		}

		/// <summary>The text listing what the password lacks (empty when it meets every requirement).</summary>
		public static string GetRequirementsText(string password, out string details, bool html)
		{
			CheckForPasswordRequirements(password, out details, html);
			return details;
		}

		/// <summary>Resource IDs of the requirements the password does not meet.</summary>
		internal static List<string> Missing(GlobalMailSettingsData settings, string userName, string password)
		{
			List<string> missing = new List<string>();
			password = password ?? "";
			if (settings == null || settings.disablePassStrength)
				return missing;
			if (settings.passLengthEnabled && password.Length < settings.passLength)
				missing.Add("@PasswordLength");
			if (settings.passCapital && !password.Any(char.IsUpper))
				missing.Add("@PasswordCapital");
			if (settings.passLower && !password.Any(char.IsLower))
				missing.Add("@PasswordLower");
			if (settings.passNumber && !password.Any(char.IsDigit))
				missing.Add("@PasswordNumber");
			if (settings.passSymbol && password.All(char.IsLetterOrDigit))
				missing.Add("@PasswordSymbol");
			if (settings.passNotUsername && !string.IsNullOrEmpty(userName) && string.Equals(password, userName, StringComparison.OrdinalIgnoreCase))
				missing.Add("@PasswordNotUsername");
			return missing;
		}

		private static string Format(List<string> missing, bool html)
		{
			List<string> texts = missing.ConvertAll(id => ResourceManager.GetGlobalResourceString(id));
			return string.Join(html ? "<br />" : "\r\n", texts.ToArray());
		}
	}
}

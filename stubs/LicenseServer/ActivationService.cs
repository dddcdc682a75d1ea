// Stand-in for the maker's licence server (its Activation web service), which can't be had: it refuses every request.
using System;

namespace LicenseServer
{
	/// <summary>
	/// The client of the licence server at Url. Every call is refused: activation answers "no key matches",
	/// statistics and reminder requests fail. No activation string is ever handed out.
	/// </summary>
	public class ActivationService
	{
		public string Url = "";

		public ActivationService(string url)
		{
			Url = url ?? "";
		}

		/// <summary>
		/// Asks for an activation of the licence key on the machine; the reply text is "" with an activation string on
		/// success, else the refusal. This stand-in always refuses.
		/// </summary>
		public string Activate(string licenseKey, string customerEmail, string password, string machineName, string productName, string productVersion, int productId, out string activationString)
		{
			activationString = "";
			if (string.IsNullOrEmpty(licenseKey))
				return "no key";
			return "no key matches";
		}

		/// <summary>
		/// Reports the daily usage figures; always refused.
		/// </summary>
		public string SendMailData(string licenseKey, string machineName, string version, int domains, int users)
		{
			return "refused";
		}

		/// <summary>
		/// Fetches the reminders waiting for this installation; always refused, so there are none.
		/// </summary>
		public bool GetMailData(string licenseKey, string machineName, string version)
		{
			return false;
		}
	}
}

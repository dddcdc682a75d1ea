using System;

namespace EvbeDex.Events
{
	/// <summary>
	/// Says how an owner (user, domain or system) wants to be alerted: popup, email, SMS or MSN.
	/// </summary>
	[Serializable]
	public class AlertProfile
	{
		public string Uid = "";
		public string Name = "";
		public bool IsDefaultProfile = false;
		public bool DoPopup = false;
		public bool DoEmail = false;
		public string EmailAddress = "";
		public bool DoSMS = false;
		public string SMSAddress = "";
		public bool DoMSN = false;
		public string MSNAddress = "";

		/// <summary>
		/// The profile every owner starts with: popup alerts only.
		/// </summary>
		public static AlertProfile GetDefaultAlertProfile()
		{
			AlertProfile ap = new AlertProfile();
			ap.Uid = Guid.NewGuid().ToString("N").ToLowerInvariant();
			ap.Name = "Default";
			ap.IsDefaultProfile = true;
			ap.DoPopup = true;
			return ap;
		}
	}
}

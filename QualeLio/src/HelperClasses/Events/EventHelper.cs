using EvbeDex.Events;

namespace QualeLio.HelperClasses.Events
{
	/// <summary>
	/// Values the alert pages fill in for the current owner (user, domain or system)
	/// </summary>
	internal static class EventHelper
	{
		/// <summary>
		/// The value of a condition's prefill key for the owner of the hook being edited: the user's own
		/// address, or the domain; nothing at system level.
		/// </summary>
		public static object GetPrefillValue(string prefillKey, Event evt, bool domainLevel, bool systemLevel)
		{
			if (systemLevel)
				return null;
			switch (prefillKey)
			{
				case "emailaddress":
				case "toaddress":
					return domainLevel ? null : Global.CurrentUser.EmailAddress;
				case "domain":
					return Global.CurrentUser.domain;
			}
			return null;
		}

		/// <summary>
		/// The name of the alert profile with that id, at the owner's level, or the id when it is gone
		/// </summary>
		public static string GetAlertProfile(string profileGuid, bool domainLevel, bool systemLevel)
		{
			AlertProfile profile;
			if (systemLevel)
				profile = RemoteWrapper.GetSystemAlertProfile(Global.CurrentUser, profileGuid);
			else if (domainLevel)
				profile = RemoteWrapper.GetDomainAlertProfile(Global.CurrentUser, Global.CurrentUser.domain, profileGuid);
			else
				profile = RemoteWrapper.GetUserAlertProfile(Global.CurrentUser, Global.CurrentUser.EmailAddress, profileGuid);
			return profile != null ? profile.Name : profileGuid;
		}
	}
}

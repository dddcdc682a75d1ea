namespace EvbeDex.Licensing
{
	/// <summary>
	/// Fetches the reminders the licence server holds for an installation.
	/// </summary>
	public class GetData
	{
		public class GetDataReminder
		{
			public string ReminderID = "";
			public string subject = "";
			public string body = "";
		}

		public class GetDataResult
		{
			public bool IsSuccessful = false;
			public GetDataReminder[] Reminders = new GetDataReminder[0];
		}

		public static GetDataResult GetMailData(string webService, string licenseKey, string machineName, string version, bool isLiteVersion)
		{
			GetDataResult r = new GetDataResult();
			r.IsSuccessful = new LicenseServer.ActivationService(webService).GetMailData(licenseKey, machineName, version);
			return r;
		}
	}
}

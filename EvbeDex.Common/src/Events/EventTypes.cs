namespace EvbeDex.Events
{
	/// <summary>
	/// The numbers of the server events the service fires by name.
	/// </summary>
	public enum EventTypes
	{
		ServiceStarted = 10000,
		ServiceStopped = 10001,
		MemoryWarning = 10002,
		ThreadCountWarning = 10003,
		SpoolWarning = 10004,
		NewVersionSMAvailable = 10005,
		Uptime = 10006,
		LicenseExpire = 10007,
		MailServerSettingsUpdated = 10008
	}
}

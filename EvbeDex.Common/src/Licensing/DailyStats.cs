namespace EvbeDex.Licensing
{
	/// <summary>
	/// Reports the daily usage figures of an installation to the licence server.
	/// </summary>
	public class DailyStats
	{
		/// <summary>
		/// Sends the figures; returns the server's reply.
		/// </summary>
		public static string SendMailData(string webService, int domainCount, int userCount, string licenseKey, string machineName, string version, string activation, bool isLiteVersion, string panel)
		{
			return new LicenseServer.ActivationService(webService).SendMailData(licenseKey, machineName, version, domainCount, userCount);
		}
	}
}

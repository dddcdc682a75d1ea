namespace QualeLio.HelperClasses.Licensing {
	///<summary>
	/// Encapsulates the information needed to activate a product license.
	/// </summary>
	public class ActivationRequest
	{
		/// <summary>The license key you are trying to activate.</summary>
		public string LicenseKey = "";
		/// <summary>The email address associated with <paramref name="LicenseKey"/>.</summary>
		public string Email = "";
		/// <summary>The password associated with <paramref name="LicenseKey"/>.</summary>
		public string Password = "";
		/// <summary>Master product name of current product.</summary>
		public string MasterProductName = "";
		/// <summary>Master product version of current product.</summary>
		public string MasterProductVersion = "";
		/// <summary>Machine name of the computer that will be used.</summary>
		public string MachineName = "";
		/// <summary>SQL Server of the computer that will be used.</summary>
		public string SqlServer = "";
		/// <summary>The current number of servers being run, or -1 if unknown.</summary>
		public int CurrentServers = -1;
		/// <summary>The current number of sites being run, or -1 if unknown.</summary>
		public int CurrentSites = -1;
		/// <summary>The current number of users being run, or -1 if unknown.</summary>
		public int CurrentUsers = -1;

		/// <summary>
		/// Creates a new ActivationRequest object.
		/// </summary>
		public ActivationRequest()
		{
		}
		/// <summary>
		/// Clean the string data and whitespaces.
		/// </summary>
		public void VerifyAndClean()
		{
			// Trims the text fields only; the three counts keep their values. Trim throws on null,
			// and the fields start as "", so a NullReferenceException happens only if a caller set
			// one to null.
			Email = Email.Trim();
			LicenseKey = LicenseKey.Trim();
			Password = Password.Trim();
			MasterProductName = MasterProductName.Trim();
			MasterProductVersion = MasterProductVersion.Trim();
			MachineName = MachineName.Trim();
			SqlServer = SqlServer.Trim();
		}
	}
}

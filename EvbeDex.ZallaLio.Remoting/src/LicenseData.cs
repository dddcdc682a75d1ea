using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// License state. functionalityType holds one of the Functionality_* constants: 0 Free, 1 Pro,
	/// 2 Ent.
	/// </summary>
	[Serializable()]
	public class LicenseData
	{
		/// <summary>
		/// Free License constant.
		/// </summary>
		public const int Functionality_Free = 0;
		/// <summary>
		/// Pro Level Functionality License constant.
		/// </summary>
		public const int Functionality_Pro = 1;
		/// <summary>
		/// Enterprise License constant
		/// </summary>
		public const int Functionality_Ent = 2;

		public bool isActivated = false;

		public bool isBeta = false;

		public string licenseKey = "";
		
		public string oldLicenseKey = "";

		public string activationString = "";

		public string machineName = "";

		public DateTime betaExpiration = DateTime.MinValue;

		/// <summary>
		/// The defaults of 1 domain and 10 users apply until a license sets other limits.
		/// </summary>
		public int domainLicenses = 1;

		public int userLicenses = 10;

		public bool isLiteVersion = false;

		public int functionalityType = LicenseData.Functionality_Free;

		public string masterProductName = "ZallaLio";

		public string masterProductVersion = "2";
	} // end LicenseData
}

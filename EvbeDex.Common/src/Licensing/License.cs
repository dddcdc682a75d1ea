using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.Licensing
{
	/// <summary>
	/// A product licence and its activation. The activation string the licence server hands out is
	/// "payload.signature" (both base64): the payload holds key=value lines (licensekey, machinename, expiration
	/// yyyy-MM-dd, purchasetype, functionality, activationkey), the signature is the server's RSA-SHA256 signature of
	/// it. Only a signature that the licence server's public key (license-public-key.xml beside the program)
	/// verifies activates the licence; none is shipped, so every licence counts as not activated.
	/// </summary>
	public class License
	{
		public static ActivationLogDelegate logDelegate;

		public string CustomerEmail = "";
		public string LicenseKey = "";
		public string MachineName = Environment.MachineName;
		public string MasterProductName = "";
		public string MasterVersion = "";
		public string ProductName = "";
		public string ProductVersion = "";
		public int ProductID = 0;
		public int MaxUsers = 0;
		public int MaxUsersPerServer = 0;
		public int UserLicenses = 0;
		public int MaxSites = 0;
		public int SiteLicenses = 0;
		/// <summary>
		/// "PRO", "ENT" or "" as the activation grants.
		/// </summary>
		public string FunctionalityKey = "";
		/// <summary>
		/// The activation key the server issued; empty when not activated.
		/// </summary>
		public string activationKey = "";
		public DateTime ExpirationDate = DateTime.MinValue;
		public LicensePurchaseType LicensePurchaseType = LicensePurchaseType.Unknown;
		private string activationString = "";
		private bool verified = false;
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads an activation string ("" for none).
		/// </summary>
		public License(string activation)
		{
			activationString = activation ?? "";
			Read();
		}

		/// <summary>
		/// A further value sent with an activation request.
		/// </summary>
		public string this[string name]
		{
			get
			{
				string v;
				return values.TryGetValue(name, out v) ? v : "";
			}
			set { values[name] = value ?? ""; }
		}

		public string ActivationString
		{
			get { return activationString; }
		}

		/// <summary>
		/// True only for an activation the licence server signed, for this key.
		/// </summary>
		public bool IsActivated
		{
			get { return verified && activationKey.Length > 0 && (LicenseKey.Length == 0 || string.Equals(this["licensekey"], LicenseKey, StringComparison.OrdinalIgnoreCase)); }
		}

		/// <summary>
		/// True for a trial (demo) licence.
		/// </summary>
		public bool IsTrialKey
		{
			get { return LicensePurchaseType == LicensePurchaseType.Demo; }
		}

		public bool IsExpired
		{
			get { return ExpirationDate < DateTime.Now; }
		}

		private void Read()
		{
			verified = false;
			int dot = activationString.IndexOf('.');
			if (dot <= 0)
				return;
			try
			{
				byte[] payload = Convert.FromBase64String(activationString.Substring(0, dot));
				byte[] signature = Convert.FromBase64String(activationString.Substring(dot + 1));
				if (!VerifySignature(payload, signature))
					return;
				foreach (string line in Encoding.UTF8.GetString(payload).Split('\n'))
				{
					int eq = line.IndexOf('=');
					if (eq > 0)
						values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
				verified = true;
				LicenseKey = this["licensekey"];
				if (this["machinename"].Length > 0)
					MachineName = this["machinename"];
				activationKey = this["activationkey"];
				FunctionalityKey = this["functionality"];
				DateTime exp;
				if (DateTime.TryParseExact(this["expiration"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out exp))
					ExpirationDate = exp;
				try
				{
					LicensePurchaseType = (LicensePurchaseType)Enum.Parse(typeof(LicensePurchaseType), this["purchasetype"], true);
				}
				catch
				{
				}
			}
			catch
			{
				verified = false;
			}
		}

		private static bool VerifySignature(byte[] payload, byte[] signature)
		{
			string keyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license-public-key.xml");
			if (!File.Exists(keyFile))
				return false;
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(File.ReadAllText(keyFile));
				return rsa.VerifyData(payload, CryptoConfig.MapNameToOID("SHA256"), signature);
			}
		}

		private static void Log(string text)
		{
			ActivationLogDelegate d = logDelegate;
			if (d != null)
				d(text);
		}

		/// <summary>
		/// Asks the licence server at webService to activate the licence. Returns "" on success (the licence then
		/// holds the new activation) or the server's refusal ("no key matches" ...).
		/// </summary>
		public string Activate(string webService, string password)
		{
			Log(string.Format("Activation of license key {0} on {1} requested from {2}", LicenseKey, MachineName, webService));
			string newActivation;
			string reply = new LicenseServer.ActivationService(webService).Activate(LicenseKey, CustomerEmail, password, MachineName, MasterProductName, MasterVersion, ProductID, out newActivation);
			if (reply.Length == 0 && !string.IsNullOrEmpty(newActivation))
			{
				activationString = newActivation;
				Read();
				if (!IsActivated)
					reply = "activation not valid";
			}
			else if (reply.Length == 0)
			{
				reply = "activation not valid";
			}
			if (reply.Length > 0)
				activationKey = "";
			Log(reply.Length == 0 ? "Activation succeeded" : "Activation refused: " + reply);
			return reply;
		}
	}
}

using System;

namespace EvbeDex.Common.Security
{
	/// <summary>
	/// The encrypted administrator name and password handed to a remote client, with the key that unlocks them.
	/// </summary>
	[Serializable]
	public class Credential
	{
		/// <summary>
		/// The encrypted session key.
		/// </summary>
		public string encryptStr = "";
		/// <summary>
		/// The encrypted name.
		/// </summary>
		public string name = "";
		/// <summary>
		/// The encrypted password.
		/// </summary>
		public string password = "";

		public Credential()
		{
		}

		public Credential(string encryptStr, string name, string password)
		{
			this.encryptStr = encryptStr;
			this.name = name;
			this.password = password;
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The system administrator's name and password, encrypted with the key that encryptStr carries.
	/// </summary>
	[Serializable]
	public class Credential
	{
		public string encryptStr;
		public string name;
		public string password;

		public Credential(string encryptStr, string name, string password)
		{
			this.encryptStr = encryptStr;
			this.name = name;
			this.password = password;
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A gateway IP that may be used to loadbalance SMTP
	/// </summary>
	[Serializable]
	public class GatewayIP
	{
		/// <summary>
		/// Fields are left null until set, since none has an initializer.
		/// </summary>
		private string uid;
		/// <summary>
		/// The GUID of this gateway IP
		/// </summary>
		public string UID
		{
			get { return uid; }
			set { uid = value; }
		}

		/// <summary>
		/// Held as text, so the address format is not checked when it is set.
		/// </summary>
		private string ip;
		/// <summary>
		/// The IP string of this gateway IP
		/// </summary>
		public string IP
		{
			get { return ip; }
			set { ip = value; }
		}

		private string description;
		/// <summary>
		/// A description of this gateway IP
		/// </summary>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}
	}
}

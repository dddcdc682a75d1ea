using System;

using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a remote POP account to retrieve mail from
	/// </summary>
	[Serializable]
	public class PopAccount
	{
		/// <summary>
		/// This is a unique id for this account
		/// </summary>
		public string guid = "";
		
		/// <summary>
		/// This should store the hostname/ip of the POP account
		/// </summary>
		public string server = "";

		/// <summary>
		/// The port to connect to on the POP server
		/// </summary>
		public int port = 110;
		
		/// <summary>
		/// The username to connect to the POP account with
		/// </summary>
		public string userName = "";

		/// <summary>
		/// The password to connect with to the POP account
		/// </summary>
		public string password = "";
		
		/// <summary>
		/// Whether this account should leave the mail on the server
		/// after downloading or not
		/// </summary>
		public bool leaveMailOnServer;
		
		/// <summary>
		/// Stores the folder path of the folder to download the emails
		/// to
		/// </summary>
		public string downloadToFolder = "";

		/// <summary>
		/// Stores whether the server supports APOP
		/// </summary>
		public bool useAPOP;

		/// <summary>
		/// Stores whether the server requires SSL connections
		/// </summary>
		public bool useSSL;

		/// <summary>
		/// The constructor for this account
		/// </summary>
		public PopAccount()
		{
		}
	}
}

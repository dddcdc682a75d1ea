namespace EvbeDex.ZallaLio.POP3Client
{
	/// <summary>
	/// Class containing settings used by the POP3Client when retrieving messages.
	/// </summary>
	public class POP3ClientAccountSettings
	{
		public string server = "";
		/// <summary>
		/// 110 is the standard plain POP3 port; SSL normally needs a different port set by the
		/// caller.
		/// </summary>
		public int port = 110;
		public string userName = "";
		public string password = "";
		public bool leaveMailOnServer = false;
		/// <summary>
		/// Empty means uidl.dat inside the store folder.
		/// </summary>
		public string uidlPath = "";
		/// <summary>
		/// Not read by POP3Client; login always uses USER/PASS.
		/// </summary>
		public bool useAPOP = false;
		public bool useSSL = false;

		public POP3ClientAccountSettings(string server, int port, string userName, string password)
		{
			this.server = server;
			this.port = port;
			this.userName = userName;
			this.password = password;
		}
	}
}

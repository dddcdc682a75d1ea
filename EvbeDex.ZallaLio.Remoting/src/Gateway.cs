using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A mail gateway entry. Messages are routed to it by the priorityLow to priorityHigh range,
	/// which defaults to 1 to 10.
	/// </summary>
	[Serializable()]
	public class Gateway
	{
		public string guid = "";

		public string address = "";

		public bool enabled = true;

		public int priorityLow = 1;

		public int priorityHigh = 10;

		public bool isZallaLioServer = false;

		/// <summary>
		/// The sm* fields are separate from authUsername and authPassword, which apply only when
		/// shouldAuthenticate is true.
		/// </summary>
		public string smUserName = "";

		public string smPassword = "";

		public string smUrl = "";

		/// <summary>
		/// Determines whether to use the provied credentials.
		/// </summary>
		public bool shouldAuthenticate = false;

		/// <summary>
		/// The username with which to connect.
		/// </summary>
		public string authUsername = string.Empty;

		/// <summary>
		/// The password with which to connect.
		/// </summary>
		public string authPassword = string.Empty;
	} // end Gateway
}

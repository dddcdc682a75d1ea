using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a single recipient (To, Cc, Bcc) within an email message
	/// </summary>
	[Serializable]
	public class SpoolMessageRecipient
	{
		/// <summary>
		/// Email address
		/// </summary>
		public string address;
		/// <summary>
		/// Status of this recipient's delivery
		/// </summary>
		public SpoolMessageRecipientStatus status = SpoolMessageRecipientStatus.Pending;
		/// <summary>
		/// Message field, usually an error string
		/// </summary>
		public string errorMessage;

		/// <summary>
		/// Create a new <see cref="SpoolMessageRecipient"/> with known parameters
		/// </summary>
		/// <param name="address">Email address of the recipient</param>
		/// <param name="status">Initial status</param>
		/// <param name="error">Message field, usually on error</param>
		public SpoolMessageRecipient(string address, SpoolMessageRecipientStatus status, string error)
		{
			// Nothing is checked; address and error are stored as given, and either can be null.
			this.address = address;
			this.status = status;
			errorMessage = error;
		}
	}
}

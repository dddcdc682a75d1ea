using System;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// One recipient of a spooled message; rootRecipient is the address first requested when this
	/// one came from an alias, forward or catch-all.
	/// </summary>
	public class Recipient
	{
		private string recipientAddress;
		private string rootRecipientAddress;

		public InheritedRecipientSettings irs;

		/// <summary>
		/// Header changed by filters for this recipient only; null sends the message's own header.
		/// </summary>
		public RFC2822Header customHeader = null;

		/// <summary>
		/// Server to relay to instead of the domain's mail hosts; "" for none.
		/// </summary>
		public string targetServer = "";

		public string lastError = "";
		public string spamLevel = "none";
		public bool ranGlobalFilter = false;
		public bool ranDomainFilter = false;

		public Recipient(string recipientAddress, string rootRecipient, InheritedRecipientSettings irs)
		{
			this.recipientAddress = recipientAddress == null ? "" : recipientAddress.Trim();
			this.rootRecipientAddress = rootRecipient == null ? "" : rootRecipient;
			this.irs = irs == null ? new InheritedRecipientSettings() : irs;
		}

		public string RecipientAddress
		{
			get { return recipientAddress; }
		}

		public string RootRecipientAddress
		{
			get { return rootRecipientAddress; }
		}

		public string DomainName
		{
			get
			{
				int at = recipientAddress.LastIndexOf('@');
				return at < 0 ? "" : recipientAddress.Substring(at + 1);
			}
		}
	}
}

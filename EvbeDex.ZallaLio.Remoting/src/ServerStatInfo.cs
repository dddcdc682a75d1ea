using System;


namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Container class for the server stat information
	/// </summary>
	[Serializable]
	public class ServerStatInfo
	{
		#region class mem vars

		#region thread counts
		/// <summary>
		/// Thread count for the SMTP service
		/// </summary>
		protected int _SmtpThreadCount;

		/// <summary>
		/// Thread count for the LDAP service
		/// </summary>
		protected int _LDAP_ThreadCount;

		/// <summary>
		/// Thread count for the IMAP service
		/// </summary>
		protected int _ImapThreadCount;

		/// <summary>
		/// Thread count for the POP service
		/// </summary>
		protected int _PopThreadCount;

		/// <summary>
		/// Thread Count for the POP retrieval service
		/// </summary>
		protected int _PopRetThreadCount;

		/// <summary>
		/// Thread Count for the Relay service
		/// </summary>
		protected int _RelayThreadCount;
		#endregion

		/// <summary>
		/// Count of messages in the spool directory
		/// </summary>
		protected int _SpoolMessageCount;

		/// <summary>
		/// Count of messages delivered
		/// </summary>
		protected int _DeliveryCount;
		
		/// <summary>
		/// Count of messages deteced as spam (all levels)
		/// </summary>
		protected int _spamCount;

		/// <summary>
		/// Low level spam count
		/// </summary>
		protected int _spamLowCount;

		/// <summary>
		/// Medium level spam counts
		/// </summary>
		protected int _spamMediumCount;

		/// <summary>
		/// High level spam counts
		/// </summary>
		protected int _spamHighCount;

		#endregion

		#region thread counts

		/// <summary>
		/// The current number of SMTP threads
		/// </summary>
		public int SmtpThreadCount
		{
			// Thread counts are snapshots set by the sender; nothing ties them to the max thread
			// limits in GlobalMailSettingsData.
			get { return _SmtpThreadCount; }
			set { _SmtpThreadCount = value; }
		}
		
		/// <summary>
		/// The current number of LDAP threads
		/// </summary>
		public int LDAP_ThreadCount
		{
			get { return _LDAP_ThreadCount; }
			set { _LDAP_ThreadCount = value; }
		}
		
		/// <summary>
		/// The current number of IMAP threads
		/// </summary>
		public int ImapThreadCount
		{
			get { return _ImapThreadCount; }
			set { _ImapThreadCount = value; }
		}

		/// <summary>
		/// The current number of POP threads
		/// </summary>
		public int PopThreadCount
		{
			get { return _PopThreadCount; }
			set { _PopThreadCount = value; }
		}
		
		/// <summary>
		/// The current number of POP retrieval threads
		/// </summary>
		public int PopRetThreadCount
		{
			get { return _PopRetThreadCount; }
			set { _PopRetThreadCount = value; }
		}
		
		/// <summary>
		/// The current number of Relay threads
		/// </summary>
		public int RelayThreadCount
		{
			get { return _RelayThreadCount; }
			set	{ _RelayThreadCount = value; }
		}
		#endregion
		
		/// <summary>
		/// The current count of spool messages
		/// </summary>
		public int SpoolMessageCount
		{
			// Spool and delivery counts are plain 32-bit ints, unlike the 64-bit unsigned counters
			// in DeliveryStatInfo.
			get { return _SpoolMessageCount; }
			set	{ _SpoolMessageCount = value; }
		}

		/// <summary>
		/// The current count of delivered messages
		/// </summary>
		public int DeliveryCount
		{
			get { return _DeliveryCount; }
			set	{ _DeliveryCount = value; }
		}

		/// <summary>
		/// The current total count of spam messages deliverd (all spam levels)
		/// </summary>
		public int SpamCount
		{
			// Nothing keeps this equal to the sum of the low, medium and high counts; each field
			// is set on its own.
			get { return _spamCount; }
			set	{ _spamCount = value; }
		}

		/// <summary>
		/// The current count of low level spam messages (deliverd)
		/// </summary>
		public int SpamLowCount
		{
			// The three level counts break down SpamCount by level, but no code here keeps them in
			// step with it.
			get { return _spamLowCount; }
			set	{ _spamLowCount = value; }
		}

		/// <summary>
		/// The current medium level spam message count (deliverd)
		/// </summary>
		public int SpamMediumCount
		{
			get { return _spamMediumCount; }
			set	{ _spamMediumCount = value; }
		}

		/// <summary>
		/// The current hight level spam message count (deliverd)
		/// </summary>
		public int SpamHighCount
		{
			get { return _spamHighCount; }
			set	{ _spamHighCount = value; }
		}
	}
}

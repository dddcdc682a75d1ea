/*
 * Holds a mailing list's base settings as fields with defaults: moderator, posting permission,
 * size and hourly limits, password, subject and a set of on/off options.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class MailListBaseSettings
	{
		public string moderator = "";

		public string description = "";

		/// <summary>
		/// Posting defaults to subscribers only.
		/// </summary>
		public MailListPostOptions postingPermissions = MailListPostOptions.SubscribersOnly;

		/// <summary>
		/// Maximum size of the message
		/// </summary>
		public int maxMessageSize = 0;

		public int recipientsPerMessage = 0;

		/// <summary>
		/// The hourly message and bandwidth caps default to 5000 and 100, but their Enabled flags
		/// start false.
		/// </summary>
		public bool maxMessagesSentPerHourEnabled = false;

		public int maxMessagesSentPerHour = 5000;

		public bool maxSmtpOutBandwidthPerHourEnabled = false;

		public int maxSmtpOutBandwidthPerHour = 100;

		public string password = "";

		/// <summary>
		/// Gets or sets the Subject of the post
		/// </summary>
		public string subject = "";

		/// <summary>
		/// Of the boolean options, only the subscribe and unsubscribe emails default to true.
		/// </summary>
		public bool sendSubscribeEmail = true;

		public bool sendUnsubscribeEmail = true;

		public bool allowUnsubscribeViaSubject = false;

		public bool disableListCommand = false;

		public bool disableSubscriptions = false;

		public bool enableDigest = false;

		public bool enablePosterList = false;

		public bool prependSubject = false;

		public bool replyToList = false;
		
		public bool requirePassword = false;
		
		public bool useHeader = false;

		public bool useTrailer = false;

		public bool disabled = false;

	}

}

using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A mailing list's settings, kept in its list.xml.
	/// </summary>
	public class ListBaseSettings
	{
		public PostPermissionType postingPermissions = PostPermissionType.Subscribers;
		public int maxMessageSize = 0;
		public int recipientsPerMessage = 0;
		public bool maxMessagesSentPerHourEnabled = false;
		public int maxMessagesSentPerHour = 5000;
		public bool maxSmtpOutBandwidthPerHourEnabled = false;
		public int maxSmtpOutBandwidthPerHour = 100;
		public string password = "";
		public string subject = "";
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

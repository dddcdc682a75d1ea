using System;
using System.Collections.Generic;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains settings related to a given domain user.
	/// </summary>
	[Serializable]
	public class UserSettings
	{
		/// <summary>
		/// Determines whether or not images will load automatically, or if a message will require the user to click a link to view the images.
		/// </summary>
		public bool blockImages = false;
		/// <summary>
		/// Determines how many seconds the webmail client will wait between calls to check for new mail in the currently displayed folder
		/// </summary>
		public int messageRefreshRateInSeconds = 0;
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public bool disableReminders = false;
		/// <summary>
		/// Determines whether or not to request read and delivery receipts when sending a message.
		/// </summary>
		public bool requestReceipts = false;
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public bool plusAddressingEnabled = false;
		/// <summary>
		/// Enables or disables whether or not to monitor how many emails can be sent per hour for a user.
        /// See also <see cref="UserSettings.maxMessagesSentPerHour"/>
		/// </summary>
		public bool maxMessagesSentPerHourEnabled = false;
		/// <summary>
		/// Enables or disables whether or not to monitor how much bandwidth (megabytes) per hour a user can use for smtp outbound traffic.
        /// See also <see cref="UserSettings.maxSmtpOutBandwidthPerHour"/>
		/// </summary>
		public bool maxSmtpOutBandwidthPerHourEnabled = false;
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public bool disableGreylisting = false;
		/// <summary>
		/// Indicates whether or not the user is allowed to change their password.
		/// </summary>
		public bool lockPassword = false;
		/// <summary>
		/// Determines whether or not to delete all mail that is forwarded.
		/// See also <see cref="UserSettings.forwardingAddress"/>
		/// </summary>
		public bool deleteMailOnForward = false;
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public bool HideFromLdap = false;
		/// <summary>
		/// Determines what authentication method the user must enter to verify their identity.
		/// See also <see cref="AuthenticationType"/>
		/// </summary>
		public AuthenticationType AuthType;
		/// <summary>
		/// Determines what method to use when deleting messages.
		/// </summary>
		public DeleteOptionType DeleteOption;
		/// <summary>
		/// If using mail previews, determines how many lines to display.
		/// See also <see cref="UserSettings.previewUsePreview"/>
		/// </summary>
		public int PreviewLines = 0;
		/// <summary>
		/// Determines whether or not POP retrieval is enabled for a given account.
		/// </summary>
		public bool enablePopRetrieval;
		/// <summary>
		/// Determines whether or not the window scrolling is synchronized with the menu in the WebMail interface.
		/// </summary>
		public bool syncPanels = true;
		
		
		/// <summary>
		/// Determines whether or not to display the beginning of messages when changing folders in the webmail interface.
		/// </summary>
		public bool previewAutoPreview = true;
		
		/// <summary>
		/// Determines whether or not to show a preview of messages in a two or three panel interface in webmail.
		/// </summary>
		public bool previewOnRight = true;
		
		/// <summary>
		/// Determines whether or not to use a preview method when displaying messages in the web client.
		/// </summary>
		public bool previewUsePreview = true;
		
		/// <summary>
		/// Determines whether or not to open a message that is being viewed in a popup window in the web client.
		/// </summary>
		public bool openMessageInWindow = true;
		
		/// <summary>
		/// Determines whether or not the webmail interface will open calendars within a popup window
		/// </summary>
		public bool popupCalendars = true;
		
		/// <summary>
		/// Determines whether or not the webmail interface will open contacts within a popup window
		/// </summary>
		public bool popupContacts = true;
		
		/// <summary>
		/// Determines whether or not the webmail interface will open notes within a popup window
		/// </summary>
		public bool popupNotes = true;
		
		/// <summary>
		/// Determines whether or not the webmail interface will open tasks within a popup window
		/// </summary>
		public bool popupTasks = true;

		/// <summary>
		/// The number of messages to display per page.
		/// </summary>
		public int messagesPerPage = 20;

		/// <summary>
		/// This determines how far out to bring in upcoming events for the today page in WebMail
		/// </summary>
		public int upcomingEventsDuration = 3;

		/// <summary>
		/// The column that the user has chosen to sort their inbox by.
		/// </summary>
		public string sortBy = "InternalDate";
		
		/// <summary>
		/// Determines whether or not to sort in a descending order.
		/// </summary>
		public bool sortDescending = true;
		
		/// <summary>
		/// Determines how messages are displayed in the web client.
		/// </summary>
		public string viewMessagesAs = "html";

		/// <summary>
		/// Determines whether or not reminders will automatically pop up when a reminder is active.
		/// </summary>
		public bool autoPopupReminders = true;

		/// <summary>
		/// Determines whether or not to enable sounds in webmail.
		/// </summary>
		public bool enableSounds = true;

		/// <summary>
		/// This is the list of groups that the user has defined for calendar events
		/// </summary>
		public List<String> eventGroups = new List<string>();

		/// <summary>
		/// Determines how calendar events control the the sounds and reminders that are played.
		/// </summary>
		public List<AlertProfile> alertProfiles = new List<AlertProfile>();

		/// <summary>
		/// Deprecated, this is handled at the administrator level
		/// </summary>
		public bool autoRespondOnDirectMailOnly = true;

		/// <summary>
		/// Determines whether or not to use plain text or HTML when composing a message from the WebMail interface.
		/// </summary>
		public string composeMethod = "html";

		/// <summary>
		/// Determines the character encoding to use when sending a message.
		/// </summary>
		public int textEncoding = 28591;
		
		/// <summary>
		/// Determines the default font to use when composing a message from the web interface.
		/// See also <see cref="UserSettings.composeMethod"/> which be compose the message as plain text. 
		/// </summary>
		public string composeFont = "Tahoma";
		/// <summary>
		/// Determines the font size to use when composing a message from the web interface.
        /// See also <see cref="UserSettings.composeMethod"/> which be compose the message as plain text. 
		/// </summary>
		public string composeFontSize = "10pt";
		
		/// <summary>
		/// Determines whether or not to save a copy of a message in the Sent Items folder when sending a message.
		/// </summary>
		public bool saveCopyAsSent = true;

		/// <summary>
		/// Determines whether or not to open a new window for the new message when clicking new.
		/// </summary>
		public bool popupNewMessage = true;
		
		/// <summary>
		/// Determines whether or not to close a new message window after it is sent.
		/// </summary>
		public bool closeMessage = true;
		
		/// <summary>
		/// Determines whether or not to sign a message with the domain key when it is sent from the webmail interface.
		/// </summary>
		public bool enableDomainKeySigning = true;

		/// <summary>
		/// Determines whether or not to forward a message as an attachment, or as an inline message.
		/// </summary>
		public string forwardAs = "normal";

		/// <summary>
		/// Determines how often to save composing message in the web interface to the drafts folder in case of a disconnection or power failure.
		/// </summary>
		public int autoSaveDraftTime = 120000;
		
		/// <summary>
		/// Determines how much detail to display on a message in the web interface.
		/// </summary>
		public string headerDisplay = "basic";

		/// <summary>
		/// Determines the character to use in the web interface to indicate a message is replying to another message.
		/// </summary>
		public string replyMessageIndicator = ">";

		/// <summary>
		/// Determines whether or not to embed messages by default when replying to a message.
		/// </summary>
		public bool embedReplies = true;

		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public string plusAddressingFolder = "";

		/// <summary>
		/// If setting is enabled, this determines the maximum number of messages that may be sent by a user within a single hour.
		/// See also <see cref="UserSettings.maxMessagesSentPerHourEnabled"/>
		/// </summary>
		public int maxMessagesSentPerHour = 1000;

		/// <summary>
		/// If setting is enabled, this determines how many megabytes of smtp outbound traffic that the user can send within a single hour.
		/// See also <see cref="UserSettings.maxSmtpOutBandwidthPerHourEnabled"/>
		/// </summary>
		public int maxSmtpOutBandwidthPerHour = 100;
		
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public int timeZoneIndex = -1;

		/// <summary>
		/// Determines what default web page to navigate to when logging in.
		/// </summary>
		public string startupPage = "today";
		
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public bool scrollMenu = true;
		
		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public bool enableAnimations = true;
		
		/// <summary>
		/// Determines what dictionary language to use when spell checking in the webmail client.
		/// </summary>
		public string dictionaryLanguage = "";

		/// <summary>
		/// Determines the forwarding address if <see cref="UserSettings.deleteMailOnForward"/> is enabled.
		/// </summary>
		public string forwardingAddress = "";

		/// <summary>
		/// Determines where to automatically move spam.
		/// </summary>
		public string spamForwardOption = "none";

		/// <summary>
		/// Deprecated, kept for backwards compatibility
		/// </summary>
		public int MailboxSize = 100;

        /// <summary>
        /// The Windows domain that this user is associated with if using Windows authentication (WinAuth)
        /// </summary>
        public string WindowsDomainName = string.Empty;

        /// <summary>
        /// The Windows organizational unit that this user is associated with if using Windows authentication (WinAuth)
        /// </summary>
        public string WindowsDomainOU = string.Empty;

		/// <summary>
		/// An array of groups that this user is a member of
		/// </summary>
		public UserGroup[] UserGroups = new UserGroup[0];

		/// <summary>
		/// Create a new UserSettings. Defaults the alert profiles if there are none defined.
		/// </summary>
		public UserSettings()
		{
			// The catch makes construction succeed even when the default profile cannot be built;
			// in that case alertProfiles stays empty.
			try
			{
				// The count is always zero at this point, since the field initializer has just
				// created the list, so a default profile is added every time construction
				// succeeds.
				if (alertProfiles.Count == 0)
				{
					AlertProfile ap = AlertProfile.GetDefaultAlertProfile();
					alertProfiles.Add(ap);
				}
			}
			catch { }
		}
	}
}

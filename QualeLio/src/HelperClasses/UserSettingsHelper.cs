/*
 * Maps system-wide default mail settings onto per-user settings objects. GetSystemNewUserDefaults
 * reads the global settings from RemoteWrapper and copies each "default" field into a new
 * UserSettings. CopyDefaultUserSettings then writes a UserSettings into a user's mail settings and
 * mailbox forward list. The two methods do not share one field list. Fields that only the first
 * one fills are dropped by the second. Fields that only the second one reads carry whatever a new
 * UserSettings holds.
 */
using System;
using System.Web;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Has only static methods and keeps no state between calls.
	/// </summary>
	public class UserSettingsHelper
	{
		/// <summary>
		/// Copies the default user settings into the user's mail settings and forwarding list
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="mfl"></param>
		/// <param name="DefaultSettings"></param>
		public static void CopyDefaultUserSettings(ref UserMailSettingsData settings, ref MailboxForwardList mfl, UserSettings DefaultSettings)
		{
			#region Mail Settings
			//mail settings
			mfl.ForwardList = DefaultSettings.forwardingAddress.Replace(';', ',').Split(',');
			// The forward list was just built by splitting forwardingAddress on both ';' and ',':
			// "a@x;b@y,c@z" gives three entries, and an empty address gives one empty entry.
			// DeleteOnForward follows deleteMailOnForward.
			mfl.DeleteOnForward = DefaultSettings.deleteMailOnForward;

			settings.autoPopupReminders = DefaultSettings.autoPopupReminders;
			// autoRespondOnDirectMailOnly and enableAnimations are never set by
			// GetSystemNewUserDefaults. When the two methods are chained, these fields take the
			// values of a new UserSettings instead of a global default.
			settings.autoRespondOnDirectMailOnly = DefaultSettings.autoRespondOnDirectMailOnly;
			settings.autoSaveDraftTime = DefaultSettings.autoSaveDraftTime;
			settings.blockImages = DefaultSettings.blockImages;
			settings.composeFont = DefaultSettings.composeFont;
			settings.composeFontSize = DefaultSettings.composeFontSize;
			settings.composeMethod = DefaultSettings.composeMethod;
			// The names differ between the two types: DeleteOption lands in deleteOption.
			settings.deleteOption = DefaultSettings.DeleteOption;
			settings.dictionaryLanguage = DefaultSettings.dictionaryLanguage;
			settings.disableGreylisting = DefaultSettings.disableGreylisting;
			settings.disableReminders = DefaultSettings.disableReminders;
			settings.embedReplies = DefaultSettings.embedReplies;
			settings.enableAnimations = DefaultSettings.enableAnimations;
			settings.enableDomainKeySigning = DefaultSettings.enableDomainKeySigning;
			settings.enableSounds = DefaultSettings.enableSounds;
			settings.forwardAs = DefaultSettings.forwardAs;
			settings.headerDisplay = DefaultSettings.headerDisplay;
			// The mailbox size default is stored as maxSize on the user's settings.
			settings.maxSize = DefaultSettings.MailboxSize;
			settings.messagesPerPage = DefaultSettings.messagesPerPage;
			settings.maxMessagesSentPerHour = DefaultSettings.maxMessagesSentPerHour;
			settings.maxMessagesSentPerHourEnabled = DefaultSettings.maxMessagesSentPerHourEnabled;
			settings.maxSmtpOutBandwidthPerHour = DefaultSettings.maxSmtpOutBandwidthPerHour;
			settings.maxSmtpOutBandwidthPerHourEnabled = DefaultSettings.maxSmtpOutBandwidthPerHourEnabled;
			settings.messageRefreshRateInSeconds = DefaultSettings.messageRefreshRateInSeconds;
			settings.openMessageInWindow = DefaultSettings.openMessageInWindow;
			settings.popupNewMessage = DefaultSettings.popupNewMessage;
			settings.previewAutoPreview = DefaultSettings.previewAutoPreview;
			settings.previewOnRight = DefaultSettings.previewOnRight;
			settings.previewUsePreview = DefaultSettings.previewUsePreview;
			settings.replyMessageIndicator = DefaultSettings.replyMessageIndicator;
			settings.requestReceipts = DefaultSettings.requestReceipts;
			settings.saveCopyAsSent = DefaultSettings.saveCopyAsSent;
			settings.scrollMenu = DefaultSettings.scrollMenu;
			settings.sortBy = DefaultSettings.sortBy;
			settings.sortDescending = DefaultSettings.sortDescending;
			settings.startupPage = DefaultSettings.startupPage;
			settings.textEncoding = DefaultSettings.textEncoding;
			settings.timeZoneIndex = DefaultSettings.timeZoneIndex;
			settings.upcomingEventsDuration = DefaultSettings.upcomingEventsDuration;
			// AuthType, HideFromLdap, lockPassword, enablePopRetrieval, plusAddressing fields,
			// syncPanels and WindowsDomainName are not copied. Those values reach neither the mail
			// settings nor the forward list.
			settings.viewMessagesAs = DefaultSettings.viewMessagesAs;
			#endregion
		}

		//gets the default settings of a system
		public static UserSettings GetSystemNewUserDefaults(UserData USER)
		{
			// Makes one remote call per invocation for the given user, and the result is not
			// cached here.
			GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings(USER);

			// Fields not assigned below keep the values a new UserSettings starts with.
			UserSettings userSettings = new UserSettings();

			userSettings.AuthType = settings.defaultAuthType;
			userSettings.autoPopupReminders = settings.defaultAutoPopupReminders;
			userSettings.autoSaveDraftTime = settings.defaultAutoSaveDraftTime;
			userSettings.blockImages = settings.defaultBlockImages;
			userSettings.composeFont = settings.defaultComposeFont;
			userSettings.composeFontSize = settings.defaultComposeFontSize;
			userSettings.composeMethod = settings.defaultComposeMethod;
			// The forwarding pair (deleteMailOnForward and forwardingAddress below) is what
			// CopyDefaultUserSettings turns into the MailboxForwardList.
			userSettings.deleteMailOnForward = settings.defaultDeleteMailOnForward;
			userSettings.DeleteOption = settings.defaultDeleteOption;
			userSettings.dictionaryLanguage = settings.defaultDictionaryLanguage;
			userSettings.disableGreylisting = settings.defaultDisableGreylisting;
			userSettings.disableReminders = settings.defaultDisableReminders;
			userSettings.embedReplies = settings.defaultEmbedReplies;
			userSettings.enableDomainKeySigning = settings.defaultEnableDomainKeySigning;
			userSettings.enablePopRetrieval = settings.defaultUserEnablePopRetrieval;
			userSettings.enableSounds = settings.defaultEnableSounds;
			userSettings.forwardAs = settings.defaultForwardAs;
			userSettings.forwardingAddress = settings.defaultForwardingAddress;
			userSettings.headerDisplay = settings.defaultHeaderDisplay;
			userSettings.HideFromLdap = settings.defaultHideFromLdap;
			userSettings.lockPassword = settings.defaultLockPassword;
			userSettings.MailboxSize = settings.defaultMailboxSize;
			// The names differ between the two types: defaultMaxMessagesPerHour becomes
			// maxMessagesSentPerHour, and the bandwidth pair below maps the same way.
			userSettings.maxMessagesSentPerHour = settings.defaultMaxMessagesPerHour;
			userSettings.maxMessagesSentPerHourEnabled = settings.defaultMaxMessagesPerHourEnabled;
			userSettings.maxSmtpOutBandwidthPerHour = settings.defaultMaxSmtpOutBandwidthPerHour;
			userSettings.maxSmtpOutBandwidthPerHourEnabled = settings.defaultMaxSmtpOutBandwidthPerHourEnabled;
			userSettings.messageRefreshRateInSeconds = settings.defaultMessageRefreshRateInSeconds;
			userSettings.messagesPerPage = settings.defaultMessagesPerPage;
			userSettings.openMessageInWindow = settings.defaultOpenMessageInWindow;
			// The global field is named defaultPlusAddressingEnable, without a trailing "d".
			userSettings.plusAddressingEnabled = settings.defaultPlusAddressingEnable;
			userSettings.plusAddressingFolder = settings.defaultPlusAddressingFolder;
			userSettings.popupNewMessage = settings.defaultPopupNewMessage;
			userSettings.previewAutoPreview = settings.defaultPreviewAutoPreview;
			userSettings.previewOnRight = settings.defaultPreviewOnRight;
			userSettings.previewUsePreview = settings.defaultPreviewUsePreview;
			userSettings.replyMessageIndicator = settings.defaultReplyMessageIndicator;
			userSettings.requestReceipts = settings.defaultRequestReceipts;
			userSettings.saveCopyAsSent = settings.defaultSaveCopyAsSent;
			userSettings.scrollMenu = settings.defaultScrollMenu;
			userSettings.sortBy = settings.defaultSortBy;
			userSettings.sortDescending = settings.defaultSortDescending;
			userSettings.startupPage = settings.defaultStartupPage;
			userSettings.syncPanels = settings.defaultSyncPanels;
			userSettings.textEncoding = settings.defaultTextEncoding;
			userSettings.timeZoneIndex = settings.defaultTimeZoneIndex;
			userSettings.upcomingEventsDuration = settings.defaultUpcomingEventsDuration;
			userSettings.viewMessagesAs = settings.defaultViewMessagesAs;
			userSettings.WindowsDomainName = settings.defaultWindowsDomainName;

			return userSettings;
		}
	}
}

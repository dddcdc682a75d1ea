/*
 * Applies bulk configuration changes on a background thread: either domain-wide fields to every
 * domain, or user fields to the users (and optionally the new-user defaults) of one domain or of
 * all domains. Each public start method takes a static lock, and only when no worker thread is
 * alive does it store the request in shared static fields and start a parameterless worker; a call
 * made while a job runs is dropped without notice. The workers read those fields, walk the domains
 * and users from Mail.mailman, send each GlobalUpdate through a switch on its field type, and
 * save. Progress is published through a static flag and an index that GetGlobalUpdateStatus reads
 * without the lock. ListGlobalUpdateFields returns descriptive metadata for the domain-wide
 * fields.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Allows multiple domains' settings to be updated.
	/// </summary>
	public class GlobalUpdater
	{
		/// <summary>
		/// The single worker for every kind of job. A new job starts only when this is null or its
		/// thread has finished, which keeps two jobs from sharing the static fields below at the
		/// same time.
		/// </summary>
		private static Thread globalSettingsUpdateThread = null;
		/// <summary>
		/// Guards only the check-and-start in the three public start methods. The worker threads
		/// and GetGlobalUpdateStatus read and write the other fields without it.
		/// </summary>
		private static object globalUpdateLockObj = new object();
		/// <summary>
		/// The items of the current job, replaced by each start method. Both workers iterate it
		/// with foreach, so a null array makes the worker throw. The all-domain worker reads each
		/// item's field, and the user worker reads its userField.
		/// </summary>
		private static GlobalUpdate[] globalDomainUpdateItems = null;
		/// <summary>
		/// Progress marker written by the workers. In the all-domain worker it is the index of the
		/// current domain; in the user worker it is the index of the current user within the
		/// current domain's list. Each start method resets it to 0.
		/// </summary>
		private static int globalUpdateIndex = 0;
		/// <summary>
		/// Set true by the worker on its first line and false in its finally, not by the start
		/// methods. For a brief time after Start, the status can therefore still report that
		/// nothing is running.
		/// </summary>
		private static bool globalUpdateIsRunning = false;
		/// <summary>
		/// Set only by the workers that walk all domains and never cleared, so after such a job it
		/// keeps the last list. GetGlobalUpdateStatus uses its Count as the total.
		/// </summary>
		private static List<Domain> domainsList = null;
		/// <summary>
		/// Domain for the user worker to work on. The value "*" makes it walk every domain instead
		/// of looking one up. UpdateAllDomainSettings does not set it.
		/// </summary>
		private static string domainName = "";
		/// <summary>
		/// Name pattern passed unchanged to Domain.ListUsers. UpdateAllUserSettings sets it to "*",
		/// and UpdateUserSettings sets it to the user part of the address.
		/// </summary>
		private static string userName = "";
		/// <summary>
		/// Chooses in ChangeUserSettings whether the users, the domain's new-user defaults, or both
		/// are changed. The single-address start method always forces UserSettings.
		/// </summary>
		private static GlobalUserUpdateType userUpdateType = GlobalUserUpdateType.UserSettings;
		
		/// <summary>
		/// Gets the status of the currently running global update
		/// </summary>
		public static GlobalUpdateStatus GetGlobalUpdateStatus()
		{
			// A fresh status is built on each call. When no job runs, only isRunning is set and
			// the counts keep the defaults of GlobalUpdateStatus.
			GlobalUpdateStatus status = new GlobalUpdateStatus();
			if(globalUpdateIsRunning)
			{
				status.isRunning = true;
				// domainsList stays null until some job has walked all domains, and in that case
				// the total is reported as 0.
				status.totalUpdateCount = domainsList == null? 0:domainsList.Count;
				// The index is zero-based, so one is added. Example: with four domains, once an
				// item of the domain at index 2 has been saved, this reports 3 of 4. In the user
				// worker the index counts users inside the current domain, while the total still
				// comes from domainsList, which that worker sets only when it walks all domains.
				status.finishedCount = globalUpdateIndex + 1;
			}
			else
			{
				status.isRunning = false;
			}
			return status;
		}

		/// <summary>
		/// Update settings for all domains
		/// </summary>
		public static void UpdateAllDomainSettings(GlobalUpdate[] updateItems)
		{
			// Check and start happen under one lock, so two callers cannot both see no live thread
			// and start two workers over the same static fields.
			lock(globalUpdateLockObj)
			{
				// If a job is still running, the call returns without starting anything or storing
				// updateItems, and the caller gets no sign of it. IsAlive stays true from Start
				// until the worker method returns.
				if(globalSettingsUpdateThread == null || !globalSettingsUpdateThread.IsAlive)
				{
					// The fields are stored before Start, so the new thread sees this job's values
					// when it begins.
					globalUpdateIndex = 0;
					globalDomainUpdateItems = updateItems;
					// ThreadStart needs a parameterless method, so this binds to the private
					// worker of the same name, not to this public method.
					globalSettingsUpdateThread = new Thread(new ThreadStart(UpdateAllDomainSettings));
					// Start returns at once. The caller waits for nothing and learns of progress
					// only through GetGlobalUpdateStatus.
					globalSettingsUpdateThread.Start();
				}
			}
		}

		/// <summary>
		/// Updates all settings of the users for the specified domain.
		/// </summary>
		public static void UpdateAllUserSettings(GlobalUpdate[] updateItems, string domain, GlobalUserUpdateType updateType)
		{
			// Same guard as the other start methods: a running job of any kind blocks this one.
			lock(globalUpdateLockObj)
			{
				if(globalSettingsUpdateThread == null || !globalSettingsUpdateThread.IsAlive)
				{
					globalUpdateIndex = 0;
					globalDomainUpdateItems = updateItems;
					domainName = domain;
					// "*" is passed to ListUsers as the user pattern in each domain visited. If
					// domain is also "*", the worker walks every domain.
					userName = "*";
					// updateType decides whether users, the domain's new-user defaults, or both
					// are written, as resolved in ChangeUserSettings.
					userUpdateType = updateType;
					// Binds to the parameterless UpdateUserSettings worker. The public overload of
					// the same name takes two arguments and so cannot match ThreadStart.
					globalSettingsUpdateThread = new Thread(new ThreadStart(UpdateUserSettings));
					globalSettingsUpdateThread.Start();
				}
			}
		}

		/// <summary>
		/// Updates settings for the specified user.  Can use wildcards in the fields of the user's email address
		/// </summary>
		public static void UpdateUserSettings(GlobalUpdate[] updateItems, string email)
		{
			// Shares the lock and the running check with the other start methods, so it cannot
			// overlap with a domain-wide job either.
			lock(globalUpdateLockObj)
			{
				if(globalSettingsUpdateThread == null || !globalSettingsUpdateThread.IsAlive)
				{
					globalUpdateIndex = 0;
					globalDomainUpdateItems = updateItems;
					// Parser splits the address into its domain and user parts. If the domain part
					// is "*", the worker treats it as every domain.
					domainName = Parser.StripDomain(email);
					// The user part goes unchanged to ListUsers in each domain the worker visits.
					userName = Parser.StripUserName(email);
					// Fixed to UserSettings, so this path never touches a domain's new-user
					// defaults. The worker's defaults call for each domain then changes and saves
					// nothing.
					userUpdateType = GlobalUserUpdateType.UserSettings;
					globalSettingsUpdateThread = new Thread(new ThreadStart(UpdateUserSettings));
					globalSettingsUpdateThread.Start();
				}
			}
		}

		/// <summary>
		/// Update user settings threaded method
		/// </summary>
		private static void UpdateUserSettings()
		{
			try
			{
				// Set here, inside the thread, so the finally below clears it however this method
				// ends.
				globalUpdateIsRunning = true;
				// Compared exactly with "*". Any other value is looked up as the name of a single
				// domain.
				if(domainName != "*")
				{
					Domain domain = null;
					// When GetDomain returns false, nothing is changed and the job ends quietly,
					// with no error reported to the caller.
					if(Mail.mailman.GetDomain(domainName, out domain))
					{
						// The domain's new-user defaults are changed once, whether or not any
						// user matches.
						ChangeUserSettings(null, domain);
						// ListUsers gets the stored pattern, and the matching rules are those of
						// Domain.
						User[] users = domain.ListUsers(userName);
						// Users are changed one by one in list order, each saved before the next.
						// A throw on any user ends the whole job, leaving earlier users saved and
						// later ones untouched.
						for(int i = 0; i < users.Length; i++)
						{
							// A user that is not yet loaded is loaded before ChangeUserSettings
							// writes its fields and saves it.
							if(!users[i].IsLoaded)
								users[i].Load();
							ChangeUserSettings(users[i], null);
							// Written after the user is saved, so the status counts this user as
							// done. Example: with three matching users, after the second is saved
							// the index is 1 and the status reports 2.
							globalUpdateIndex = i;
						}
					}
				}
				else
				{
					// Used only when domainName is "*". The list is stored in the shared field so
					// GetGlobalUpdateStatus can report its Count as the total.
					domainsList = Mail.mailman.DomainsArr;
					// Domains are processed in list order. One failing domain ends the whole job,
					// because here the only catch surrounds the entire walk, unlike the per-domain
					// catch in the all-domain settings worker.
					for(int i = 0; i < domainsList.Count; i++)
					{
						// Same order as the single-domain branch: the domain's defaults first,
						// then each matching user.
						ChangeUserSettings(null, domainsList[i]);
						// The same user pattern is applied in every domain.
						User[] users = domainsList[i].ListUsers(userName);
						for(int j = 0; j < users.Length; j++)
						{
							if(!users[j].IsLoaded)
								users[j].Load();
							ChangeUserSettings(users[j], null);
							// The index restarts at 0 for each domain, because it counts users
							// inside the current domain rather than domains.
							globalUpdateIndex = j;
						}
					}
				}
			}
			catch
			{
				// A failure ends this job only. An exception that left the worker thread would
				// end the whole service.
			}
			finally
			{
				// Cleared last, whether the job finished, failed or found no domain.
				globalUpdateIsRunning = false;
			}
		}

		/// <summary>
		/// Changes the settings of a user
		/// </summary>
		private static void ChangeUserSettings(User user, Domain domain)
		{
			// The worker passes a domain only on its per-domain defaults call and a user only on
			// its per-user call, so on any one call at most one of the two flags can become true.
			bool updateDomain = false;
			if(domain != null)
				if(userUpdateType == GlobalUserUpdateType.UserDefaults || userUpdateType == GlobalUserUpdateType.Both)
					updateDomain = true;

			// The user's own settings are changed only when a user is supplied and the mode is
			// settingsOnly or settingsAndDefaults. In defaultsOnly mode the user is read and
			// loaded but not saved.
			bool updateUser = false;
			if(user != null)
				if(userUpdateType == GlobalUserUpdateType.UserSettings || userUpdateType == GlobalUserUpdateType.Both)
					updateUser = true;

			// Each item is applied to the defaults or to the user that was supplied. Saving
			// happens once, after all items, so each gets all the changes in a single save.
			foreach(GlobalUpdate updateItem in globalDomainUpdateItems)
			{
				if(updateDomain)
					UpdateDomainUserDefaults(domain, updateItem);
				if(updateUser)
					UpdateUserSettings(user, updateItem);
			}

			// The worker supplies the domain once per domain, so its defaults are saved once.
			if(updateDomain)
				domain.SaveSettings();
			if(updateUser)
				user.Save();
		}

		/// <summary>
		/// Update the selected user setting
		/// </summary>
		private static void UpdateUserSettings(User user, GlobalUpdate updateItem)
		{
			// Maps each user field onto the loaded User. Most go to user.Settings, while
			// ForwardingAddress, HideFromLdap, LockPassword, MailboxSize and
			// UserEnablePopRetrieval are written on the User itself. Only the value member that
			// matches the field's kind (boolValue, intValue or strValue) is read. A field with no
			// case is ignored.
			switch(updateItem.userField)
			{
				case GlobalUserUpdateFieldType.AutoPopupReminders:
					user.Settings.autoPopupReminders = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.AutoSaveDraftTime:
					// Numbers are stored without a range check, so zero or negative values are
					// written as given.
					user.Settings.autoSaveDraftTime = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.BlockImages:
					user.Settings.blockImages = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ComposeFont:
					user.Settings.composeFont = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.ComposeFontSize:
					user.Settings.composeFontSize = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.ComposeMethod:
					user.Settings.composeMethod = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.DeleteMailOnForward:
					user.Settings.deleteMailOnForward = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.DeleteOption:
					// Matched without regard to case after ToLowerInvariant. A value outside the
					// four names leaves the current option unchanged, and a null strValue throws,
					// which ends the whole job in the worker's catch. Example:
					// "MoveToDeletedFolder" becomes moveToDeletedItems.
					switch(updateItem.strValue.ToLowerInvariant())
					{
						case "autopurge":
							user.Settings.deleteOption = DeleteOptions.autoPurge;
							break;
						case "markdeleted":
							user.Settings.deleteOption = DeleteOptions.markDeleted;
							break;
						case "markdeletedandhide":
							user.Settings.deleteOption = DeleteOptions.markDeletedAndHide;
							break;
						case "movetodeletedfolder":
							user.Settings.deleteOption = DeleteOptions.moveToDeletedItems;
							break;
					}
					break;
				case GlobalUserUpdateFieldType.DictionaryLanguage:
					user.Settings.dictionaryLanguage = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.DisableGreylisting:
					user.Settings.disableGreylisting = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.DisableReminders:
					user.Settings.disableReminders = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.EmbedReplies:
					user.Settings.embedReplies = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.EnableDomainKeySigning:
					user.Settings.enableDomainKeySigning = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.EnableSounds:
					user.Settings.enableSounds = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ForwardAs:
					user.Settings.forwardAs = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.ForwardingAddress:
					// The whole forward list is replaced. Split does no trimming, so "one, two"
					// gives "one" and " two" with a leading space, and an empty string gives a
					// single empty entry.
					user.ForwardList = updateItem.strValue.Split(',');
					break;
				case GlobalUserUpdateFieldType.HeaderDisplay:
					// Only "basic" and "full" are recognised, in any letter case; other text
					// leaves the setting as it was. The defaults path parses the same field with
					// Enum.TryParse instead.
					switch(updateItem.strValue.ToLowerInvariant())
					{
						case "basic":
							user.Settings.headerDisplay = HeaderDisplayOptions.Basic;
							break;
						case "full":
							user.Settings.headerDisplay = HeaderDisplayOptions.Full;
							break;
					}
					break;
				case GlobalUserUpdateFieldType.HideFromLdap:
					user.HiddenFromLDAP = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.LockPassword:
					user.LockPassword = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.MailboxSize:
					// Written directly to the user's maxMailboxSize field, not to Settings, and
					// stored as given.
					user.maxMailboxSize = updateItem.intValue;
					break;
                // These four rate-limit fields have cases only in this switch.
                // UpdateDomainUserDefaults has none for them, so in defaults-only mode they change
                // nothing.
                case GlobalUserUpdateFieldType.MaxMessagesSentPerHourEnabled:
                    user.Settings.maxMessagesSentPerHourEnabled = updateItem.boolValue;
                    break;
                case GlobalUserUpdateFieldType.MaxMessagesSentPerHour:
                    user.Settings.maxMessagesSentPerHour = updateItem.intValue;
                    break;
                case GlobalUserUpdateFieldType.MaxSmtpOutBandwidthPerHourEnabled:
                    user.Settings.maxSmtpOutBandwidthPerHourEnabled = updateItem.boolValue;
                    break;
                case GlobalUserUpdateFieldType.MaxSmtpOutBandwidthPerHour:
                    user.Settings.maxSmtpOutBandwidthPerHour = updateItem.intValue;
                    break;
				case GlobalUserUpdateFieldType.MessageRefreshRateInSeconds:
					user.Settings.messageRefreshRateInSeconds = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.MessagesPerPage:
					user.Settings.messagesPerPage = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.OpenMessageInWindow:
					user.Settings.openMessageInWindow = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupCalendars:
					user.Settings.popupCalendars = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupContacts:
					user.Settings.popupContacts = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupNotes:
					user.Settings.popupNotes = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupTasks:
					user.Settings.popupTasks = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PlusAddressingEnable:
					user.Settings.plusAddressingEnabled = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PlusAddressingFolder:
					user.Settings.plusAddressingFolder = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.PopupNewMessage:
					user.Settings.popupNewMessage = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.CloseMessage:
					user.Settings.closeMessage = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PreviewAutoPreview:
					user.Settings.previewAutoPreview = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PreviewOnRight:
					user.Settings.previewOnRight = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PreviewUsePreview:
					user.Settings.previewUsePreview = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ReplyMessageIndicator:
					user.Settings.replyMessageIndicator = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.RequestReceipts:
					user.Settings.requestReceipts = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.SaveCopyAsSent:
					user.Settings.saveCopyAsSent = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ScrollMenu:
					user.Settings.scrollMenu = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.SortBy:
					// Five sort names are recognised without regard to case, and anything else
					// keeps the current sort. Example: "InternalDate" lowers to "internaldate" and
					// selects MessageSortingOptions.InternalDate.
					switch(updateItem.strValue.ToLowerInvariant())
					{
						case "date":
							user.Settings.sortBy = MessageSortingOptions.Date;
							break;
						case "from":
							user.Settings.sortBy = MessageSortingOptions.From;
							break;
						case "internaldate":
							user.Settings.sortBy = MessageSortingOptions.InternalDate;
							break;
						case "size":
							user.Settings.sortBy = MessageSortingOptions.Size;
							break;
						case "subject":
							user.Settings.sortBy = MessageSortingOptions.Subject;
							break;
					}
					break;
				case GlobalUserUpdateFieldType.SortDescending:
					user.Settings.sortDescending = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.StartupPage:
					user.Settings.startupPage = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.SyncPanels:
					user.Settings.syncPanels = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.TextEncoding:
					user.Settings.textEncoding = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.TimeZoneIndex:
					user.Settings.timeZoneIndex = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.UpcomingEventsDuration:
					user.Settings.upcomingEventsDuration = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.UserEnablePopRetrieval:
					user.enablePopRetrieval = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ViewMessagesAs:
					user.Settings.viewMessagesAs = updateItem.strValue;
					break;
			}
		}

		/// <summary>
		/// Update Default User Settings
		/// </summary>
		private static void UpdateDomainUserDefaults(Domain domain, GlobalUpdate updateItem)
		{
			// Mirrors the user switch but writes to domain.settings.NewUserDefaultSettings, the
			// values new users start with, and changes no existing user. Nothing is saved here;
			// ChangeUserSettings saves the domain after all items have been applied.
			switch(updateItem.userField)
			{
				case GlobalUserUpdateFieldType.AutoPopupReminders:
					domain.settings.NewUserDefaultSettings.autoPopupReminders = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.AutoSaveDraftTime:
					domain.settings.NewUserDefaultSettings.autoSaveDraftTime = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.BlockImages:
					domain.settings.NewUserDefaultSettings.blockImages = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ComposeFont:
					domain.settings.NewUserDefaultSettings.composeFont = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.ComposeFontSize:
					domain.settings.NewUserDefaultSettings.composeFontSize = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.ComposeMethod:
					domain.settings.NewUserDefaultSettings.composeMethod = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.DeleteMailOnForward:
					domain.settings.NewUserDefaultSettings.deleteMailOnForward = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.DeleteOption:
					// Unlike the user path, the raw string is stored as given, without being
					// checked against the four delete option names.
					domain.settings.NewUserDefaultSettings.DeletedMessageAction = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.DictionaryLanguage:
					domain.settings.NewUserDefaultSettings.dictionaryLanguage = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.DisableGreylisting:
					domain.settings.NewUserDefaultSettings.disableGreylisting = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.DisableReminders:
					domain.settings.NewUserDefaultSettings.disableReminders = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.EmbedReplies:
					domain.settings.NewUserDefaultSettings.embedReplies = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.EnableDomainKeySigning:
					domain.settings.NewUserDefaultSettings.enableDomainKeySigning = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.EnableSounds:
					domain.settings.NewUserDefaultSettings.enableSounds = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ForwardAs:
					domain.settings.NewUserDefaultSettings.forwardAs = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.ForwardingAddress:
					// The comma-separated text is kept as one string here, whereas the user path
					// splits it into a list.
					domain.settings.NewUserDefaultSettings.forwardingAddress = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.HeaderDisplay:
					// Enum.TryParse ignores case and also accepts numeric text. On failure it
					// still assigns through out, so the default becomes the enum's default value
					// rather than keeping its earlier value; the user path keeps the old value
					// instead.
					Enum.TryParse(updateItem.strValue, true, out domain.settings.NewUserDefaultSettings.headerDisplay);
					break;
				case GlobalUserUpdateFieldType.HideFromLdap:
					domain.settings.NewUserDefaultSettings.HideFromLdap = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.LockPassword:
					domain.settings.NewUserDefaultSettings.lockPassword = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.MailboxSize:
					// Goes to the MailboxSize member of the defaults, whereas the user path writes
					// maxMailboxSize on the User.
					domain.settings.NewUserDefaultSettings.MailboxSize = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.MessageRefreshRateInSeconds:
					domain.settings.NewUserDefaultSettings.messageRefreshRateInSeconds = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.MessagesPerPage:
					domain.settings.NewUserDefaultSettings.messagesPerPage = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.OpenMessageInWindow:
					domain.settings.NewUserDefaultSettings.openMessageInWindow = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupCalendars:
					domain.settings.NewUserDefaultSettings.popupCalendars = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupContacts:
					domain.settings.NewUserDefaultSettings.popupContacts = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupNotes:
					domain.settings.NewUserDefaultSettings.popupNotes = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PopupTasks:
					domain.settings.NewUserDefaultSettings.popupTasks = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PlusAddressingEnable:
					domain.settings.NewUserDefaultSettings.plusAddressingEnabled = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PlusAddressingFolder:
					domain.settings.NewUserDefaultSettings.plusAddressingFolder = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.PopupNewMessage:
					domain.settings.NewUserDefaultSettings.popupNewMessage = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.CloseMessage:
					domain.settings.NewUserDefaultSettings.closeMessage = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PreviewAutoPreview:
					domain.settings.NewUserDefaultSettings.previewAutoPreview = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PreviewOnRight:
					domain.settings.NewUserDefaultSettings.previewOnRight = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.PreviewUsePreview:
					domain.settings.NewUserDefaultSettings.previewUsePreview = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ReplyMessageIndicator:
					domain.settings.NewUserDefaultSettings.replyMessageIndicator = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.RequestReceipts:
					domain.settings.NewUserDefaultSettings.requestReceipts = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.SaveCopyAsSent:
					domain.settings.NewUserDefaultSettings.saveCopyAsSent = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ScrollMenu:
					domain.settings.NewUserDefaultSettings.scrollMenu = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.SortBy:
					// Parsed the same way as HeaderDisplay: any member name of the enum is
					// accepted in any case, and a failed parse overwrites the default with the
					// enum's default value.
					Enum.TryParse(updateItem.strValue, true, out domain.settings.NewUserDefaultSettings.sortBy);
					break;
				case GlobalUserUpdateFieldType.SortDescending:
					domain.settings.NewUserDefaultSettings.sortDescending = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.StartupPage:
					domain.settings.NewUserDefaultSettings.startupPage = updateItem.strValue;
					break;
				case GlobalUserUpdateFieldType.SyncPanels:
					domain.settings.NewUserDefaultSettings.syncPanels = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.TextEncoding:
					domain.settings.NewUserDefaultSettings.textEncoding = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.TimeZoneIndex:
					domain.settings.NewUserDefaultSettings.timeZoneIndex = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.UpcomingEventsDuration:
					domain.settings.NewUserDefaultSettings.upcomingEventsDuration = updateItem.intValue;
					break;
				case GlobalUserUpdateFieldType.UserEnablePopRetrieval:
					domain.settings.NewUserDefaultSettings.enablePopRetrieval = updateItem.boolValue;
					break;
				case GlobalUserUpdateFieldType.ViewMessagesAs:
					domain.settings.NewUserDefaultSettings.viewMessagesAs = updateItem.strValue;
					break;
			}
		}
		
		/// <summary>
		/// Threaded method that updates some or all of the settings for all domains
		/// </summary>
		private static void UpdateAllDomainSettings()
		{
			try
			{
				// Set inside the thread. The finally below clears it even if reading the domain
				// list throws, which happens outside the per-domain catch.
				globalUpdateIsRunning = true;
				// Stored in the shared field so GetGlobalUpdateStatus can use its Count as the
				// total.
				domainsList = Mail.mailman.DomainsArr;
				for(int i = 0; i < domainsList.Count; i++)
				{
					Domain domain = domainsList[i];
					// Each domain has its own try, so an exception in one domain stops only the
					// remaining items for that domain, and the loop goes on to the next domain.
					try
					{
						foreach(GlobalUpdate updateItem in globalDomainUpdateItems)
						{
							// Switches on field, the domain-wide kind, not on userField. An item
							// whose field has no case still reaches the save below.
							switch(updateItem.field)
							{
								case GlobalUpdateFieldType.LDAPPort:
									// Ports and limits are copied from intValue without range
									// checks, so a zero or negative value is stored as given.
									domain.settings.ldapPort = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.ImapPort:
									domain.settings.imapPort = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.IsSmtpAuthenticationRequired:
									domain.settings.isSmtpAuthRequired = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ListCommandAddress:
									domain.settings.listCommandAddress = updateItem.strValue;
									break;
								case GlobalUpdateFieldType.MaxAliases:
									domain.settings.maxAliases = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxDomainAliases:
									domain.settings.maxDomainAliases = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxLists:
									domain.settings.maxLists = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxMailboxSize:
									domain.settings.maxMailboxSize = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxMessageSize:
									domain.settings.maxMessageSize = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxRecipients:
									domain.settings.maxRecipients = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxSize:
									domain.settings.maxSize = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxUsers:
									domain.settings.maxUsers = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxPopRetrievalAccounts:
									domain.settings.maxPopRetrievalAccounts = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxMessagesSentPerHour:
									domain.settings.maxMessagesPerHour = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxMessagesSentPerHourEnabled:
									domain.settings.maxMessagesPerHourEnabled = updateItem.boolValue;
									break;
                                case GlobalUpdateFieldType.MaxSmtpOutBandwidthPerHour:
                                    domain.settings.maxSmtpOutBandwidthPerHour = updateItem.intValue;
                                    break;
                                case GlobalUpdateFieldType.MaxSmtpOutBandwidthPerHourEnabled:
                                    domain.settings.maxSmtpOutBandwidthPerHourEnabled = updateItem.boolValue;
                                    break;
                                case GlobalUpdateFieldType.MaxBouncesReceivedPerHour:
									domain.settings.maxBouncesReceivedPerHour = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MaxBouncesReceivedPerHourEnabled:
									domain.settings.maxBouncesReceivedPerHourEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.PopPort:
									domain.settings.popPort = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.RestrictAutoResponses:
									domain.settings.allowUnlimitedAutoResponders = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ServerIP:
									domain.settings.serverIP = updateItem.strValue;
									break;
								case GlobalUpdateFieldType.ShowContentFilteringMenu:
									domain.settings.showContentFilteringMenu = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowDomainAliasMenu:
									domain.settings.showDomainAliasMenu = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowListMenu:
									domain.settings.showListMenu = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowSpamMenu:
									domain.settings.showSpamMenu = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnablePopRetrieval:
									domain.settings.enablePopRetrieval = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowUserReports:
									domain.settings.showUserReports = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowDomainReports:
									domain.settings.showDomainReports = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.SmtpPort:
									domain.settings.smtpPort = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.AlternateSmtpPortEnabled:
									domain.settings.altSmtpPortEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.AlternateSmtpPort:
									domain.settings.altSmtpPort = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.LDAPDisallowOptOut:
									domain.settings.ldapDisallowOptOut = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.SpamForwardOption:
									// The text is lowered first, so "Medium" and "MEDIUM" both
									// match. Anything other than the four levels, including empty
									// text, falls to the default and sets none. A null strValue
									// throws and is caught by the per-domain catch.
									switch(updateItem.strValue.ToLowerInvariant())
									{
										case "none":
											domain.settings.spamForwardOption = MailStore.RelayForwardSpamType.none;
											break;
										case "low":
											domain.settings.spamForwardOption = MailStore.RelayForwardSpamType.forward;
											break;
										case "medium":
											domain.settings.spamForwardOption = MailStore.RelayForwardSpamType.forwardMaybe;
											break;
										case "high":
											domain.settings.spamForwardOption = MailStore.RelayForwardSpamType.forwardNot;
											break;
										default:
											domain.settings.spamForwardOption = MailStore.RelayForwardSpamType.none;
											break;
									}
									break;
								case GlobalUpdateFieldType.SpamRelayOption:
									// Same level mapping as SpamForwardOption: low gives forward,
									// medium gives forwardMaybe, high gives forwardNot, and any
									// other text gives none.
									switch(updateItem.strValue.ToLowerInvariant())
									{
										case "none":
											domain.settings.spamRelayOption = MailStore.RelayForwardSpamType.none;
											break;
										case "low":
											domain.settings.spamRelayOption = MailStore.RelayForwardSpamType.forward;
											break;
										case "medium":
											domain.settings.spamRelayOption = MailStore.RelayForwardSpamType.forwardMaybe;
											break;
										case "high":
											domain.settings.spamRelayOption = MailStore.RelayForwardSpamType.forwardNot;
											break;
										default:
											domain.settings.spamRelayOption = MailStore.RelayForwardSpamType.none;
											break;
									}
									break;
								// The priority fields come in pairs: a number and an Enabled flag.
								// Each is written by its own item, so changing one leaves its
								// partner as it was.
								case GlobalUpdateFieldType.MessagePriority:
									domain.settings.messagePriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MessagePriorityEnabled:
									domain.settings.messagePriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.AutoResponderPriority:
									domain.settings.messagePriority_AutoResponderPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.AutoResponderPriorityEnabled:
									domain.settings.messagePriority_AutoResponderPriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.BouncePriority:
									domain.settings.messagePriority_BouncePriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.BouncePriorityEnabled:
									domain.settings.messagePriority_BouncePriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EmailReportPriority:
									domain.settings.messagePriority_EmailReportPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.EmailReportPriorityEnabled:
									domain.settings.messagePriority_EmailReportPriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EventEmailPriority:
									domain.settings.messagePriority_EventEmailPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.EventEmailPriorityEnabled:
									domain.settings.messagePriority_EventEmailPriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.FirstRetryPriority:
									domain.settings.messagePriority_FirstRetryPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.FirstRetryPriorityEnabled:
									domain.settings.messagePriority_FirstRetryPriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.SecondRetryPriority:
									domain.settings.messagePriority_SecondRetryPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.SecondRetryPriorityEnabled:
									domain.settings.messagePriority_SecondRetryPriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.MailingListPriority:
									domain.settings.messagePriority_MailingListPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.MailingListPriorityEnabled:
									domain.settings.messagePriority_MailingListPriorityEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.PrioritySizeThreshold:
									domain.settings.messagePriority_SizeThreshold = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.SizeThresholdPriority:
									domain.settings.messagePriority_SizeThresholdPriority = updateItem.intValue;
									break;
								case GlobalUpdateFieldType.SizeThresholdEnabled:
									domain.settings.messagePriority_SizeThresholdEnabled = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.BypassGreylisting:
									domain.settings.bypassGreyListing = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.BypassForwardBlacklist:
									domain.settings.bypassForwardBlackList = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableEmailReports:
									domain.settings.enableEmailReports = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableSharedCalendars:
									domain.settings.sharedCalendars = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableSharedFolders:
									domain.settings.sharedFolders = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableSharedTasks:
									domain.settings.sharedTasks = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableSharedContacts:
									domain.settings.sharedContacts = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableSharedNotes:
									domain.settings.sharedNotes = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableSharedGAL:
									domain.settings.sharedGlobalAddressList = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.EnableDomainKeys:
									domain.settings.enableDomainKeySigning = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowCalendar:
									domain.settings.showCalendar = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowContacts:
									domain.settings.showContacts = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowNotes:
									domain.settings.showNotes = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.SyncML:
									domain.settings.syncML = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.ShowTasks:
									domain.settings.showTasks = updateItem.boolValue;
									break;
								case GlobalUpdateFieldType.CaRestrictionLevel:
									// The boolean picks one of two catch-all levels: true sets
									// catchAllsEnabled and false sets autoCatchAllsDisable. No
									// other level of the enum can be set through this field.
									domain.settings.caRestrictionLevel = updateItem.boolValue ? MailStore.CatchAllRestrictionLevel.catchAllsEnabled : MailStore.CatchAllRestrictionLevel.autoCatchAllsDisable;
									break;
							}
							// Saved after every item, not once per domain. Example: with items A,
							// B and C, if B throws on a domain, A stays saved, C is skipped, and
							// the loop moves on to the next domain.
							domain.SaveSettings();
							// Set after each save, so the status counts a domain as reached once
							// its first item is saved. With an empty item array, the index never
							// moves from 0.
							globalUpdateIndex = i;
						}
					}
					catch {}
				}
			}
			finally
			{
				// Cleared however the loop ends. Once the thread has also finished, a later start
				// call can begin a new job.
				globalUpdateIsRunning = false;
			}
		}


		/// <summary>
		/// Lists all possible update fields for Domain Update.
		/// </summary>
		public static GlobalUpdateField[] ListGlobalUpdateFields()
		{
			// Builds descriptive metadata only: nothing here reads or changes any setting. Entries
			// appear in the order they are added, and each name comes from
			// GlobalUpdateFieldType.ToString(), so renaming an enum member changes the name that
			// clients see.
			List<GlobalUpdateField> updateFields = new List<GlobalUpdateField>();

			// A new GlobalUpdateField is made before each entry and reassigned to the same
			// variable, so no two entries share one object.
			GlobalUpdateField field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ImapPort.ToString();
			field.type = "int";
			field.description = "Port used to access Imap4";
			// Defaults are stored as text, not as typed values, and type names the kind as plain
			// text, here "int".
			field.defaultValue = "143";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.IsSmtpAuthenticationRequired.ToString();
			field.type = "boolean";
			field.description = "Require smtp authentication to relay mail";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ListCommandAddress.ToString();
			field.type = "string";
			field.description = "Address at which mailing list commands are received";
			field.defaultValue = "stserv";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxAliases.ToString();
			field.type = "int";
			field.description = "Maximum number of aliases allowed";
			// Int32.MaxValue as text, "2147483647", is the default for several limits: the largest
			// value an Int32 can hold.
			field.defaultValue = Int32.MaxValue.ToString();
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxDomainAliases.ToString();
			field.type = "int";
			field.description = "Maximum number of domain aliases allowed";
			field.defaultValue = "10";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxLists.ToString();
			field.type = "int";
			field.description = "Maximum number of lists allowed";
			field.defaultValue = "0";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxMailboxSize.ToString();
			field.type = "int";
			// Sizes in this list are described in kilobytes, and the worker stores intValue as
			// given without converting it.
			field.description = "Maximum size of a mailbox in kilobytes";
			field.defaultValue = Int32.MaxValue.ToString();
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxMessageSize.ToString();
			field.type = "int";
			field.description = "Maximum allowed outgoing message size in kilobytes";
			field.defaultValue = Int32.MaxValue.ToString();
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxRecipients.ToString();
			field.type = "int";
			field.description = "Maximum number of recipients for one message";
			field.defaultValue = "100";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxSize.ToString();
			field.type = "int";
			field.description = "Maximum domain size in kilobytes";
			field.defaultValue = Int32.MaxValue.ToString();
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxUsers.ToString();
			field.type = "int";
			field.description = "Maximum number of users a domain can have";
			field.defaultValue = Int32.MaxValue.ToString();
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MaxPopRetrievalAccounts.ToString();
			field.type = "int";
			field.description = "Maximum number of pop retrieval accounts a domain can have";
			field.defaultValue = Int32.MaxValue.ToString();
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.PopPort.ToString();
			field.type = "int";
			field.defaultValue = "110";
			field.description = "Port used to access Pop";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.LDAPPort.ToString();
			field.type = "int";
			field.defaultValue = "389";
			field.description = "Port used to access LDAP";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.LDAPDisallowOptOut.ToString();
			field.type = "boolean";
			field.description = "Do not allow users to opt out from being listed in LDAP databases.";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SpamForwardOption.ToString();
			field.type = "string";
			field.description = "Prevents forwards to spam depicted senders.";
			// The worker accepts none, low, medium and high for this field and maps any other text
			// to none.
			field.defaultValue = "none";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SpamRelayOption.ToString();
			field.type = "string";
			field.description = "Prevents auto-responses to spam depicted senders.";
			field.defaultValue = "none";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MessagePriority.ToString();
			field.type = "int";
			field.description = "Priority level of messages sent by the domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MessagePriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables priority level for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.AutoResponderPriority.ToString();
			field.type = "int";
			field.description = "Priority level of auto-responder messages sent by the domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.AutoResponderPriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables auto-responder message priority level for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.BouncePriority.ToString();
			field.type = "int";
			field.description = "Priority level of bounce messages on behalf of the domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.BouncePriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables bounce message priority level for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.EmailReportPriority.ToString();
			field.type = "int";
			field.description = "Priority level of email report messages sent by the domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.EmailReportPriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables email report priority level for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.EventEmailPriority.ToString();
			field.type = "int";
			field.description = "Priority level of event generated email messages sent by the domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.EventEmailPriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables event generated message priority level for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.FirstRetryPriority.ToString();
			field.type = "int";
			// FirstRetryPriority covers the second or later delivery attempt and
			// SecondRetryPriority the third or later, so the names count retries while the
			// descriptions count attempts.
			field.description = "Priority level of messages sent by the domain on their second or later delivery attempt";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.FirstRetryPriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables priority level for the domain for message on their second or later delivery attempt";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SecondRetryPriority.ToString();
			field.type = "int";
			field.description = "Priority level of messages sent by the domain on their third or later delivery attempt";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SecondRetryPriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables priority level for the domain for message on their third or later delivery attempt";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MailingListPriority.ToString();
			field.type = "int";
			field.description = "Priority level of mailing list messages sent by the domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.MailingListPriorityEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables mailing list message priority level for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.PrioritySizeThreshold.ToString();
			field.type = "int";
			field.description = "Priority size threshold of message sent by a domain";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SizeThresholdPriority.ToString();
			field.type = "int";
			field.description = "Priority level of messages sent by the domain over the size threshold";
			field.defaultValue = "5";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SizeThresholdEnabled.ToString();
			field.type = "boolean";
			field.description = "Enables priority level on message over the size threshold for the domain";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ServerIP.ToString();
			field.type = "string";
			field.description = "IP Address the domain is bound to";
			field.defaultValue = "none";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowContentFilteringMenu.ToString();
			field.type = "boolean";
			field.description = "Grant access to content filtering";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowDomainAliasMenu.ToString();
			field.type = "boolean";
			field.description = "Grant access to domain aliases";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowListMenu.ToString();
			field.type = "boolean";
			field.description = "Grant access to mailing lists";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowSpamMenu.ToString();
			field.type = "boolean";
			field.description = "Grant access to spam filtering";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.EnablePopRetrieval.ToString();
			field.type = "boolean";
			field.description = "Grant access to pop retrieval";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowUserReports.ToString();
			field.type = "boolean";
			field.description = "Grant access to user level statistics";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowDomainReports.ToString();
			field.type = "boolean";
			field.description = "Grant access to domain level statistics";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableEmailReports.ToString();
			field.type = "boolean";
			field.description = "Allow reports to be scheduled or manually sent via email";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowCalendar.ToString();
			field.type = "boolean";
			field.description = "Grant access to calendar";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowContacts.ToString();
			field.type = "boolean";
			field.description = "Grant access to contacts";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowNotes.ToString();
			field.type = "boolean";
			field.description = "Grant access to notes";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SyncML.ToString();
			field.type = "boolean";
			field.description = "Grant access to SyncML";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.ShowTasks.ToString();
			field.type = "boolean";
			field.description = "Grant access to tasks";
			field.defaultValue = "true";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.CaRestrictionLevel.ToString();
			// Listed as boolean because the worker turns the boolean into one of two catch-all
			// levels rather than taking a level directly.
			field.type = "boolean";
			field.description = "Grant access to catch-alls";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.SmtpPort.ToString();
			field.type = "int";
			field.description = "Port used to access Smtp";
			field.defaultValue = "25";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.AlternateSmtpPortEnabled.ToString();
			field.type = "bool";
			field.description = "Enable an optional second port used to access Smtp";
			field.defaultValue = "false";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.AlternateSmtpPort.ToString();
			field.type = "int";
			field.description = "An optional second port used to access Smtp";
			field.defaultValue = "8025";
			updateFields.Add(field);

			field = new GlobalUpdateField();
			field.name = GlobalUpdateFieldType.BypassGreylisting.ToString();
			field.type = "boolean";
			field.description = "Bypass Greylisting";
			field.defaultValue = "false";
			updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.BypassForwardBlacklist.ToString();
            field.type = "boolean";
            field.description = "Bypass forward blacklist";
            field.defaultValue = "false";
            updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableSharedCalendars.ToString();
            field.type = "boolean";
            // The remaining entries cover the shared-resource fields, each written by its own case
            // in the all-domain worker.
            field.description = "Grant access to shared calendars (Enterprise Edition only)";
            field.defaultValue = "false";
            updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableSharedFolders.ToString();
            field.type = "boolean";
            field.description = "Grant access to shared folders (Enterprise Edition only)";
            field.defaultValue = "false";
            updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableSharedTasks.ToString();
            field.type = "boolean";
            field.description = "Grant access to shared tasks (Enterprise Edition only)";
            field.defaultValue = "false";
            updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableSharedContacts.ToString();
            field.type = "boolean";
            field.description = "Grant access to shared contacts (Enterprise Edition only)";
            field.defaultValue = "false";
            updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableSharedNotes.ToString();
            field.type = "boolean";
            field.description = "Grant access to shared notes (Enterprise Edition only)";
            field.defaultValue = "false";
            updateFields.Add(field);

            field = new GlobalUpdateField();
            field.name = GlobalUpdateFieldType.EnableSharedGAL.ToString();
            field.type = "boolean";
            field.description = "Grant access to global address list (Enterprise Edition only)";
            field.defaultValue = "false";
            updateFields.Add(field);

			// The array holds the entries in the order above. Some field types that the worker
			// accepts have no entry here, such as RestrictAutoResponses, EnableDomainKeys, and the
			// hourly message, bandwidth and bounce limits.
			return updateFields.ToArray();
		}
	}
}

/*
 * Declares the remoting contract for the mail service: users, domains, aliases, folders, messages,
 * address books, alerts, events, reports, mail lists, IP access and sharing, all as method
 * signatures with no state or implementation. Almost every member takes a session string as its
 * first argument. The exceptions include InitializeSession, Login, ChangeCredentials, IsKeyValid,
 * GetMIMEType, SetUserHasAlerts, the parameterless calendar lookup and main RSS reads,
 * GetSkinSettings, and most sharing members, which take a UserData instead. Most areas come as
 * Get/Set or Add/Update/Remove groups keyed by a domain name, an email address or a guid string.
 * The IPAccessDataType enum beside the interface gives each list kind three names over two values,
 * so a value turned back into text may come out under any of its three names.
 */
using System;
using System.Collections;
using EvbeDex.Events;
using EvbeDex.Common.Security;
using EvbeDex.ZallaLio.Remoting.DataClasses;
using EvbeDex.ZallaLio.Remoting.Sharing;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Information needed for the Ip Access management; the service names an allowed entry AllowMatch (white list) and a denied one DenyMatch (black list)
	/// </summary>
	public enum IPAccessDataType { WhiteList, BlackList, Whitelist = WhiteList, Blacklist = BlackList, AllowMatch = WhiteList, DenyMatch = BlackList }

	/// <summary>
	/// Each member is implicitly public and abstract, so an implementing class must supply every
	/// overload, including all four GetMessageListing variants and all three GetAddressBook
	/// variants.
	/// </summary>
	public interface IMail
	{
		//Email user
		void				AddUser(string sessionStr, string domainName, UserData userData);
		/// <summary>
		/// Takes a whole email address, whereas AddUser, DeleteUser and ListUsers take the domain
		/// name as its own argument, with the user name separate where one is needed.
		/// </summary>
		UserData			GetUser(string sessionStr, string emailAddress);
		void				UpdateUser(string sessionStr, string email, UserData userData);
		void				DeleteUser(string sessionStr, string domainName, string userName);
		UserData[]			ListUsers(string sessionStr, string domainName);
		/// <summary>
		/// Adds a search string to the domain-wide listing above; both overloads return UserData
		/// arrays and differ only by that third string.
		/// </summary>
		UserData[]			ListUsers(string sessionStr, string domainName, string searchStr);
		/// <summary>
		/// Returns the same UserSettings type that the second UpdateDomain overload accepts for a
		/// domain.
		/// </summary>
		UserSettings		GetNewUserDefaultSettings(string sessionStr, string domainName);
		/// <summary>
		/// Old and new passwords travel as plain strings keyed by email here, while Login and
		/// ChangeCredentials take names and passwords as byte arrays.
		/// </summary>
		void				SetPassword(string sessionStr, string email, string oldPassword, string newPassword);
		void				SetSecurityLevel(string sessionStr, string email, SecurityFlagsData securityFlagsData);
		MailboxForwardList	GetForwardList(string sessionStr, string emailAddress);
		/// <summary>
		/// Writes back the MailboxForwardList type that GetForwardList returns, keyed by the same
		/// email address.
		/// </summary>
		void				SetForwardList(string sessionStr, string emailAddress, MailboxForwardList forwardListData);
		string[]			GetUsersCategories(string sessionStr, string email);
		/// <summary>
		/// Categories are passed as one string array, the same shape GetUsersCategories returns.
		/// </summary>
		void				SetUsersCategories(string sessionStr, string email, string[] categories);
		
		// Domain
		string				GetDefaultDomainPath(string sessionStr, string domainName);
		/// <summary>
		/// Takes no separate name argument, unlike GetDomain, DeleteDomain, ReloadDomain and
		/// LoadDomain, which identify a domain by a name string.
		/// </summary>
		void				AddDomain(string sessionStr, DomainData domainData);
		DomainData			GetDomain(string sessionStr, string name);
		/// <summary>
		/// Besides the name, the caller passes deleteFiles explicitly on every call; no overload
		/// supplies a default for it.
		/// </summary>
		void				DeleteDomain(string sessionStr, string name, bool deleteFiles);
		void				RenameDomain(string sessionStr, string oldName, string newName);
		void				UpdateDomain(string sessionStr, string domainName, DomainData data);		
		/// <summary>
		/// This overload and the one above share their name and first two parameters and are told
		/// apart only by the third argument's type: DomainData or UserSettings.
		/// </summary>
		void				UpdateDomain(string sessionStr, string domainName, UserSettings newUserDefaults);		
		void				ReloadDomain(string sessionStr, string name);
		void				LoadDomain(string sessionStr, string name);
		DomainData[]		ListDomains(string sessionStr);
		/// <summary>
		/// Adds a search string to the list of all domains; the one-argument overload takes only
		/// the session.
		/// </summary>
		DomainData[]		ListDomains(string sessionStr, string searchStr);
		DomainSettingsData	GetDomainSettings(string sessionStr, string domainName);
		void				SetDomainSettings(string sessionStr, string domainName, DomainSettingsData settings);
		ContentFilterGroup[]		GetDomainContentFilters(string sessionStr, string domainName);
		/// <summary>
		/// Domain-level filters use the same ContentFilterGroup array type as the per-user filters
		/// set through SetUserContentFilters.
		/// </summary>
		void				SetDomainContentFilters(string sessionStr, string domainName, ContentFilterGroup[] filterGroups);
		/// <summary>
		/// Sets one variable by name and value per call, while GetDomainCustomVariables returns
		/// them all as an array; the user-level pair further down follows the same shape.
		/// </summary>
		void				SetDomainCustomVariable(string sessionStr, string domainName, string name, string val);
		CustomVariableData[]	GetDomainCustomVariables(string sessionStr, string domainName);

		// Domain admin
		UserData			GetPrimaryDomainAdmin(string sessionStr, string domainName);
		/// <summary>
		/// Names the admin by user name within the domain, while GetPrimaryDomainAdmin returns a
		/// full UserData.
		/// </summary>
		void				SetPrimaryDomainAdmin(string sessionStr, string domainName, string adminUserName);

		// Domain alias
		DomainAliasData[]	GetDomainAliases(string sessionStr, string domainName);
		/// <summary>
		/// The overload without a domain name takes only the session string and returns the same
		/// DomainAliasData array type as the per-domain one.
		/// </summary>
		DomainAliasData[]	GetDomainAliases(string sessionStr);
		void				AddDomainAlias(string sessionStr, string aliasName, string domainName, bool checkMx);
		/// <summary>
		/// Removes an alias by its name alone, while AddDomainAlias also takes the target domain
		/// and a checkMx flag.
		/// </summary>
		void				DeleteDomainAlias(string sessionStr, string aliasName);

		// Ldap
		LDAP_Group[]		LDAP_GetGroups(string sessionStr, string domain);
		LDAP_Group[]		LDAP_GetOtherGroups(string sessionStr, string domain);
		/// <summary>
		/// Single groups are addressed by a groupID string, while LDAP_DoesGroupExist takes a name
		/// string instead.
		/// </summary>
		LDAP_Group			LDAP_GetGroup(string sessionStr, string groupID);
		void				LDAP_AddGroup(string sessionStr, LDAP_Group group);
		void				LDAP_DeleteGroup(string sessionStr, string groupID);
		bool				LDAP_DoesGroupExist(string sessionStr, string name);
		bool				LDAP_IsAnonymousAccessEnabled(string sessionStr);
		/// <summary>
		/// Pairs with LDAP_IsAnonymousAccessEnabled as a get and set for one boolean setting.
		/// </summary>
		void				LDAP_SetAnonymousAccess(string sessionStr, bool enabled);
		string[]			LDAP_GetDefaultGroupDomains(string sessionStr);
		/// <summary>
		/// Takes the same string array shape that LDAP_GetDefaultGroupDomains returns.
		/// </summary>
		void				LDAP_UpdateDefaultGroupDomains(string sessionStr, string[] domains);

		// Other
		ContactData[]		GetActiveDirectoryUsers(string sessionStr, string fqdn, bool handleErrors);

		// Folder Lists
		Folder[]			ListFolders(string sessionStr, string emailAddress, bool recursive);
		/// <summary>
		/// Folder members address a folder by owner email plus folder name, with RenameFolder
		/// taking the new name as a fourth string.
		/// </summary>
		void				AddFolder(string sessionStr, string emailAddress, string folderName);
		void				DeleteFolder(string sessionStr, string emailAddress, string folderName);
		void				RenameFolder(string sessionStr, string emailAddress, string folderName, string newFolderName);
		FolderInfo			GetFolderInfo(string sessionStr, string emailAddress, string folderName);
		/// <summary>
		/// Returns a Folder, the element type of ListFolders, where GetFolderInfo returns the
		/// separate FolderInfo type for the same email and folder name.
		/// </summary>
		Folder				GetFolder(string sessionStr, string emailAddress, string folderName);

		// Logging
		string				SearchLogFile(string sessionStr, DateTime day, string type, string searchstring, bool related);
		/// <summary>
		/// Returns the log as raw bytes for a given day and type string, while SearchLogFile
		/// returns a single string and adds a search string and a related flag.
		/// </summary>
		byte[]				GetLogFile(string sessionStr, DateTime day, string type);
		
		//Messages
		MessageListing			GetMessageListing(string sessionStr, string emailAddress, string folderName);
		/// <summary>
		/// Adds a MessageSortType, whose zero value is Date, and a direction flag to the
		/// three-argument listing.
		/// </summary>
		MessageListing			GetMessageListing(string sessionStr, string emailAddress, string folderName, MessageSortType sortBy, bool sortAscending);
		/// <summary>
		/// Adds a separate ownerEmail plus startIndex and count, which makes it the only listing
		/// that takes both a requesting address and an owner.
		/// </summary>
		MessageListing			GetMessageListing(string sessionStr, string emailAddress, string ownerEmail, string folderName, int startIndex, int count, 
													MessageSortType sortBy, bool sortAscending);
		/// <summary>
		/// Has eight parameters like the ownerEmail overload above. The fourth argument's type
		/// decides which one a call binds to: a uint UID here, a string folder there. Only this one
		/// returns a CenteredMessageListing.
		/// </summary>
		CenteredMessageListing	GetMessageListing(string sessionStr, string emailAddress, string folderName, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending);
		MessageInfo				GetMessageInfo(string sessionStr, string emailAddress, string folderName, uint uid);
		/// <summary>
		/// startIndex and endIndex bound the results, and totalCount is a ref int, so the caller
		/// must assign it before the call and reads back whatever the implementation writes.
		/// </summary>
		MessageInfo[]			SearchMailbox(string sessionStr, string emailAddress,	string folderName, string[] searchArguments, int startIndex, int endIndex, ref int totalCount);
		/// <summary>
		/// Takes the requesting user and the folder owner as separate strings and has no paging or
		/// count parameters, unlike SearchMailbox.
		/// </summary>
		MessageInfo[]			SearchMappedMailbox(string sessionStr, string requestingUser, string folderOwner, string folderName, string[] searchArguments);
		MessageInfo[]			GetRecentMessageListing(string sessionStr, string emailAddress, string folderName);
		void					ExpungeMessages(string sessionStr, string emailAddress, string folderName);
		void					UpdateBayesianStatistics(string sessionStr);
		/// <summary>
		/// ReportHam and ReportSpam share one signature and name a single message by owner email,
		/// folder and uint UID.
		/// </summary>
		void					ReportHam(string sessionStr, string emailAddress, string folderName, uint uid);
		void					ReportSpam(string sessionStr, string emailAddress, string folderName, uint uid);
		/// <summary>
		/// Takes no UID, so the call names a whole folder of the given mailbox rather than one
		/// message.
		/// </summary>
		void					MoveMessagesToDeletedItems(string sessionStr, string email, string folder);
		
		
		/// <summary>
		/// UIDs are uint throughout, 0 to 4294967295, so a negative id cannot be passed without an
		/// explicit cast.
		/// </summary>
		void					StoreMessageFlags(string sessionStr, string emailAddress, string folderName, uint uid, MessageFlagsUpdateData messageFlags);
		MessageData				GetMessage(string sessionStr, string emailAddress, string folderName, uint messageUid);
		/// <summary>
		/// Same as the four-argument GetMessage with an extra markUnread flag; callers choose the
		/// overload by passing or omitting it.
		/// </summary>
		MessageData				GetMessage(string sessionStr, string emailAddress, string folderName, uint messageUid, bool markUnread);
		string					GetFullMessageText(string sessionStr, string emailAddress, string folderName, uint messageUid);
		/// <summary>
		/// Source and destination each have their own owner and folder, and the message is named by
		/// messageID, a uint like the UIDs elsewhere.
		/// </summary>
		void					CopyMessage(string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID);
		/// <summary>
		/// Selects one part of a message by an int partID on top of the usual owner, folder and
		/// UID.
		/// </summary>
		MessagePartData			GetMessagePart(string sessionStr, string emailAddress, string folderName, uint messageUid, int partID);

		// Sending Messages
		void								SendMessage( string sessionStr, string emailAddress, string[] recipientsArr, string messageText );
		/// <summary>
		/// recipientType is a free string, not an enum, so the compiler does not check its values;
		/// SendEmailToUsers takes the same kind of argument.
		/// </summary>
		void								SendReminder(string sessionStr, string recipientType, string recipient, string subject, string messageText);

		// Send Email
		void								SendEmailToUsers(string sessionStr, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html);

		// Send Message for system admin
		void								SendMessageForSysAdmin( string sessionStr, string fromAddress, string[] recipientsArr, string messageText );

		// Save draft message
		uint								SaveDraftMessage( string sessionStr, string emailAddress, string messageText );

		// Add to the activation log without changing the license key
		void								AddToActivationLog(string sessionStr, string activationOperation);


		/// <summary>
		/// Alias members are keyed by domain name plus a forwardName string, except Add and Update,
		/// which carry the alias in an AliasData.
		/// </summary>
		void								AddAlias(string sessionStr, string domainName, AliasData aliasData);
		void								DeleteAlias(string sessionStr, string domainName, string forwardName);
		AliasData							GetAlias(string sessionStr, string domainName, string forwardName);
		void								UpdateAlias(string sessionStr, string domainName, AliasData aliasData);
		/// <summary>
		/// Returns a non-generic ArrayList, so callers get object elements and must cast them.
		/// </summary>
		ArrayList							GetAliasList(string sessionStr, string domainName);

		
		//SyncML
		SyncMLDevice[]						GetSyncMLDevices(string sessionStr, string domainName, string userName);
		/// <summary>
		/// SyncML devices are addressed by domain, user name and device name, while AddSyncMLLog
		/// takes a full email address instead.
		/// </summary>
		SyncMLDevice						GetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName);
		void								SetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName, SyncMLDevice device);
		/// <summary>
		/// Takes the device object itself plus text and an int log level, rather than a device
		/// name.
		/// </summary>
		void								AddSyncMLLog(string sessionStr, string emailAddress, SyncMLDevice device, string text, int logLevel);
		void								DeleteSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName);

		// Calendars
		CalendarData						GetCalendarEvents(string sessionStr, string domainName, string userName, string calendarName);
		/// <summary>
		/// Takes the whole CalendarData for one named calendar of a user, the same type
		/// GetCalendarEvents returns.
		/// </summary>
		void								UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, CalendarData data);
		
		// Tasks
		TaskData							GetTasks(string sessionStr, string domainName, string userName, string taskName);
		/// <summary>
		/// Tasks follow the calendar shape: domain, user name, a name string and a whole TaskData.
		/// </summary>
		void								UpdateTasks(string sessionStr, string domainName, string userName, string taskName, TaskData data);

		
		/// <summary>
		/// Takes no session string, and the user is passed both as a UserData and as domain and
		/// name strings.
		/// </summary>
		void								SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts);

		// Calendar Lookup
		CalendarLookup						GetCalendarLookup();
		/// <summary>
		/// The update needs a session string, while GetCalendarLookup takes no arguments at all.
		/// </summary>
		void								UpdateCalendarLookup(string sessionStr, CalendarLookup data);

		// RSS
		RSSData								GetRSSFeeds(string sessionStr, string domainName, string userName);
		void								UpdateRSSFeeds(string sessionStr, string domainName, string userName, RSSData data);
		RSSData								GetMainRSSFeeds();
		/// <summary>
		/// As with calendar lookup, the main feed read takes no session while this update does;
		/// per-user feeds take domain and user name.
		/// </summary>
		void								UpdateMainRSSFeeds(string sessionStr, RSSData data);


		// Priority override
		PriorityOverride[]					GetPriorityOverrides(string sessionStr);
		PriorityOverride					GetPriorityOverride(string sessionStr, string address);
		void								AddPriorityOverride(string sessionStr, PriorityOverride priorityOverride);
		void								UpdatePriorityOverride(string sessionStr, PriorityOverride priorityOverride);
		/// <summary>
		/// Overrides are found and removed by an address string, while Add and Update carry the
		/// whole PriorityOverride.
		/// </summary>
		void								RemovePriorityOverride(string sessionStr, string address);
	
		// Notes
		void					UpdateNote(string sessionStr, string email, NoteData note);
		NoteData[]				GetNotes(string sessionStr, string email);
		/// <summary>
		/// Single notes are addressed by a noteGuid string under the owner's email, while
		/// UpdateNote and AddNote carry the whole NoteData.
		/// </summary>
		NoteData				GetNote(string sessionStr, string email, string noteGuid);
		void					AddNote(string sessionStr, string email, NoteData note);
		void					RemoveNote(string sessionStr, string email, string noteGuid);

		/// <summary>
		/// User, domain and system alert profiles each get the same five operations. User and
		/// domain members take an email string, system members only the session, and single
		/// profiles are fetched or removed by a profileGuid string.
		/// </summary>
		void					AddUserAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile);
		void					UpdateUserAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile);
		void					RemoveUserAlertProfile(string sessionStr, string email, string profileGuid);
		List<EvbeDex.Events.AlertProfile> GetUserAlertProfiles(string sessionStr, string email);
		EvbeDex.Events.AlertProfile		GetUserAlertProfile(string sessionStr, string email, string profileGuid);

		void					AddDomainAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile);
		void					UpdateDomainAlertProfile(string sessionStr, string email, EvbeDex.Events.AlertProfile profile);
		void					RemoveDomainAlertProfile(string sessionStr, string email, string profileGuid);
		List<EvbeDex.Events.AlertProfile>	GetDomainAlertProfiles(string sessionStr, string email);
		EvbeDex.Events.AlertProfile		GetDomainAlertProfile(string sessionStr, string email, string profileGuid);

		void					AddSystemAlertProfile(string sessionStr, EvbeDex.Events.AlertProfile profile);
		void					UpdateSystemAlertProfile(string sessionStr, EvbeDex.Events.AlertProfile profile);
		void					RemoveSystemAlertProfile(string sessionStr, string profileGuid);
		List<EvbeDex.Events.AlertProfile> GetSystemAlertProfiles(string sessionStr);
		EvbeDex.Events.AlertProfile		GetSystemAlertProfile(string sessionStr, string profileGuid);

		//events
		void									AddEventHook(string sessionStr, EvbeDex.Events.EventHook hook);
		void									RemoveEventHook(string sessionStr, string guid);
		/// <summary>
		/// Takes three separate bools for system, domain and user level, so all eight combinations
		/// can be passed, including all false.
		/// </summary>
		List<string>							GetEventCategories(string sessionStr, string domain, bool systemLevel, bool domainLevel, bool userLevel);
		List<EvbeDex.Events.EventHook>		GetEventHooksByOwner(string sessionStr, string owner);
		/// <summary>
		/// Hooks are added as whole EventHook objects and removed or fetched by guid string;
		/// GetEventHooksByOwner lists them by an owner string.
		/// </summary>
		EvbeDex.Events.EventHook			GetEventHookByGuid(string sessionStr, string guid);
		System.Collections.Generic.List<EvbeDex.Events.Event>	GetEventsByCategory(string sessionStr, string domain, string category);
		EvbeDex.Events.Event				GetEventByGuid(string sessionStr, string guid);
		/// <summary>
		/// Returns a Dictionary keyed by int, so each key occurs at most once in the result.
		/// </summary>
		Dictionary<int, EvbeDex.Events.Event>	GetEventList(string sessionStr);


		// Event Groups
		List<string>							GetUsersEventGroups(string sessionStr, string emailAddress);
		/// <summary>
		/// User, domain and system event groups each come as a List&lt;string&gt; get and set pair,
		/// and popup alerts follow the same pattern with List&lt;PopupAlertItem&gt;.
		/// </summary>
		void									SetUsersEventGroups(string sessionStr, string emailAddress, List<string> eventGroups);
		List<PopupAlertItem>					GetUsersPopupAlerts(string sessionStr, string emailAddress);
		void									SetUsersPopupAlerts(string sessionStr, string emailAddress, List<PopupAlertItem> eventGroups);

		List<PopupAlertItem>					GetDomainsPopupAlerts(string sessionStr, string domain);
		void									SetDomainsPopupAlerts(string sessionStr, string domain, List<PopupAlertItem> eventGroups);

		List<PopupAlertItem>					GetSystemPopupAlerts(string sessionStr);
		void									SetSystemPopupAlerts(string sessionStr, List<PopupAlertItem> eventGroups);

		/// <summary>
		/// Takes a list of addresses and returns a Dictionary from string to int; keys are unique,
		/// so a repeated address can appear only once in the result.
		/// </summary>
		Dictionary<string, int>					CheckForActiveAlerts(string sessionStr, List<string> addresses);

		List<string>							GetDomainsEventGroups(string sessionStr, string domain);
		void									SetDomainsEventGroups(string sessionStr, string domain, List<string> eventGroups);
		List<string>							GetSystemEventGroups(string sessionStr);
		void									SetSystemEventGroups(string sessionStr, List<string> eventGroups);


		//UserMailSettings
		UserMailSettingsData					GetUsersMailSettings(string sessionStr, string emailAddress);
		/// <summary>
		/// Pairs with GetUsersMailSettings, using the same UserMailSettingsData type and email key.
		/// </summary>
		void									SetUsersMailSettings(string sessionStr, string emailAddress, UserMailSettingsData settings);

		//Filtering
		ContentFilterGroup[]	GetUserContentFilters(string sessionStr, string emailAddress);
		void					SetUserContentFilters(string sessionStr, string emailAddress, ContentFilterGroup[] filterGroups);

		//Auto Response
		UserAutoResponseData GetUsersAutoResponseSettings(string sessionStr, string email);
		/// <summary>
		/// Auto-response settings travel as one UserAutoResponseData per email address in both
		/// directions.
		/// </summary>
		void SetUsersAutoResponseSettings(string sessionStr, string email, UserAutoResponseData responseData);

		//Pop Retrieval for users
		PopAccount[]	GetUsersPopAccounts(string sessionStr, string email);
		/// <summary>
		/// POP accounts are fetched and removed by a guid string under the user's email, while add
		/// and update take the whole PopAccount.
		/// </summary>
		PopAccount		GetUsersPopAccount(string sessionStr, string email, string guid);
		void			AddUserPopAccount(string sessionStr, string email, PopAccount popAccount);
		void			UpdateUserPopAccount(string sessionStr, string email, PopAccount popAccount);
		void			RemoveUsersPopAccount(string sessionStr, string email, string popAccountGuid);
		/// <summary>
		/// The only POP member keyed by domain instead of email; it returns a plain int.
		/// </summary>
		int				GetPopRetrievalCountForDomain(string sessionStr, string domainName);

	    void SetUserCustomVariable(string sessionStr, string emailAddress, string name, string val);
	    CustomVariableData[] GetUserCustomVariables(string sessionStr, string emailAddress);

		//Interchange
		ContactData				GetContactFromAddressBook(string session, string email, string id);
		void					DeleteContactFromAddressBook(string session, string email, string id);
		/// <summary>
		/// The paged overload: contacts, groups, favorites and count are out parameters, so the
		/// implementation must assign all four before returning normally and the caller need not
		/// initialize them. startIndex, endIndex and category narrow the request.
		/// </summary>
		void					GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites,
												int startIndex, int endIndex, string category, out int count);
		/// <summary>
		/// The only address book overload that returns its result directly, and it returns contacts
		/// without groups or favorites.
		/// </summary>
		ContactData[]			GetAddressBook(string sessionStr, string emailAddress);
		/// <summary>
		/// Same three out parameters as the paged overload, without range, category or count.
		/// </summary>
		void					GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites);
		DataClasses.GALCache	GetGAL(string session, string domain);
		/// <summary>
		/// Writes the GALCache type that GetGAL returns for a domain; the type is qualified through
		/// the DataClasses namespace, which the using directive also imports.
		/// </summary>
		void					SetGAL(string session, string domainName, DataClasses.GALCache dcgc);
		/// <summary>
		/// Takes contacts, groups and favorites together, the same three pieces the out overloads
		/// of GetAddressBook hand back.
		/// </summary>
		void					SetAddressBook(string sessionStr, string emailAddress, ContactData[] addressBook, ContactGroupData[] groups, ContactGroupData favorites);
		void					AddContactToAddressBook(string session, string email, ContactData contact);
		/// <summary>
		/// The domain book has contacts and groups but no favorites, both as out parameters.
		/// </summary>
		void					GetDomainAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups);
		void					SetDomainAddressBook(string sessionStr, string emailAddress, ContactData[] addressBook, ContactGroupData[] groups);
		void					AddContactToDomainAddressBook(string session, string email, ContactData contact);

		SystemAdminQuickStats	GetSystemAdminQuickStats(string sessionStr);
		/// <summary>
		/// The service's system notifications raised since the last call (each is handed out once).
		/// </summary>
		ServerNotificationData[]	GetNotifications(string sessionStr);
		void					FlushDNS(string sessionStr);
		
		//GlobalSettings
		GlobalMailSettingsData		GetGlobalMailSettings(string sessionStr);
		/// <summary>
		/// Global mail and spam settings are each one settings object, read and written with only
		/// the session string.
		/// </summary>
		void						SetGlobalMailSettings(string sessionStr, GlobalMailSettingsData globalSettings);

		//Spam Settings
		SpamCheckData[]		GetAvailableSpamChecks(string sessionStr);
		SpamSettingsData	GetGlobalSpamSettings(string sessionStr);
		void				SetGlobalSpamSettings(string sessionStr, SpamSettingsData spamSettingsData);

		//MailGateway
		string[]			GetSmarthostServers(string sessionStr);
		/// <summary>
		/// Smarthost servers are exchanged as a string array, as are the grey list bypass entries
		/// below.
		/// </summary>
		void				SetSmarthostServers(string sessionStr, string[] servers);

		//Skin Settings
		SkinSettingsData	GetSkinSettings(string domainName);

		//Grey List
		string[]			GetGreyListBypass(string sessionStr);
		void				SetGreyListBypass(string sessionStr, string[] newBypassArr);
		
		//User Groups
		void					RemoveUserGroup(string sessionStr, string domainName, string guid);
		void					AddUserGroup(string sessionStr, string domainName, UserGroup userGroupToAdd);
		void					UpdateUserGroup(string sessionStr, string domainName, UserGroup userGroup);
		/// <summary>
		/// Looks groups up by a member's user name within a domain, while the other group members
		/// use a guid string.
		/// </summary>
		UserGroup[]				GetUserGroupsByUser(string sessionStr, string domainName, string userName, bool includeUserNames);
		UserGroup				GetUserGroup(string sessionStr, string domainName, string guid);
		UserGroupCollection		GetUserGroupCollection(string sessionStr, string domainName);

		//Domain Forwarding
		DomainForwardingData		GetDomainForwarding(string sessionStr, bool includeDomains);
		void						SetDomainForwarding(string sessionStr, DomainForwardingData domainForwarding);
		DomainForwardingBlockData	GetDomainForwardingBlock(string sessionStr, int blockID);
		void						SetDomainForwardingBlock(string sessionStr, int blockID, string targetAddress, string[] domains, bool bypassGreylist);
		/// <summary>
		/// Takes the same target address, domain array and bypassGreylist flag as
		/// SetDomainForwardingBlock, but no blockID.
		/// </summary>
		void						AddDomainForwardingBlock(string sessionStr, string targetAddress, string[] domains, bool bypassGreylist);
		void						DeleteDomainForwardingBlock(string sessionStr, int blockID);

		//IP Access
		void						SetIpAccess(string sessionStr, IPAccessData[] ipAccessDataArr, ServerType serverType);
		IPAccessData[]				GetIpAccess(string sessionStr, ServerType serverType);
		void						SetTemporaryIPBlockingList(string sessionStr, TemporaryIPBlockingData[] tbd);
		TemporaryIPBlockingData[]	GetTemporaryIPBlockingList(string sessionStr);
		/// <summary>
		/// Unblocking an IP takes a ServerType, while UnblockSender below takes only the sender
		/// string.
		/// </summary>
		void						UnblockIP(string sessionStr, string IP, ServerType serverType);
		IpBlockInfo[]				GetCurrentlyBlockedIPs(string sessionStr, ServerType serverType);
		SenderBlockInfo[]			GetCurrentlyBlockedSenders(string sessionStr);
		void						UnblockSender(string sessionStr, string sender);
		
		//Message Archives
		MessageArchiveRule[]		GetDomainArchiveRules(string sessionStr);
		/// <summary>
		/// Archive rules are exchanged as one whole MessageArchiveRule array with no domain
		/// argument.
		/// </summary>
		void						SetDomainArchiveRules(string sessionStr, MessageArchiveRule[] archiveRules);
		bool						VerifyPath( string sessionStr, string path );

		//Email Reports
		void						SendEmailReport(string sessionStr, string id);

		//Email Reports
		EmailReport[]				GetEmailReports(string sessionStr);
		/// <summary>
		/// These report members take no email string. The overloads from SendEmailReport with an
		/// email add an email string before the id, and since every argument is a string, only the
		/// argument count tells them apart.
		/// </summary>
		EmailReport					GetEmailReport(string sessionStr, string guid);
		void						AddEmailReport(string sessionStr, EmailReport Report);
		void						UpdateEmailReport(string sessionStr, EmailReport Report);
		void						RemoveEmailReport(string sessionStr, string guid);
		/// <summary>
		/// For example, GetEmailReport(s, a, b) binds to the per-email overload and
		/// GetEmailReport(s, a) to the system one, whatever the strings contain.
		/// </summary>
		void						SendEmailReport(string sessionStr, string email, string id);
		EmailReport[]				GetEmailReports(string sessionStr, string email);
		EmailReport					GetEmailReport(string sessionStr, string email, string idReport);
		void						AddEmailReport(string sessionStr, string email, EmailReport emailReport);
		void						UpdateEmailReport(string sessionStr, string email, EmailReport emailReport);
		void						RemoveEmailReport(string sessionStr, string email, string idReport);

		//Favorite Reports
		FavoriteReport[]			GetFavoriteReports(string sessionStr, string email);
		FavoriteReport				GetFavoriteReport(string sessionStr, string email, string idReport);
		void						AddFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport);
		void						UpdateFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport);
		void						RemoveFavoriteReport(string sessionStr, string email, string idReport);

		//Custom Reports
		CustomReport[]				GetCustomReports(string sessionStr, string email);
		CustomReport				GetCustomReport(string sessionStr, string email, string idReport);
		void						AddCustomReport(string sessionStr, string email, CustomReport customReport);
		void						UpdateCustomReport(string sessionStr, string email, CustomReport customReport);
		void						RemoveCustomReport(string sessionStr, string email, string idReport);

		//Usage Reports
		DomainStatDataResult		GetStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest);
		/// <summary>
		/// Domain stats take a DomainStatRequest and user stats a UserStatRequest; the By members
		/// return arrays and the Total members a single result.
		/// </summary>
		UserStatDataResult			GetStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest);
		DomainStatResult[]			GetStatsByDomain(string sessionStr, DomainStatRequest statRequest);
		UserStatResult[]			GetStatsByUser(string sessionStr, string domainName, UserStatRequest statRequest);
		UserStatResult				GetTotalStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest);
		DomainStatResult			GetTotalStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest);

		//Disk Usage
		DiskSpaceUsage[]		DiskUsageByDomain(string sessionStr);
		/// <summary>
		/// Disk usage comes as arrays by domain or by user within a domain, and as a single
		/// DiskSpaceUsage for one domain or one email.
		/// </summary>
		DiskSpaceUsage			DiskUsageForDomain(string sessionStr, string domainName);
		DiskSpaceUsage[]		DiskUsageByUser(string sessionStr, string domainName);
		DiskSpaceUsage			DiskUsageForUser(string sessionStr, string email);

		//Gateways
		Gateway[]				GetGatewayList(string sessionStr);
		/// <summary>
		/// Gateways are fetched and removed by guid string, while add and update take the whole
		/// Gateway.
		/// </summary>
		Gateway					GetGateway(string sessionStr, string guid);
		void					AddGateway(string sessionStr, Gateway gateway);
		void					UpdateGateway(string sessionStr, Gateway gateway);
		void					RemoveGateway(string sessionStr, string guid);

		//Session Keys and login
		LastLoginUser[]			GetLastLoginTimes(string session, DateTime start);
		/// <summary>
		/// Needs no session: the MIME type is looked up from a file extension string alone.
		/// </summary>
		string					GetMIMEType(string fileExt);
		/// <summary>
		/// Takes no arguments and returns a string; Login takes a string named initializationStr in
		/// place of a session string.
		/// </summary>
		string					InitializeSession();
		Credential				GetCredentials(string sessionStr); 
		/// <summary>
		/// Takes current and new name and password as byte arrays plus a string key, and reports
		/// the outcome as a bool instead of returning void.
		/// </summary>
		bool					ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword);
		/// <summary>
		/// Email address and password arrive as byte arrays, not strings, and the caller passes
		/// recordLogin on every call; the result is a UserData.
		/// </summary>
		UserData				Login(string initializationStr, byte[] emailAddress, byte[] password, bool recordLogin);
		bool					IsKeyValid(string key);
		/// <summary>
		/// IsKeyValid checks a key string and IsSessionValid a session string; both return bool and
		/// take no other argument.
		/// </summary>
		bool					IsSessionValid(string sessionStr);

		//Smtp Kill Items
		SmtpKillItem[]			GetSmtpKillItems(string sessionStr);
		/// <summary>
		/// Kill items are exchanged as a whole SmtpKillItem array with only the session string.
		/// </summary>
		void					SetSmtpKillItems(string sessionStr, SmtpKillItem[] items);

		//Global updates
		GlobalUpdateField[]		ListGlobalUpdateFields(string sessionStr);
		void					UpdateAllDomainSettings(string sessionStr, GlobalUpdate[] updateItems);
		/// <summary>
		/// Per-user updates take a domain and a GlobalUserUpdateType, while UpdateUserSettings
		/// below targets one email; all three update calls take GlobalUpdate arrays.
		/// </summary>
		void					UpdateAllUserSettings(string sessionStr, string domain, GlobalUserUpdateType updateType, GlobalUpdate[] updateItems);
		void					UpdateUserSettings(string sessionStr, string email, GlobalUpdate[] updateItems);
		/// <summary>
		/// Returns a GlobalUpdateStatus for the session with no other argument, separately from the
		/// update calls above.
		/// </summary>
		GlobalUpdateStatus		GetGlobalUpdateStatus(string sessionStr);

		//Mail Lists
		string[]				GetMailListSubscribers(string sessionStr, string listAddress);
		/// <summary>
		/// Regular and digest subscribers have parallel Get, Set, Add and Remove members with
		/// identical signatures, so a call to the wrong family still compiles.
		/// </summary>
		void					SetMailListSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void					AddMailListSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void					RemoveMailListSubscribers(string sessionStr, string listAddress, string[] subscribers);
		string[]				GetMailListDigestSubscribers(string sessionStr, string listAddress);
		void					SetMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void					AddMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers);
		void					RemoveMailListDigestSubscribers(string sessionStr, string listAddress, string[] subscribers);
		/// <summary>
		/// Creates a list from a domain name and list name plus moderator and description. The
		/// other list members take the full list address, except GetMailListNames, which takes a
		/// domain.
		/// </summary>
		void					AddMailList(string sessionStr, string domainName, string listName, string moderator, string description);
		void					DeleteMailList(string sessionStr, string listAddress);
		MailListBaseSettings	GetMailListMainSettings(string sessionStr, string listAddress);
		void					SetMailListMainSettings(string sessionStr, string listAddress, MailListBaseSettings settings);
		MailListDigestSettings	GetMailListDigestSettings(string sessionStr, string listAddress);
		void					SetMailListDigestSettings(string sessionStr, string listAddress, MailListDigestSettings settings);
		MailListListingItem[]	GetMailListNames(string sessionStr, string domainName);
		/// <summary>
		/// fileType picks a MailListFileType, whose values run from Header (0) to Subscribers (13).
		/// </summary>
		void					SetMailListFile(string sessionStr, string listAddress, MailListFileType fileType, string text);
		string					GetMailListFile(string sessionStr, string listAddress, MailListFileType fileType);
		string[]				GetMailListPosterList(string sessionStr, string listAddress); 
		void					SetMailListPosterList(string sessionStr, string listAddress, string[] posterList);
		string[]				GetMailListKillList(string sessionStr, string listAddress);
		/// <summary>
		/// Poster and kill lists are plain string arrays, read and written per list address.
		/// </summary>
		void					SetMailListKillList(string sessionStr, string listAddress, string[] killList);

		//Forward Black List
		void					SetForwardBlackList(string sessionStr, string[] forwardBlackList);
		/// <summary>
		/// The forward black list is one global string array that takes only the session string.
		/// </summary>
		string[]				GetForwardBlackList(string sessionStr);

		//DKIM DNS
		bool					TestDomainKeyDns(string sessionStr, string domainName, string selector, string publicPemKey);

		// Diagnostics
		MailboxInformation GetMailboxInformation(string sessionStr, string email);
		/// <summary>
		/// Like GetMailboxInformation, ClearFolder names a mailbox by email, and it adds a folder
		/// name; the other three diagnostics take only the session string.
		/// </summary>
		void ClearFolder(string sessionStr, string email, string folderName);
		void ForceGarbageCollection(string sessionStr);
		void CleanCache(string sessionStr);
		void FreeMemory(string sessionStr);

		// Sharing
		bool IsItemShared(UserData owner, SharingItem item, string shareID);
		ShareUser[] GetShareUsers(UserData owner, SharingItem sharingItem, string shareID);
		void ShareItem(UserData itemOwner, SharingItem sharingItem, string shareID, ShareUser[] shareusers);
		/// <summary>
		/// The bool comes before shareuserID here but after it in GetShareUser, so the two calls
		/// take the same pair in opposite order.
		/// </summary>
		void RemoveShareuserFromShare(UserData owner, SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID);
		ShareUser GetShareUser(UserData owner, SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup);
		ShareConnectorData[] GetUsersShareConnectors(string sessionStr, string emailAddress);
		ShareConnectorData[] GetSharesAvailableToUser(UserData user);
		ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, SharingItem item, string itemID);
		/// <summary>
		/// Connecting takes the whole ShareConnectorData and returns a bool, while
		/// DisconnectFromShare names the share by owner, SharingItem type and item id.
		/// </summary>
		bool ConnectToShare(UserData user, ShareConnectorData connector);
		void DisconnectFromShare(UserData user, string owner, SharingItem type, string itemID);
	}
}

namespace EvbeDex.ZallaLio.Remoting {
	/// <summary>
	/// Converts objects from one type to another
	/// </summary>
	public class ObjectTranslator {
		/// <summary>
		/// Constructor
		/// </summary>
		private ObjectTranslator() {
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.ContactInfo"/> to a <see cref="ContactData"/> object
		/// </summary>
		/// <param name="ci">The <see cref="EvbeDex.SmarterMail.MailStore.ContactInfo"/> to convert</param>
		/// <returns>The converted <see cref="ContactData"/></returns>
		public static ContactData ToContactData(EvbeDex.ZallaLio.MailStore.ContactInfo ci) {
			// Reads ci.Name members directly, so both ci and ci.Name must be non-null or this
			// throws a NullReferenceException.
			ContactData cd = new ContactData();
			cd.guid = ci.ID;
			cd.birthDate = ci.BirthDate;
			cd.busCity = ci.CompanyCity;
			cd.busCountry = ci.CompanyCountry;
			cd.busPhone = ci.WorkPhone;
			cd.busState = ci.CompanyState;
			cd.busStreet = ci.CompanyAddress;
			cd.busZip = ci.CompanyPostalCode;
			cd.company = ci.CompanyName;
			cd.email = ci.EmailAddress;
			cd.homeCity = ci.HomeCity;
			cd.homeCountry = ci.HomeCountry;
			cd.homePhone = ci.HomePhone;
			cd.homeState = ci.HomeState;
			cd.homeStreet = ci.HomeAddress;
			cd.homeZip = ci.HomePostalCode;
			cd.im = ci.InstantMessenger;
			cd.jobTitle = ci.BusinessTitle;
			cd.mobilePhone = ci.MobilePhone;
			cd.webPage = ci.PersonalWebSite;
			cd.BusinessIpPhone = ci.BusinessIpPhone;
			cd.BusinessPager = ci.BusinessPager;
			cd.PersonalFax = ci.PersonalFax;
			cd.CompanyFax = ci.CompanyFax;
			cd.CompanyDepartment = ci.CompanyDepartment;
			cd.CompanyOffice = ci.CompanyOffice;
			cd.CompanyUrl = ci.CompanyUrl;
			cd.FirstName = ci.Name.FirstName;
			cd.LastName = ci.Name.LastName;
			cd.MiddleName = ci.Name.MiddleName;
			cd.fullName = ci.Name.FullName;
			cd.DisplayAs = ci.Name.DisplayAs;
			cd.Title = ci.Name.Title;
			cd.Suffix = ci.Name.Suffix;
			cd.Username = ci.Username;
			cd.AdditionalInfo = ci.AdditionalInfo;
			cd.categories = ci.Categories;
			cd.LastModifiedUTC = ci.LastModifiedUTC;

			return cd;
		}

		/// <summary>
		/// Converts a <see cref="ContactData"/> to a <see cref="EvbeDex.SmarterMail.MailStore.ContactInfo"/> object
		/// </summary>
		/// <param name="cd">The <see cref="ContactData"/> to convert</param>
		/// <returns>The converted <see cref="EvbeDex.SmarterMail.MailStore.ContactInfo"/></returns>
		public static EvbeDex.ZallaLio.MailStore.ContactInfo ToContactInfo(ContactData cd) {
			// The Name members are written without assigning Name, so this relies on a new
			// ContactInfo already holding a Name instance; otherwise the first Name assignment
			// throws.
			EvbeDex.ZallaLio.MailStore.ContactInfo ci = new EvbeDex.ZallaLio.MailStore.ContactInfo();
			ci.ID = cd.guid;
			ci.BirthDate = cd.birthDate;
			ci.CompanyCity = cd.busCity;
			ci.CompanyCountry = cd.busCountry;
			ci.WorkPhone = cd.busPhone;
			ci.CompanyState = cd.busState;
			ci.CompanyAddress = cd.busStreet;
			ci.CompanyPostalCode = cd.busZip;
			ci.CompanyName = cd.company;
			ci.EmailAddress = cd.email;
			ci.HomeCity = cd.homeCity;
			ci.HomeCountry = cd.homeCountry;
			ci.HomePhone = cd.homePhone;
			ci.HomeState = cd.homeState;
			ci.HomeAddress = cd.homeStreet;
			ci.HomePostalCode = cd.homeZip;
			ci.InstantMessenger = cd.im;
			ci.BusinessTitle = cd.jobTitle;
			ci.MobilePhone = cd.mobilePhone;
			ci.PersonalWebSite = cd.webPage;
			ci.BusinessIpPhone = cd.BusinessIpPhone;
			ci.BusinessPager = cd.BusinessPager;
			ci.PersonalFax = cd.PersonalFax;
			ci.CompanyFax = cd.CompanyFax;
			ci.CompanyDepartment = cd.CompanyDepartment;
			ci.CompanyOffice = cd.CompanyOffice;
			ci.CompanyUrl = cd.CompanyUrl;
			ci.Name.FullName = cd.fullName;
			ci.Name.FirstName = cd.FirstName;
			ci.Name.LastName = cd.LastName;
			ci.Name.MiddleName = cd.MiddleName;
			ci.Name.DisplayAs = cd.DisplayAs;
			ci.Name.Title = cd.Title;
			ci.Name.Suffix = cd.Suffix;
			ci.Username = cd.Username;
			ci.AdditionalInfo = cd.AdditionalInfo;
			ci.Categories = cd.categories;
			ci.LastModifiedUTC = cd.LastModifiedUTC;

			return ci;
		}

		/// <summary>
		/// Converts a <see cref="ContactGroupData"/> to a <see cref="EvbeDex.SmarterMail.MailStore.ContactGroup"/> object
		/// </summary>
		/// <param name="cgd">The <see cref="ContactGroupData"/> to convert</param>
		/// <returns>The converted <see cref="EvbeDex.SmarterMail.MailStore.ContactGroup"/></returns>
		public static EvbeDex.ZallaLio.MailStore.ContactGroup ToContactGroup(ContactGroupData cgd) {
			// The constructor takes only the name; the ID and member list are then overwritten so
			// the result keeps the caller's identity instead of a fresh one.
			EvbeDex.ZallaLio.MailStore.ContactGroup contactGroup = new EvbeDex.ZallaLio.MailStore.ContactGroup(cgd.Name);
			contactGroup.RewriteUniqueContactGroupID(cgd.ID);
			// Runs after the ID rewrite; each call replaces its own part and does not depend on
			// the other's result.
			contactGroup.RewriteContactIDs(cgd.ContactIDs);
			return contactGroup;
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.ContactGroup"/> to a <see cref="ContactGroupData"/> object
		/// </summary>
		/// <param name="cg">The <see cref="EvbeDex.SmarterMail.MailStore.ContactGroup"/> to convert</param>
		/// <returns>The converted <see cref="ContactGroupData"/></returns>
		public static ContactGroupData ToContactGroupData(EvbeDex.ZallaLio.MailStore.ContactGroup cg) {
			ContactGroupData cgd = new ContactGroupData();
			cgd.ID = cg.ID;
			cgd.Name = cg.Name;
			cgd.ContactIDs = cg.ContactIDs;

			return cgd;
		}

		/// <summary>
		/// Converts a <see cref="TemporaryIPBlockingData" /> array to a <see cref="EvbeDex.SmarterMail.MailStore.TemporaryIPBlocking" /> array
		/// </summary>
		/// <param name="items">The <see cref="TemporaryIPBlockingData" /> items to convert</param>
		/// <returns>The converted <see cref="EvbeDex.SmarterMail.MailStore.TemporaryIPBlocking" /> array</returns>
		public static EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking[] ToTemporaryIPBlocking(TemporaryIPBlockingData[] items) {
			// A null items array throws at the foreach, and an empty one yields an empty array,
			// never null.
			System.Collections.ArrayList results = new System.Collections.ArrayList();
			EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking blocking;
			foreach (TemporaryIPBlockingData item in items) {
				blocking = new EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking();
				blocking.guid = item.guid;
				// There is no default case, so a type not listed keeps whatever value a new
				// TemporaryIPBlocking starts with.
				switch(item.type) {
					case IntrusionDetectionType.DenialOfService:
						blocking.type = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.Timeout;
						break;
					case IntrusionDetectionType.EmailHarvesting:
						blocking.type = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.EmailHarvest;
						break;
					case IntrusionDetectionType.InternalSpammer:
						blocking.type = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.Spam;
						break;
					case IntrusionDetectionType.SmartBlocker:
						blocking.type = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.SmartBlocker;
						break;
					case IntrusionDetectionType.Web:
						blocking.type = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.Web;
						break;
					case IntrusionDetectionType.SMTP:
						blocking.type = EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.SMTP;
						break;
				}
				// Same rule as the type switch: an unlisted service leaves the field at its
				// initial value.
				switch(item.service) {
					case ServerType.Frontier:
						blocking.service = EvbeDex.ZallaLio.MailStore.ServerType.Frontier;
						break;
					case ServerType.IMAP:
						blocking.service = EvbeDex.ZallaLio.MailStore.ServerType.Imap;
						break;
					case ServerType.MailServer:
						blocking.service = EvbeDex.ZallaLio.MailStore.ServerType.MailServer;
						break;
					case ServerType.POP3:
						blocking.service = EvbeDex.ZallaLio.MailStore.ServerType.Pop;
						break;
					case ServerType.Smtp:
						blocking.service = EvbeDex.ZallaLio.MailStore.ServerType.Smtp;
						break;
					case ServerType.LDAP:
					case ServerType.Ldap:
						blocking.service = EvbeDex.ZallaLio.MailStore.ServerType.Ldap;
						break;
				}
				blocking.tempBlockWatchPeriod = item.tempBlockWatchPeriod;
				blocking.tempBlockConnectionThreshold = item.tempBlockConnectionThreshold;
				blocking.tempBlockPeriod = item.tempBlockPeriod;
				blocking.notifyEmail = item.notifyEmail;
				blocking.description = item.description;
				results.Add(blocking);
			}

			// ToArray with an element type builds an array of exactly that type, so the as cast
			// always succeeds here.
			return results.ToArray(typeof(EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking)) as EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking[];
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.TemporaryIPBlocking" /> array to a <see cref="TemporaryIPBlockingData" /> array
		/// </summary>
		/// <param name="items">The <see cref="EvbeDex.SmarterMail.MailStore.TemporaryIPBlocking" /> items to convert</param>
		/// <returns>The converted <see cref="TemporaryIPBlockingData" /> array</returns>
		public static TemporaryIPBlockingData[] ToTemporaryIPBlockingData(EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking[] items) {
			// Mirror of ToTemporaryIPBlocking; null input throws, and an empty input gives an
			// empty array.
			System.Collections.ArrayList results = new System.Collections.ArrayList();
			TemporaryIPBlockingData blocking;
			foreach (EvbeDex.ZallaLio.MailStore.TemporaryIPBlocking item in items) {
				blocking = new TemporaryIPBlockingData();
				blocking.guid = item.guid;
				// Unlisted values leave the new object's initial value in place, as in the reverse
				// mapping.
				switch(item.type) {
					case EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.Timeout:
						blocking.type = IntrusionDetectionType.DenialOfService;
						break;
					case EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.EmailHarvest:
						blocking.type = IntrusionDetectionType.EmailHarvesting;
						break;
					case EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.Spam:
						blocking.type = IntrusionDetectionType.InternalSpammer;
						break;
					case EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.SmartBlocker:
						blocking.type = IntrusionDetectionType.SmartBlocker;
						break;
					case EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.Web:
						blocking.type = IntrusionDetectionType.Web;
						break;
					case EvbeDex.ZallaLio.MailStore.IntrusionDetectionType.SMTP:
						blocking.type = IntrusionDetectionType.SMTP;
						break;
				}
				switch(item.service) {
					case EvbeDex.ZallaLio.MailStore.ServerType.Frontier:
						blocking.service = ServerType.Frontier;
						break;
					case EvbeDex.ZallaLio.MailStore.ServerType.IMAP:
					case EvbeDex.ZallaLio.MailStore.ServerType.Imap:
						blocking.service = ServerType.IMAP;
						break;
					case EvbeDex.ZallaLio.MailStore.ServerType.Smtp:
						blocking.service = ServerType.Smtp;
						break;
					case EvbeDex.ZallaLio.MailStore.ServerType.Ldap:
						blocking.service = ServerType.LDAP;
						break;
					case EvbeDex.ZallaLio.MailStore.ServerType.MailServer:
						blocking.service = ServerType.MailServer;
						break;
					case EvbeDex.ZallaLio.MailStore.ServerType.POP3:
					case EvbeDex.ZallaLio.MailStore.ServerType.Pop:
						blocking.service = ServerType.POP3;
						break;
				}
				blocking.tempBlockWatchPeriod = item.tempBlockWatchPeriod;
				blocking.tempBlockConnectionThreshold = item.tempBlockConnectionThreshold;
				blocking.tempBlockPeriod = item.tempBlockPeriod;
				blocking.notifyEmail = item.notifyEmail;
				blocking.description = item.description;
				results.Add(blocking);
			}

			return results.ToArray(typeof(TemporaryIPBlockingData)) as TemporaryIPBlockingData[];
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.CustomUserGroup" /> and the default user groups to a <see cref="UserGroupCollection" />
		/// </summary>
		/// <param name="groups">The <see cref="EvbeDex.SmarterMail.MailStore.CustomUserGroup" /> custom user groups to convert</param>
		/// <returns>The converted <see cref="UserGroupCollection" /></returns>
		public static UserGroupCollection ToRemotingUserGroupCollection(EvbeDex.ZallaLio.MailStore.CustomUserGroup[] groups) {
			UserGroupCollection remotingGroups = new UserGroupCollection();
			// The Everyone and Administrator groups come from static fields, not from the groups
			// argument, and are always sent as protected.
			EvbeDex.ZallaLio.MailStore.EveryoneUserGroup everyoneGroup = EvbeDex.ZallaLio.MailStore.UserGroupCollection.everyoneGroup;
			remotingGroups.everyoneGroup = new UserGroup(everyoneGroup.Guid, everyoneGroup.Name, everyoneGroup.UserNames, true);
			EvbeDex.ZallaLio.MailStore.AdministratorUserGroup adminGroup = EvbeDex.ZallaLio.MailStore.UserGroupCollection.adminGroup;
			remotingGroups.adminGroup = new UserGroup(adminGroup.Guid, adminGroup.Name, adminGroup.UserNames, true);

			// Only the passed custom groups fill customUserGroups; a null array throws inside
			// ToRemotingUserGroups.
			remotingGroups.customUserGroups = ToRemotingUserGroups(groups);
			return remotingGroups;
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.UserGroup" /> collection to a remoted <see cref="UserGroup" /> collection
		/// </summary>
		/// <param name="groups">The <see cref="EvbeDex.SmarterMail.MailStore.UserGroup" /> collection to convert</param>
		/// <returns>The converted <see cref="UserGroup" /> collection</returns>
		public static UserGroup[] ToRemotingUserGroups(EvbeDex.ZallaLio.MailStore.UserGroup[] groups) {
			System.Collections.ArrayList tempGroups = new System.Collections.ArrayList();

			// A null groups array throws here; order of the output matches the input.
			foreach (EvbeDex.ZallaLio.MailStore.UserGroup current in groups) {
				tempGroups.Add(ToRemotingUserGroup(current));
			}

			return tempGroups.ToArray(typeof(UserGroup)) as UserGroup[];
		}

		/// <summary>
		/// Converts a remoted <see cref="UserGroup" /> collection to a <see cref="EvbeDex.SmarterMail.MailStore.UserGroup" /> collection
		/// </summary>
		/// <param name="groups">The <see cref="UserGroup" /> collection to convert</param>
		/// <returns>The converted <see cref="EvbeDex.SmarterMail.MailStore.UserGroup" /> collection</returns>
		public static EvbeDex.ZallaLio.MailStore.UserGroup[] ToMailStoreUserGroups(UserGroup[] groups) {
			System.Collections.ArrayList tempGroups = new System.Collections.ArrayList();

			// A null groups array throws here; each entry becomes a CustomUserGroup regardless of
			// its remote type.
			foreach (UserGroup current in groups) {
				tempGroups.Add(ToMailStoreUserGroup(current));
			}

			return tempGroups.ToArray(typeof(EvbeDex.ZallaLio.MailStore.UserGroup)) as EvbeDex.ZallaLio.MailStore.UserGroup[];
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.UserGroup" /> to a <see cref="UserGroup" />
		/// </summary>
		/// <param name="group">The <see cref="EvbeDex.SmarterMail.MailStore.UserGroup" /> to convert</param>
		/// <returns>The converted <see cref="UserGroup" /></returns>
		public static UserGroup ToRemotingUserGroup(EvbeDex.ZallaLio.MailStore.UserGroup group) {
			UserGroup thisGroup = new UserGroup(group.Guid, group.Name, group.UserNames, group.IsProtected);
			// Any type other than Admin or Everyone maps to Custom, so new store group types
			// arrive as Custom.
			switch(group.Type) {
				case EvbeDex.ZallaLio.MailStore.UserGroupType.Admin:
					thisGroup.type = Remoting.UserGroupType.Admin;
					break;
				case EvbeDex.ZallaLio.MailStore.UserGroupType.Everyone:
					thisGroup.type = Remoting.UserGroupType.Everyone;
					break;
				default:
					thisGroup.type = Remoting.UserGroupType.Custom;
					break;
			}

			return thisGroup;
		}

		/// <summary>
		/// Converts a <see cref="UserGroup" /> to a <see cref="EvbeDex.SmarterMail.MailStore.CustomUserGroup" />
		/// </summary>
		/// <param name="group">The <see cref="UserGroup" /> to convert</param>
		/// <returns>The converted <see cref="EvbeDex.SmarterMail.MailStore.CustomUserGroup" /></returns>
		public static EvbeDex.ZallaLio.MailStore.CustomUserGroup ToMailStoreUserGroup(UserGroup group) {
			// Always builds a CustomUserGroup; the remote type and protected flag are not carried
			// back.
			return new EvbeDex.ZallaLio.MailStore.CustomUserGroup(group.guid, group.name, group.userNames);
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.Sharing.SharingPermission" /> to a <see cref="Sharing.ShareAccess" />
		/// </summary>
		/// <param name="permission">The <see cref="EvbeDex.SmarterMail.MailStore.Sharing.SharingPermission" /> to convert</param>
		/// <returns>The converted <see cref="Sharing.ShareAccess" />, or <see cref="Sharing.ShareAccess.None" /> if there is an error when converting</returns>
		public static Sharing.ShareAccess ToRemotingShareAccess(EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission permission) {
			// Values outside the listed four map to None, so an unknown permission yields no
			// access rather than an exception.
			switch(permission) {
				case MailStore.Sharing.SharingPermission.None:
					return Remoting.Sharing.ShareAccess.None;
				case MailStore.Sharing.SharingPermission.Read:
					return Remoting.Sharing.ShareAccess.Read;
				case MailStore.Sharing.SharingPermission.ReadWrite:
					return Remoting.Sharing.ShareAccess.ReadWrite;
				case MailStore.Sharing.SharingPermission.Full:
					return Remoting.Sharing.ShareAccess.Full;
				default:
					return Remoting.Sharing.ShareAccess.None;
			}
		}

		/// <summary>
		/// Converts a <see cref="Sharing.ShareAccess" /> to a <see cref="MailStore.Sharing.SharingPermission" />
		/// </summary>
		/// <param name="access">The <see cref="Sharing.ShareAccess" /> to convert</param>
		/// <returns>The converted <see cref="MailStore.Sharing.SharingPermission" />, or <see cref="MailStore.Sharing.SharingPermission.None" /> if there is an error when converting</returns>
		public static EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission ToMailstoreSharingPermission(Sharing.ShareAccess access) {
			// Same rule in reverse: an unknown access value becomes None.
			switch(access) {
				case Sharing.ShareAccess.None:
					return EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.None;
				case Sharing.ShareAccess.Read:
					return EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.Read;
				case Sharing.ShareAccess.ReadWrite:
					return EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.ReadWrite;
				case Sharing.ShareAccess.Full:
					return EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.Full;
				default:
					return EvbeDex.ZallaLio.MailStore.Sharing.SharingPermission.None;
			}
		}

		/// <summary>
		/// Converts a <see cref="EvbeDex.SmarterMail.MailStore.User" /> to a <see cref="UserData" /> object
		/// </summary>
		/// <param name="user">The <see cref="EvbeDex.SmarterMail.MailStore.User" /> to convert</param>
		/// <param name="domain">The domain that the <see cref="EvbeDex.SmarterMail.MailStore.User" /> belongs to</param>
		/// <returns>The converted <see cref="UserData" /></returns>
		public static UserData ToUserData(EvbeDex.ZallaLio.MailStore.User user, string domain) {
			// user.Security and user.ContactInformation.Name must be non-null; the display name is
			// taken from the contact record, not from the user name.
			UserData userData = new UserData(new SecurityFlagsData(user.Security.isSystemAdmin, user.Security.isDomainAdmin), user.ContactInformation.Name.DisplayAs, user.UserName, domain, user.Password);
			userData.passwordLocked = user.LockPassword;
			userData.maxMailboxSize = user.maxMailboxSize;
			userData.CreateDate = user.CreateDate;
			userData.Description = user.Description;
			userData.securityFlags.AuthenticatingWindowsDomain = user.Security.AuthenticatingWindowsDomain;
			// Maps by member name, case-insensitive, so the two AuthType enums must keep matching
			// names; a name missing on the remoting side makes Enum.Parse throw an
			// ArgumentException.
			userData.securityFlags.AuthType = (AuthenticationType)System.Enum.Parse(typeof(AuthenticationType), user.Security.AuthType.ToString(), true);
			return userData;
		}

		/// <summary>
		/// Converts a connector, share, and extra data to a <see cref="Remoting.Sharing.ShareConnectorData" />
		/// </summary>
		/// <param name="conn">The <see cref="MailStore.Sharing.ShareConnector" /> connection</param>
		/// <param name="share">The <see cref="MailStore.Sharing.Share" /> share</param>
		/// <param name="ownerUsername">The owner's username of the shared item</param>
		/// <param name="type">The <see cref="Remoting.Sharing.SharingItem" /> the connector and share are connecting to</param>
		/// <param name="itemID">The id of the full item</param>
		/// <returns>The converted <see cref="Remoting.Sharing.ShareConnectorData" /></returns>
		public static Remoting.Sharing.ShareConnectorData ToShareConnectorData(MailStore.Sharing.ShareConnector conn, MailStore.Sharing.Share share, string ownerUsername, Remoting.Sharing.SharingItem type, string itemID) {
			Remoting.Sharing.ShareConnectorData data = new Remoting.Sharing.ShareConnectorData();
			// share is dereferenced unconditionally and must be non-null, while conn may be null.
			data.Access = ToRemotingShareAccess(share.Permission);
			data.ItemID = itemID;
			data.OwnerUsername = ownerUsername;
			data.ShareType = type;
			// A null connector means the share exists but is not mapped, so FriendlyName and
			// Mapped stay at their defaults.
			if(conn != null) {
				data.FriendlyName = conn.ItemFriendlyName;
				data.Mapped = true;
			}

			return data;
		}

		/// <summary>
		/// Converts a <see cref="MailStore.Sharing.ShareType"/> to a remoting <see cref="Remoting.Sharing.SharingItem"/>
		/// </summary>
		/// <param name="type">The <see cref="MailStore.Sharing.ShareType"/> to convert</param>
		/// <returns>The converted <see cref="Remoting.Sharing.SharingItem"/></returns>
		public static Remoting.Sharing.SharingItem ToRemotingSharingItem(MailStore.Sharing.ShareType type) {
			// The store's Folder maps to MailFolder; any other unlisted type becomes Unknown.
			switch(type) {
				case global::EvbeDex.ZallaLio.MailStore.Sharing.ShareType.Calendar:
					return global::EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Calendar;
				case global::EvbeDex.ZallaLio.MailStore.Sharing.ShareType.Contact:
					return global::EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Contact;
				case global::EvbeDex.ZallaLio.MailStore.Sharing.ShareType.Folder:
					return global::EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.MailFolder;
				case global::EvbeDex.ZallaLio.MailStore.Sharing.ShareType.Task:
					return global::EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Task;
				case global::EvbeDex.ZallaLio.MailStore.Sharing.ShareType.DocumentFolder:
					return global::EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.DocumentFolder;
				default:
					return global::EvbeDex.ZallaLio.Remoting.Sharing.SharingItem.Unknown;
			}
		}
	}
}

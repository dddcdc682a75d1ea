/*
 * Exposes mail-server administration and per-account data to remote clients through one
 * MarshalByRefObject. Most public calls first check a key or session string with RemoteSecurity
 * and throw SessionTimeOutException when it fails. They then read or change state held by the
 * shared Mailman object. Calls that touch one account's notes or reports also pass
 * CheckSessionUser. Paired Convert helpers copy data between MailStore types and the remoting
 * types, and each change is persisted right after it is made. A background loop refreshes a
 * drive-space cache, and GetSystemAdminQuickStats both reads that cache and keeps the loop alive.
 */
namespace EvbeDex.ZallaLio.Remoting 
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Threading;
	using System.Diagnostics;
	using System.Management;

	using EvbeDex.Common;
	using EvbeDex.ZallaLio.MailStore;
	using EvbeDex.ZallaLio.Remoting.EmailReports;

	public partial class Mail : System.MarshalByRefObject, IMail
	{
		/// <summary>
		///  The main Mailman object.
		/// </summary>
		public static Mailman mailman
		{
			get
			{
				// Each access calls Mailman.Get(), so every method below reaches settings,
				// domains, users and overrides through that one shared object rather than through
				// state held by this instance.
				return Mailman.Get();
			}
		}
		#region Security Calls
		/// <summary>
		/// Checks to see if a key from the client is still valid.
		/// </summary>
		/// <param name="keyStr">The key from the client.</param>
		/// <returns>Returns true if the key provided is valid; false otherwise.</returns>
		public bool IsKeyValid(string keyStr) 
		{
			// Checks an initialization key, the value InitializeSession hands out and Login and
			// ChangeCredentials take. That is a different string from the session string checked
			// by IsSessionValid.
			return RemoteSecurity.IsValid(keyStr);
		}
		/// <summary>
		/// Checks a session string, the value Login places in UserData.sessionStr. Almost every
		/// other public method here starts with this same check.
		/// </summary>
		public bool IsSessionValid(string sessionStr)
		{
			return RemoteSecurity.IsSessionValid(sessionStr);
		}
		/// <summary>
		/// Initializes the remote session with a new key.
		/// </summary>
		/// <returns>Returns the encrypted key.</returns>
		public string InitializeSession() 
		{
			// Only the encrypted form of the new key leaves the server. The client sends it back
			// to Login or ChangeCredentials, where RemoteSecurity.GetKey finds the matching
			// SecurityKey again.
			SecurityKey sk = RemoteSecurity.GetNewKey();
			return sk.EncryptedKey;
		}
		/// <summary>
		/// Gets the credentials for the remote user.
		/// </summary>
		/// <param name="sessionStr">Session string used for authentication</param>
		/// <returns>Returns the credential object with the encrypted username and password.</returns>
		public Credential GetCredentials(string sessionStr)
		{
			// A valid session is required, but the credentials are encrypted under a fresh key,
			// not the session's own key.
			if (!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// The client gets this new key's encrypted form with the two encrypted strings, so it
			// can decrypt both values that were encrypted with sk.Key.
			SecurityKey sk = RemoteSecurity.GetNewKey();
			byte[] name = Encrypt(sk.Key, mailman.settings.sysAdminUserName);
			byte[] pass = Encrypt(sk.Key, mailman.settings.sysAdminPassword);
			string encryptedName = BytesToString(name);
			string encryptedPw = BytesToString(pass);

			return new Credential(sk.EncryptedKey, encryptedName, encryptedPw);
		}
		/// <summary>
		/// Changes the remote credentials.
		/// </summary>
		/// <param name="encryptedKey">The key to unlock this current session.</param>
		/// <param name="currentName">The current encrypted name.</param>
		/// <param name="currentPassword">The current encrypted password.</param>
		/// <param name="newName">The new encrypted name.</param>
		/// <param name="newPassword">The new encrypted password.</param>
		/// <returns>Returns a bool value indicating if the credentials were actually changed.</returns>
		public bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword)
		{
			CryptographyHelper crypto = new CryptographyHelper();

			// The key is validated before GetKey is called and before any of the byte arrays is
			// decoded.
			if (!RemoteSecurity.IsValid(encryptedKey)) 
			{
				throw new SessionTimeOutException();
			}

			SecurityKey sk = RemoteSecurity.GetKey(encryptedKey);
			// The decoder is seeded from the hash of the key, the same seeding Login uses. A
			// client must therefore encode all four values for the key it received from
			// InitializeSession.
			Random r = new Random(sk.Key.GetHashCode());
			crypto.SetKey(ref r);

			string name = BytesToString(crypto.Decode(currentName));
			string password = BytesToString(crypto.Decode(currentPassword));
			string newUserName = BytesToString(crypto.Decode(newName));
			string newPW = BytesToString(crypto.Decode(newPassword));

			// Both the name and the password must match exactly, including case. Login matches the
			// administrator name case-insensitively. On any mismatch the method returns false and
			// nothing is written.
			if (name == mailman.settings.sysAdminUserName && password == mailman.settings.sysAdminPassword)
			{
				mailman.settings.sysAdminUserName = newUserName;
				mailman.settings.sysAdminPassword = newPW;
				// Settings are saved only after both new values are in place, so a failed
				// comparison never leaves a half-changed pair on disk.
				mailman.settings.Save();
			}
			else
				return false;

			return true;
		}
		/// <summary>
		/// Logs into a user account or the system administrator account.
		/// </summary>
		/// <param name="initializationStr">The key to unlock this current session.</param>
		/// <param name="emailAddress">The users email address or the system administrators name.</param>
		/// <param name="password">The account password.</param>
		/// <param name="recordLogin">Should the login info be recorded.</param>
		public UserData Login(string initializationStr, byte[] emailAddress, byte[] password, bool recordLogin)
		{
			// A rejected key throws before anything is decoded. A wrong address or password does
			// not throw; it returns UserData.Empty.
			if (!RemoteSecurity.IsValid(initializationStr)) 
				throw new SessionTimeOutException();

			CryptographyHelper crypto = new CryptographyHelper();

			SecurityKey sk = RemoteSecurity.GetKey(initializationStr);
			// Seeding the decoder from the key's hash must match how the client encoded
			// emailAddress and password for this key.
			Random r = new Random(sk.Key.GetHashCode());
			crypto.SetKey(ref r);

			string email = BytesToString(crypto.Decode(emailAddress));
			string pw = BytesToString(crypto.Decode(password));

			UserData ud = UserData.Empty;

			User user = null;
			// The administrator name matches if either the current-culture or the invariant
			// upper-casing of both sides is equal. For example, "ADMIN" and "admin" match.
			if (email.ToUpper() == mailman.settings.sysAdminUserName.ToUpper() || email.ToUpper(CultureInfo.InvariantCulture) == mailman.settings.sysAdminUserName.ToUpper(CultureInfo.InvariantCulture))
			{
				// If the name matches but the password does not, control falls through. The name
				// is then treated as a mail address, and a name without exactly one "@" returns
				// UserData.Empty.
				if (pw == mailman.settings.sysAdminPassword)
				{
					ud = new UserData(new SecurityFlagsData(true, true), "SysAdmin", email, "", pw);
					ud.sessionStr = sk.SessionStr;
					// The same UserData goes back to the client and is also stored on the
					// SecurityKey whose SessionStr it carries.
					sk.User = ud;
					return ud;
				}
			}

			bool isLoggedIn = false;

			// The address must split into exactly two parts. "bob" gives one part and "a@b@c"
			// gives three, and both end the login with the empty UserData.
			string[] parts = email.Split('@');

			if (parts.Length != 2) 
				return ud;

			// mailman.Login fills user through the ref argument. User is only read after this
			// returns true.
			isLoggedIn = mailman.Login(email, pw, ref user);

			if (!isLoggedIn) return ud;

			// A domain alias is resolved to its real domain. An empty result means the part after
			// "@" is not an alias, and it is used as typed.
			string realDomainName = mailman.GetDomainNameFromAlias(parts[1]);
			if (realDomainName == "") realDomainName = parts[1];

			ud = new UserData(
				CopySecurityFlags(user.Security),
				user.ContactInformation.Name.DisplayAs,
				user.UserName, 
				realDomainName, 
				user.Password);

			// These account settings are copied onto the returned UserData after construction
			// because the constructor only takes flags, display name, user name, domain and
			// password.
			ud.passwordLocked = user.LockPassword;
			ud.enablePopRetrieval = user.enablePopRetrieval;
			ud.sessionStr = sk.SessionStr;
			sk.User = ud;
			ud.maxMailboxSize = user.maxMailboxSize;
			ud.enableAnimations = user.EnableAnimations;
			// Moderator status is checked against the domain part exactly as typed, not against
			// realDomainName.
			ud.isListModerator = IsListModerator(parts[1], user.UserName);

			// The last-login record is keyed by the address as the client typed it, and is updated
			// only when the caller asks for it.
			if (recordLogin) mailman.LastLoginTimes.UpdateUser(email);

			return ud;
		}

		/// <summary>
		/// An unknown domain simply means "not a moderator", so Login does not fail because of this
		/// lookup.
		/// </summary>
		private bool IsListModerator(string domainName, string userName) {
			Domain domain = null;

			if(!mailman.GetDomain(domainName, out domain))
				return false;

			return IsListModerator(domain, userName);
		}

		private bool IsListModerator(Domain domain, string userName) {
			// The user name is trimmed and lowercased. Each list's moderator is reduced to its
			// user part and lowercased, so a moderator "Bob@dom" matches user "bob" whatever the
			// moderator's domain is.
			string userNameToLower = userName.Trim().ToLowerInvariant();

			// The first mailing list whose moderator matches ends the search with true. A domain
			// with no lists gives false.
			foreach(List list in domain.MailingListArr)
				if(EvbeDex.Common.Parser.StripUserName(list.moderator).ToLowerInvariant() == userNameToLower)
					return true;

			return false;
		}

		/// <summary>
		/// Throws unless the session's login is the system administrator, the account of the address, an
		/// administrator of its domain, or a user of that domain whom one of the shares lets in.
		/// </summary>
		private void CheckSessionUser(string sessionStr, string email, MailStore.Sharing.Share[] shares)
		{
			// A session with no stored user, including one that never logged in, skips both
			// branches and reaches the throw.
			UserData ud = RemoteSecurity.GetSessionUser(sessionStr);
			Domain domain = null;
			User sessionUser = null;
			if(ud != null && ud.securityFlags.IsSystemAdmin)
				return;
			// Everything except the system-administrator case needs the address's domain to exist
			// and to equal the session user's domain, compared without regard to case.
			if(ud != null && mailman.GetDomain(Parser.StripDomain(email), out domain) && string.Equals(ud.domain, domain.name, StringComparison.OrdinalIgnoreCase))
			{
				// A domain administrator of that domain, or the owner whose user part equals the
				// session's user name, passes at once.
				if(ud.securityFlags.IsDomainAdmin || string.Equals(ud.userName, Parser.StripUserName(email), StringComparison.OrdinalIgnoreCase))
					return;
				// Shares are consulted only when the caller passes some and the session user
				// exists in the domain. Every report method passes null, so only administrators
				// and the owner get through there.
				if(shares != null && domain.GetUser(ud.userName, ref sessionUser))
					foreach(MailStore.Sharing.Share share in shares)
						if(IsUserAllowedAccessToShare(sessionUser, share, Sharing.SharingItem.Notes, domain))
							return;
			}
			// This throws a plain Exception, not SessionTimeOutException, so a client can tell an
			// access refusal apart from an expired session.
			throw new Exception(string.Format("This session may not use the account \"{0}\"", email));
		}

		#endregion Security Calls

		/// <summary>
		/// Deadline for the statistics loop. GetSystemAdminQuickStats pushes it 20 minutes past
		/// each call, and the loop exits once the current time is later than it.
		/// </summary>
		private static DateTime dtToStopMonitoring;
		/// <summary>
		/// Each pass queries WMI for logical disks, republishes the drive cache, then waits before
		/// the deadline is checked again.
		/// </summary>
		private static void GatherStatDataThread()
		{
			try {
				while (dtToStopMonitoring >= DateTime.Now)
				{
					try {
						ArrayList arrDrives = new ArrayList();
						ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk WHERE MediaType = 12");
						DriveData dd;
						foreach (ManagementObject volume in query.Get())
						{
							dd = new DriveData();
							// DeviceID, FreeSpace and Size are read as strings and converted. Any
							// missing or unparsable value throws into the catch below.
							dd.letter = volume["DeviceID"].ToString();
							dd.freespace = Convert.ToInt64(volume["FreeSpace"].ToString());
							dd.totalspace = Convert.ToInt64(volume["Size"].ToString());
							arrDrives.Add(dd);
						}
						// The cache is replaced by a new array rather than changed in place, so a
						// reader holding the previous array keeps a complete set.
						driveDataCache = (DriveData[]) arrDrives.ToArray(typeof(DriveData));
					} catch {
						// Any failure, in the query or in one volume, empties the whole cache
						// rather than leaving a partial list.
						driveDataCache = new DriveData[0];
					}

					// Ninety waits of 10,000 ms make 900 seconds, or 15 minutes, between
					// refreshes. The deadline is only checked after all ninety, so the loop can
					// run up to 15 minutes past it.
					for (int i = 0; i < 90; i++) //10 second increments
					{
						Thread.Sleep(10000);
						try {
							currentCPU = -1;
						} catch {}
					}

				}
			} finally {
				lock(driveDataCacheLocker) { currentCPU = -1; } //Don't keep collecting stats if no one is requesting them
			}
		}
		/// <summary>
		/// Returns details about the overall system status.
		/// </summary>
		/// <param name="sessionStr">The session string for this user.</param>
		public SystemAdminQuickStats GetSystemAdminQuickStats(string sessionStr) 
		{
			// Only a valid session is required. Each statistics group below is gathered in its own
			// try, so one failing source leaves its fields at their defaults without losing the
			// rest.
			if (!RemoteSecurity.IsSessionValid(sessionStr)) throw new SessionTimeOutException();

			SystemAdminQuickStats aqs = new SystemAdminQuickStats();
			ArrayList arrDrives = new ArrayList();

			try {
				// Reading the cache and extending the deadline happen under the same lock. Each
				// call keeps the gathering loop running for another 20 minutes.
				lock(driveDataCacheLocker) {
					aqs.driveData = driveDataCache;
					dtToStopMonitoring = DateTime.Now.AddMinutes(20);
				}
			}
			catch{}

			try 
			{
				// Only the last entry of the returned array is used. An empty array throws on the
				// index, and the catch leaves every thread and spool count at its default.
				ServerStatData[] stats = MailServer.sst.Get(1);
				ServerStatData st = stats[stats.Length - 1];

				aqs.smtpThreads = st.smtpThreadCount;
				aqs.popThreads = st.popThreadCount;
				aqs.popRetThreads = st.popRetThreadCount;
				aqs.LDAP_Threads = st.ldapThreadCount;
				aqs.imapThreads = st.imapThreadCount;
				aqs.relayThreads = st.relayThreadCount;
				aqs.spoolSize = st.spoolMessageCount;
			}
			catch {}

			// Uptime is measured from MailServer.lastStartTime to now.
			aqs.upTime = System.DateTime.Now.Subtract(MailServer.lastStartTime);

			aqs.maxSites = mailman.settings.maxDomains;
			aqs.maxUsers = mailman.settings.maxUsers;
			aqs.totalSites = mailman.DomainsArr.Count;
			aqs.totalUsers = mailman.UserCount;

			// Returned as read, so it is -1 whenever the background code has reset it.
			aqs.CPU = currentCPU;

			try 
			{
				// Setting -1 first means a failure while reading the working set leaves -1 as the
				// reported value instead of zero.
				aqs.ProcessMemory = -1;
				aqs.ProcessMemory = (int) Process.GetCurrentProcess().WorkingSet64;
			}
			catch {}

			return aqs;
		}

		#region Smtp Kill List
		public SmtpKillItem[] GetSmtpKillItems(string sessionStr)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// The array is sized from the kill list's count, and item i is filled from list entry
			// i, so order is kept.
			SmtpKillItem[] items = new SmtpKillItem[mailman.settings.killListManager.KillList.Count];

			for(int i = 0; i < items.Length; i++)
			{
				KillListItem item = (KillListItem) mailman.settings.killListManager.KillList[i];

				// The comparison type crosses over by its enum name, which GetKillListCompareType
				// maps back.
				items[i] = new SmtpKillItem(item.CompareStr, item.Description, GetKillListCompareType(item.ComparisonType.ToString()));
			}

			return items;
		}

		private KillListCompareType GetKillListCompareType(string compareTypeStr)
		{
			// Matching is case-insensitive: "endsWith" gives EndsWith. Any other name falls back
			// to Equals.
			switch(compareTypeStr.ToUpperInvariant())
			{
				case "BEGINSWITH": return KillListCompareType.BeginsWith;
				case "ENDSWITH": return KillListCompareType.EndsWith;
				case "EQUALS": return KillListCompareType.Equals;
			}

			return KillListCompareType.Equals;	//Just in case
		}
		public void SetSmtpKillItems(string sessionStr, SmtpKillItem[] items)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// The whole kill list is replaced, not merged. An empty items array clears it, and the
			// settings are saved straight away.
			ArrayList killList = new ArrayList();

			foreach(SmtpKillItem item in items)
				killList.Add(new KillListItem(item.SearchString, item.Description, item.CompareType.ToString()));

			mailman.settings.killListManager.KillList = killList;
			mailman.settings.Save();
		}
		#endregion

		#region Priority Overrides
		public PriorityOverride[] GetPriorityOverrides(string sessionStr)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// The stored overrides are returned as new remoting objects, one per entry, in the
			// same order.
			return ConvertPriorityOverrides(mailman.PriorityOverrides.PriorityOverrides);
		}

		public PriorityOverride GetPriorityOverride(string sessionStr, string address)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			MailStore.PriorityOverride priorityOverride = mailman.PriorityOverrides.GetPriorityOverride(address);

			// An unknown address throws rather than returning null, and the message includes the
			// address.
			if(priorityOverride == null) throw new Exception(string.Format("A priority override for \"{0}\" does not exist", address));

			return ConvertPriorityOverride(priorityOverride);
		}

		public void AddPriorityOverride(string sessionStr, PriorityOverride priorityOverride)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// Each change to the overrides is followed at once by SavePriorityOverrides, so the
			// stored copy matches memory after every call.
			mailman.PriorityOverrides.AddPriorityOverride(ConvertPriorityOverride(priorityOverride));
			mailman.SavePriorityOverrides();
		}

		public void UpdatePriorityOverride(string sessionStr, PriorityOverride priorityOverride)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			mailman.PriorityOverrides.UpdatePriorityOverride(ConvertPriorityOverride(priorityOverride));
			mailman.SavePriorityOverrides();
		}

		public void RemovePriorityOverride(string sessionStr, string address)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			mailman.PriorityOverrides.RemovePriorityOverride(address);
			mailman.SavePriorityOverrides();
		}

		/// <summary>
		/// Converts each stored override in array order; an empty array gives an empty result.
		/// </summary>
		private PriorityOverride[] ConvertPriorityOverrides(MailStore.PriorityOverride[] priorityOverridesToConvert)
		{
			System.Collections.Generic.List<PriorityOverride> priorityOverrides = new System.Collections.Generic.List<PriorityOverride>();

			foreach(MailStore.PriorityOverride priorityOverride in priorityOverridesToConvert)
				priorityOverrides.Add(ConvertPriorityOverride(priorityOverride));

			return priorityOverrides.ToArray();
		}

		/// <summary>
		/// This overload and the next copy the same three fields, address, priority and
		/// description, in opposite directions.
		/// </summary>
		private PriorityOverride ConvertPriorityOverride(MailStore.PriorityOverride priorityOverride)
		{
			return new PriorityOverride(priorityOverride.address, priorityOverride.priority, priorityOverride.description);
		}

		private MailStore.PriorityOverride ConvertPriorityOverride(PriorityOverride priorityOverride)
		{
			return new MailStore.PriorityOverride(priorityOverride.address, priorityOverride.priority, priorityOverride.description);
		}
		#endregion

		#region Notes

		public NoteData[] GetNotes(string sessionStr, string email)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			// The user is loaded before the access check because CheckSessionUser needs the shares
			// of the user's "default" notes. A missing user throws with the address in the
			// message.
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			// Passing these shares lets a user of the same domain whom a share admits read or
			// change the owner's notes.
			CheckSessionUser(sessionStr, email, user.GetNotes("default").Shares);

			NoteData[] noteDataArr = new NoteData[0];

			// load the notes and put into an array of NoteData objects
			NoteCollection noteCollection = user.GetNotes("default");
			noteDataArr = ConvertNotes(noteCollection);

			return noteDataArr;
		}

		public NoteData GetNote(string sessionStr, string email, string noteGuid)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, user.GetNotes("default").Shares);

			// load the notes
			NoteCollection noteCollection = user.GetNotes("default");

			Note note = noteCollection.GetNote(noteGuid);
			// A guid not found in the collection throws instead of returning null.
			if(note == null) throw new Exception(string.Format("The not with guid \"{0}\" does note exist", noteGuid));

			return ConvertNote(note);
		}

		public void AddNote(string sessionStr, string email, NoteData note)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, user.GetNotes("default").Shares);

			// load the notes
			NoteCollection noteCollection = user.GetNotes("default");

			Note noteToChange = ConvertNote(note);

			// The note is added in memory first and only persisted by the following SaveNotes
			// call.
			noteCollection.AddNote(noteToChange);
			user.SaveNotes();
		}

		public void UpdateNote(string sessionStr, string email, NoteData note)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, user.GetNotes("default").Shares);

			Note noteToChange = ConvertNote(note);

			// load the notes
			NoteCollection noteCollection = user.GetNotes("default");
			// The client's note is converted before the collection is loaded; SaveNotes then
			// persists the change.
			noteCollection.UpdateNote(noteToChange);
			user.SaveNotes();
		}

		public void RemoveNote(string sessionStr, string email, string noteGuid)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, user.GetNotes("default").Shares);

			// load the notes
			NoteCollection noteCollection = user.GetNotes("default");
			// The removal is made in memory and then written out by SaveNotes.
			noteCollection.RemoveNote(noteGuid);
			user.SaveNotes();
		}

		private NoteData[] ConvertNotes(NoteCollection noteCollection)
		{
			ArrayList noteDataArr = new ArrayList();

			// The array is cloned before iteration. This is a shallow copy, so the loop walks a
			// fixed set of Note references even if the collection's array is replaced meanwhile.
			Note[] notes = (Note[]) noteCollection.Notes.Clone();

			foreach(Note note in notes)
				noteDataArr.Add(ConvertNote(note));

			return (NoteData[]) noteDataArr.ToArray(typeof(NoteData));
		}

		/// <summary>
		/// This overload and the next copy the same seven fields in opposite directions. A new Note
		/// field has to be added to both, or it is lost on one trip.
		/// </summary>
		private NoteData ConvertNote(Note note)
		{
			NoteData noteData = new NoteData();
			
			noteData.guid = note.guid;
			noteData.text = note.text;
			noteData.type = note.type;
			noteData.dateCreated = note.dateCreated;
			noteData.color = note.color;
			noteData.categories = note.categories;
			noteData.LastModifiedUTC = note.LastModifiedUTC;

			return noteData;
		}

		private Note ConvertNote(NoteData note)
		{
			Note convertedNote = new Note();

			convertedNote.guid = note.guid;
			convertedNote.text = note.text;
			convertedNote.type = note.type;
			convertedNote.dateCreated = note.dateCreated;
			convertedNote.color = note.color;
			convertedNote.categories = note.categories;
			convertedNote.LastModifiedUTC = note.LastModifiedUTC;

			return convertedNote;
		}


		#endregion

		#region Email Report Methods

		public void SendEmailReport(string sessionStr, string email, string id)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// No user lookup is made here before the access check, and null shares limit access to
			// the system administrator, a domain administrator or the owner.
			CheckSessionUser(sessionStr, email, null);
			EmailReportProcessor.ManualSendEmailReport(email, id);
		}

		public EmailReport[] GetEmailReports(string sessionStr, string email)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			// Every report method below loads the user and then passes null shares, so shares
			// never grant access to reports.
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			EmailReport[] emailReportArr = new EmailReport[0];

			// convert them
			emailReportArr = ConvertReports(user.EmailReports.EmailReports);

			return emailReportArr;
		}

		public EmailReport GetEmailReport(string sessionStr, string email, string idReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.EmailReport report = user.EmailReports.GetReport(idReport);
			// A missing report id throws with the id in the message.
			if(report == null) throw new Exception(string.Format("The email report with id \"{0}\" does not exist", idReport));

			return ConvertReport(report);
		}

		public void AddEmailReport(string sessionStr, string email, EmailReport emailReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.EmailReport reportToCreate = ConvertReport(emailReport);
			// The report is saved with the user first. The report manager is then told the
			// address, id and frequency, so its schedule stays in step with the stored reports.
			user.EmailReports.AddReport(reportToCreate);
			user.SaveReports();

			// update the report manager to include the new report
			MailServer.reportManager.AddEmailReport(email, reportToCreate.id, reportToCreate.frequency);
		}

		public void UpdateEmailReport(string sessionStr, string email, EmailReport emailReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.EmailReport updatedReport = ConvertReport(emailReport);

			// After the stored report is replaced and saved, only the id and frequency are passed
			// on to the report manager.
			user.EmailReports.UpdateEmailReport(updatedReport);
			user.SaveReports();

			// update the report manager
			MailServer.reportManager.UpdateEmailReport(updatedReport.id, updatedReport.frequency);
		}

		public void RemoveEmailReport(string sessionStr, string email, string idReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			// The report is removed from the user and saved, and then its id is dropped from the
			// report manager's schedule.
			user.EmailReports.RemoveReport(idReport);
			user.SaveReports();

			// update the report manager
			MailServer.reportManager.RemoveEmailReport(idReport);
		}

		#endregion

		#region Favorite Report Methods

		public FavoriteReport[] GetFavoriteReports(string sessionStr, string email)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			FavoriteReport[] favoriteReportArr = new FavoriteReport[0];

			// convert them
			favoriteReportArr = ConvertFavoriteReports(user.FavoriteReports.FavoriteReports);

			return favoriteReportArr;
		}

		public FavoriteReport GetFavoriteReport(string sessionStr, string email, string idReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.FavoriteReport favoriteReport = user.FavoriteReports.GetReport(idReport);
			if(favoriteReport == null) throw new Exception(string.Format("The favorite report with id \"{0}\" does not exist", idReport));

			return ConvertFavoriteReport(favoriteReport);
		}

		public void AddFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			// Favorite reports are stored with the user alone; unlike email reports, no report
			// manager is told of the change.
			user.FavoriteReports.AddReport(ConvertFavoriteReport(favoriteReport));
			user.SaveReports();
		}

		public void UpdateFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.FavoriteReport updatedReport = ConvertFavoriteReport(favoriteReport);

			user.FavoriteReports.UpdateFavoriteReport(updatedReport);
			user.SaveReports();
		}

		public void RemoveFavoriteReport(string sessionStr, string email, string idReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			user.FavoriteReports.RemoveReport(idReport);
			user.SaveReports();
		}

		/// <summary>
		/// Converts each stored favorite report in array order.
		/// </summary>
		private FavoriteReport[] ConvertFavoriteReports(MailStore.Stats.FavoriteReport[] favoriteReports)
		{
			System.Collections.Generic.List<FavoriteReport> favoriteReportsList = new System.Collections.Generic.List<FavoriteReport>();

			foreach(MailStore.Stats.FavoriteReport favoriteReport in favoriteReports)
				favoriteReportsList.Add(ConvertFavoriteReport(favoriteReport));

			return favoriteReportsList.ToArray();
		}

		/// <summary>
		/// This overload and the next copy the same eleven fields in opposite directions, so a new
		/// field must be added to both.
		/// </summary>
		private FavoriteReport ConvertFavoriteReport(MailStore.Stats.FavoriteReport favoriteReport)
		{
			FavoriteReport report = new FavoriteReport();

			report.id = favoriteReport.id;
			report.chartType = favoriteReport.chartType;
			report.chartValue1 = favoriteReport.chartValue1;
			report.chartValue2 = favoriteReport.chartValue2;
			report.defaultDateRange = favoriteReport.defaultDateRange;
			report.groupBy = favoriteReport.groupBy;
			report.idReport = favoriteReport.idReport;
			report.name = favoriteReport.name;
			report.rowsToShow = favoriteReport.rowsToShow;
			report.sortBy = favoriteReport.sortBy;
			report.sortOrder = favoriteReport.sortOrder;

			return report;
		}

		private MailStore.Stats.FavoriteReport ConvertFavoriteReport(FavoriteReport favoriteReport)
		{
			MailStore.Stats.FavoriteReport report = new MailStore.Stats.FavoriteReport();

			report.id = favoriteReport.id;
			report.chartType = favoriteReport.chartType;
			report.chartValue1 = favoriteReport.chartValue1;
			report.chartValue2 = favoriteReport.chartValue2;
			report.defaultDateRange = favoriteReport.defaultDateRange;
			report.groupBy = favoriteReport.groupBy;
			report.idReport = favoriteReport.idReport;
			report.name = favoriteReport.name;
			report.rowsToShow = favoriteReport.rowsToShow;
			report.sortBy = favoriteReport.sortBy;
			report.sortOrder = favoriteReport.sortOrder;

			return report;
		}

		#endregion

		#region Custom Report Methods

		public CustomReport[] GetCustomReports(string sessionStr, string email)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			CustomReport[] customReportArr = new CustomReport[0];

			// convert them
			customReportArr = ConvertCustomReports(user.CustomReports.CustomReports);

			return customReportArr;
		}

		public CustomReport GetCustomReport(string sessionStr, string email, string idReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.CustomReport customReport = user.CustomReports.GetReport(idReport);
			if(customReport == null) throw new Exception(string.Format("The custom report with id \"{0}\" does not exist", idReport));

			return ConvertCustomReport(customReport);
		}

		public void AddCustomReport(string sessionStr, string email, CustomReport customReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			// Custom reports, like favorites, are saved with the user and nothing else is
			// notified.
			user.CustomReports.AddReport(ConvertCustomReport(customReport));
			user.SaveReports();
		}

		public void UpdateCustomReport(string sessionStr, string email, CustomReport customReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			MailStore.Stats.CustomReport updatedReport = ConvertCustomReport(customReport);

			user.CustomReports.UpdateCustomReport(updatedReport);
			user.SaveReports();
		}

		public void RemoveCustomReport(string sessionStr, string email, string idReport)
		{
			if(!RemoteSecurity.IsSessionValid(sessionStr))
				throw new SessionTimeOutException();

			// load the user using their email address
			User user = null;
			if(!mailman.GetUser(email, ref user) || user == null) throw new Exception(string.Format("User \"{0}\" does not exist", email));
			CheckSessionUser(sessionStr, email, null);

			user.CustomReports.RemoveReport(idReport);
			user.SaveReports();
		}

		/// <summary>
		/// Converts each stored custom report in array order, items included.
		/// </summary>
		private CustomReport[] ConvertCustomReports(MailStore.Stats.CustomReport[] customReports)
		{
			System.Collections.Generic.List<CustomReport> customReportsList = new System.Collections.Generic.List<CustomReport>();

			foreach(MailStore.Stats.CustomReport customReport in customReports)
				customReportsList.Add(ConvertCustomReport(customReport));

			return customReportsList.ToArray();
		}

		/// <summary>
		/// Copies id, default date range and name, then converts each item in order into a new
		/// array.
		/// </summary>
		private CustomReport ConvertCustomReport(MailStore.Stats.CustomReport customReport)
		{
			CustomReport report = new CustomReport();

			report.id = customReport.id;
			report.defaultDateRange = customReport.defaultDateRange;
			report.name = customReport.name;

			System.Collections.Generic.List<CustomReportItem> reportItems = new System.Collections.Generic.List<CustomReportItem>();
			foreach(MailStore.Stats.CustomReportItem reportItem in customReport.CustomReportItems)
				reportItems.Add(ConvertCustomReportItem(reportItem));
			report.reportItems = reportItems.ToArray();

			return report;
		}

		/// <summary>
		/// Items are added one by one through AddReport in the client's order. The report-level
		/// fields are the same three that the other overload copies.
		/// </summary>
		private MailStore.Stats.CustomReport ConvertCustomReport(CustomReport customReport)
		{
			MailStore.Stats.CustomReport report = new MailStore.Stats.CustomReport();

			report.id = customReport.id;
			report.defaultDateRange = customReport.defaultDateRange;
			report.name = customReport.name;

			foreach(CustomReportItem reportItem in customReport.reportItems)
				report.AddReport(ConvertCustomReportItem(reportItem));

			return report;
		}

		/// <summary>
		/// Items carry ten fields, the favorite-report set without defaultDateRange. This overload
		/// and the next must stay in step.
		/// </summary>
		private CustomReportItem ConvertCustomReportItem(MailStore.Stats.CustomReportItem reportItem)
		{
			CustomReportItem report = new CustomReportItem();

			report.id = reportItem.id;
			report.chartType = reportItem.chartType;
			report.chartValue1 = reportItem.chartValue1;
			report.chartValue2 = reportItem.chartValue2;
			report.groupBy = reportItem.groupBy;
			report.idReport = reportItem.idReport;
			report.name = reportItem.name;
			report.rowsToShow = reportItem.rowsToShow;
			report.sortBy = reportItem.sortBy;
			report.sortOrder = reportItem.sortOrder;

			return report;
		}

		private MailStore.Stats.CustomReportItem ConvertCustomReportItem(CustomReportItem reportItem)
		{
			MailStore.Stats.CustomReportItem report = new MailStore.Stats.CustomReportItem();

			report.id = reportItem.id;
			report.chartType = reportItem.chartType;
			report.chartValue1 = reportItem.chartValue1;
			report.chartValue2 = reportItem.chartValue2;
			report.groupBy = reportItem.groupBy;
			report.idReport = reportItem.idReport;
			report.name = reportItem.name;
			report.rowsToShow = reportItem.rowsToShow;
			report.sortBy = reportItem.sortBy;
			report.sortOrder = reportItem.sortOrder;

			return report;
		}

		#endregion
	}
}

namespace EvbeDex.ZallaLio.Remoting
{
	using System;
	using System.Collections;
    using System.Collections.Generic;
	using System.Net;

    using EvbeDex.ZallaLio.Remoting.DataClasses;
	using EvbeDex.ZallaLio.Remoting.Sharing;

    using E = EvbeDex.Events;

	/// <summary>
	/// This file contains all the available calls for the remote client interface.
	/// <example>
	/// For example, RemoteMail.Connect needs to be called prior to all calls to RemoteMail.
	/// The following is aproper login example.
	/// <code lang="C#">
	/// // we assume the following variables exist
	/// string [] args;				// command line arguments array
	/// string hostName = "";		// host to connect to
	/// byte [] userName;			// username used to connect
	/// byte [] password;			// password used to connect
	/// 
	/// // first we need to connect
	/// if (args.Length &gt; 0) // have host value
	/// 	hostName = args[0];
	/// RemoteMail.Connect(hostName);
	/// 
	/// try
	/// {
	/// 	// then try to login
	/// 	UserData data = RemoteMail.Login("", userName, password);
	/// 
	/// 	// 
	/// 	// perform additional calls here
	/// 	// 
	/// 
	/// 	// log out
	/// 	RemoteMail.Logout();
	/// }
	/// catch
	/// {
	/// 	// error occurred
	/// }
	/// 
	/// </code>
	/// </example>
	/// </summary>
	public class RemoteMail
	{
		//
		// Private fields
		//
		static IMail mail;
		/// <summary>
		/// Starts as loopback and is replaced by the first address DNS returns for this host.
		/// Nothing shown in this file reads it.
		/// </summary>
		private static string localIP;

		/// <summary>
		/// Returns true if the object is connected to the remote server
		/// </summary>
		private static bool IsConnected
		{
			get
			{
				// Activator.GetObject only builds a transparent proxy and does not contact the
				// server. A non-null proxy therefore does not prove the server is reachable. An
				// unreachable server shows up as a remoting exception on the first forwarded call,
				// not as the "Not connected" exception.
				if(null == mail)
				{
					Connect(null);

					// This is false only if Connect left the proxy null. Connect's catch block
					// assigns a loopback proxy, so that needs GetObject itself to return null.
					if(null == mail)
						return false;
				}

				// Once a proxy exists it is reused for every later call. It is never checked again
				// or rebuilt here, only by an explicit Connect.
				return true;
			}
		}

		/// <summary>
		/// Initialize class
		/// </summary>
		static RemoteMail()
		{
			// Loopback default, kept whenever the DNS lookup below fails or returns no addresses.
			localIP = "127.0.0.1";
			// Starting from null makes the first IsConnected read fall through to Connect(null).
			mail = null;

			// try to get local IP for when we connect to ourself
			try
			{
				// Any DNS failure is swallowed by the empty catch, because the type initializer
				// must not throw. A throwing static constructor would make every later use of
				// RemoteMail fail with TypeInitializationException.
				string hostName = Dns.GetHostName();
				IPHostEntry addrs = Dns.GetHostEntry( hostName );

				// Takes the first entry in whatever order the resolver returns, which may be an
				// IPv6 address rather than IPv4.
				IPAddress[] list = addrs.AddressList;
				if (list.Length > 0)
					localIP = list[0].ToString();
			}
			catch
			{}
		}

		#region Administration Calls
		/// <summary>
		/// Connects the remote object to either the local service or the remote server
		/// </summary>
		/// <param name="webServerAddress">specify null or an empty string to use the local service,
		/// otherwise specify the URL of the server to connect to</param>
		public static void Connect( string webServerAddress )
		{
			// Every branch replaces the one static proxy shared by all callers in the process.
			// Calling Connect retargets every later call made from any thread.
			try
			{
				// The literal "IPC" is compared with ==, which is ordinal and case-sensitive, so
				// "ipc" falls through to the TCP branch as a host name. It selects the named IPC
				// channel "ZallaLio" instead of TCP.
				if(webServerAddress == "IPC")
				{
					mail = (IMail)Activator.GetObject(
						typeof(IMail),
						"ipc://ZallaLio/Mail");
				}
				else if((null == webServerAddress) || (webServerAddress.Length == 0))
				{
					// A null or empty address means the local service on the loopback interface,
					// port 17001.
					mail = (IMail)Activator.GetObject(
						typeof(IMail),
						"tcp://127.0.0.1:17001/Mail");
				}
				else
				{
					mail = (IMail)Activator.GetObject(
						typeof(IMail),
						"tcp://" + webServerAddress + ":17001/Mail");
				}
			}
			catch
			{
                // If building the proxy for the requested target throws, the fallback is the local
                // service, not null. The caller is not told that the target changed. An exception
                // here is not caught and propagates to the caller.
                mail = (IMail)Activator.GetObject(
                    typeof(IMail),
                    "tcp://127.0.0.1:17001/Mail");
			}
		}
		#endregion

		#region Mailbox Management Calls
		/// <summary>
		/// Adds a new user to ZallaLio
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The name of the domain the user must belong to.</param>
		/// <param name="userData">The UserData class including all the information about the user.</param>
		public static void AddUser(string sessionStr, string domainName, UserData userData)
		{
			// Every forwarding method first runs this check. It may itself trigger Connect(null),
			// so the first call on a fresh process silently targets the local service.
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// Forwarded as-is. Server-side errors arrive through remoting as exceptions and are
			// not wrapped here.
			mail.AddUser(sessionStr, domainName, userData);
		}

		/// <summary>
		/// Gets the quick statistics shown to the system administrator.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		public static SystemAdminQuickStats GetSystemAdminQuickStats(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetSystemAdminQuickStats(sessionStr);
		}

		/// <summary>
		/// Deletes a user from ZallaLio.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The domain that the user belongs to.</param>
		/// <param name="userName">The username of the user to delete.</param>
		public static void DeleteUser(string sessionStr, string domainName, string userName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteUser(sessionStr, domainName, userName);
		}

		/// <summary>
		/// Retrieves the UserData for the user identified by email.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the user that will be updated, in the form of username@domainname.com.</param>
		public static UserData GetUser(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUser(sessionStr, email);
		}

		/// <summary>
		/// Retrieves when users last logged in after a certain time.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="start">The date from which to get when users last logged in.</param>
		/// <returns></returns>
		public static LastLoginUser[] GetLastLoginTimes(string sessionStr, DateTime start)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// Only users whose last login is at or after start are meant to be returned. The date
			// crosses the remoting boundary as a DateTime with its Kind preserved.
			return mail.GetLastLoginTimes(sessionStr, start);
		}

		/// <summary>
		/// Retrieves the UserData for the primary domain administrator for a domain.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The name of the domain to get the primary domain administrator for.</param>
		public static UserData GetPrimaryDomainAdmin(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetPrimaryDomainAdmin(sessionStr, domainName);
		}

		/// <summary>
		/// Retrieves the UserData for the new user default settings for a domain.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The name of the domain to get the new user settings for.</param>
		public static UserSettings GetNewUserDefaultSettings(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetNewUserDefaultSettings(sessionStr, domainName);
		}

		/// <summary>
		/// Sets the primary domain administrator for a domain.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The name of the domain to set the primary domain administrator for.</param>
		/// <param name="adminUserName">The user name (not email) of the primary domain administrator.</param>
		public static void SetPrimaryDomainAdmin(string sessionStr, string domainName, string adminUserName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetPrimaryDomainAdmin(sessionStr, domainName, adminUserName);
		}

		/// <summary>
		/// Sets the new password for a user.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the user to set the new password for.</param>
		/// <param name="oldPassword">The old password of the user to be changed.</param>
		/// <param name="newPassword">The new password to set for the user.</param>
		public static void SetPassword(string sessionStr, string email, string oldPassword, string newPassword)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetPassword(sessionStr, email, oldPassword, newPassword);
		}

		/// <summary>
		/// Updates the information for a user.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the user that will be updated, in the form of username@domainname.com.</param>
		/// <param name="userData">The UserData data structure that includes all the information for the user.</param>
		public static void UpdateUser(string sessionStr, string email, UserData userData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateUser(sessionStr, email, userData);
		}

		/// <summary>
		/// Sets the security level for a user.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the user that will be updated, in the form of username@domainname.com.</param>
		/// <param name="securityFlagsData">The new security flags to set for this user.</param>
		public static void SetSecurityLevel(string sessionStr, string email, SecurityFlagsData securityFlagsData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetSecurityLevel(sessionStr, email, securityFlagsData);
		}
        #endregion

		#region Domain Management Calls

		/// <summary>
		/// Get the domain path for a specified domain.
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <returns>The path for that domain.</returns>
		public static string GetDefaultDomainPath(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDefaultDomainPath(sessionStr, domainName);
		}

		/// <summary>
		/// Adds a new domain to the system.
		/// </summary>
		/// <param name="domainData">A structure containing the data that should be used when adding a new domain.</param>
		public static void AddDomain(string sessionStr, DomainData domainData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddDomain(sessionStr, domainData);
		}

		/// <summary>
		/// Deletes an existing domain from the system.
		/// </summary>
		/// <param name="name">The name of the domain to delete.</param>
		/// <param name="deleteFiles">Set to true to delete the email files"/></param>
		public static void DeleteDomain(string sessionStr, string name, bool deleteFiles)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteDomain(sessionStr, name, deleteFiles);
		}

		/// <summary>
		/// Gets the properties about a domain.
		/// </summary>
		/// <param name="name">The name of the domain to get data for.</param>
		/// <returns>A data structure with the properties of the domain.</returns>
		public static DomainData GetDomain(string sessionStr, string name)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomain(sessionStr, name);
		}

		/// <summary>
		/// Renames a domain
		/// </summary>
		/// <param name="oldName">The old domain name.</param>
		/// <param name="newName">The new domain name.</param>
		public static void RenameDomain(string sessionStr, string oldName, string newName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RenameDomain(sessionStr, oldName, newName);
		}

		/// <summary>
		/// Updates the information for a domain.
		/// </summary>
		/// <param name="domainName">The name of the domain to update information for.</param>
		/// <param name="data">The DomainData structure that includes the domain name and information about the domain to update.</param>
		public static void UpdateDomain(string sessionStr, string domainName, DomainData data)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateDomain(sessionStr, domainName, data);
		}

		/// <summary>
		/// Updates the new user default settings for a domain
		/// </summary>
		/// <param name="domainName">The name of the domain to set the new user default settings for.</param>
		/// <param name="newUserDefaults">The new user default settings.</param>
		public static void UpdateDomain(string sessionStr, string domainName, UserSettings newUserDefaults)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateDomain(sessionStr, domainName, newUserDefaults);
		}

		/// <summary>
		/// Reloads the domain if it is already loaded
		/// </summary>
		public static void ReloadDomain(string sessionStr, string name)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.ReloadDomain(sessionStr, name);
		}

		/// <summary>
		/// Adds an entry to the activation log.
		/// </summary>
		/// <param name="activationOperation">Operation with description to be added to log</param>
		public static void AddToActivationLog(string sessionStr, string activationOperation)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddToActivationLog(sessionStr, activationOperation);
		}

		/// <summary>
		/// Loads the domain name.
		/// </summary>
		/// <param name="name">The name.</param>
		public static void LoadDomain(string sessionStr, string name)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.LoadDomain(sessionStr, name);
		}

		/// <summary>
		/// Gets all of the domain alias items for a domain.
		/// </summary>
		/// <param name="domainName">The name of the domain or an empty string for all of the domain alias items.</param>
		/// <returns>An array of all of the domain alias items for the domain.</returns>
		public static DomainAliasData[] GetDomainAliases(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainAliases(sessionStr, domainName);
		}

		/// <summary>
		/// Gets all of the domain alias items for each domain.
		/// </summary>
		/// <returns>An array of all of the domain alias items for each domain.</returns>
		public static DomainAliasData[] GetDomainAliases(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainAliases(sessionStr);
		}

		/// <summary>
		/// Adds a new domain alias to the system.
		/// </summary>
		/// <param name="aliasName">The name for the domain alias.</param>
		/// <param name="domainName">The target domain that the domain alias will apply to.</param>
		/// <param name="checkMx">Set to true to check MX records when accepting/sending mail</param>
		public static void AddDomainAlias(string sessionStr, string aliasName, string domainName, bool checkMx)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddDomainAlias(sessionStr, aliasName, domainName, checkMx);
		}

		/// <summary>
		/// Deletes an existing domain alias from the system.
		/// </summary>
		/// <param name="aliasName">The name of the domain alias to delete.</param>
		public static void DeleteDomainAlias(string sessionStr, string aliasName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteDomainAlias(sessionStr, aliasName);
		}

		/// <summary>
		/// Gets all domains in the system.
		/// </summary>
		/// <returns>An array of all of the domains.</returns>
		public static DomainData[] ListDomains(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ListDomains(sessionStr);
		}	

		/// <summary>
		/// Gets all domains in the system matching a specific search string.
		/// </summary>
		/// <param name="searchStr">The search string.</param>
		/// <returns>An array of all of the domains.</returns>
		public static DomainData[] ListDomains(string sessionStr, string searchStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ListDomains(sessionStr, searchStr);
		}	
	
		/// <summary>
		/// Gets all users for a domain.
		/// </summary>
		/// <param name="domainName">The name of the domain to get users for.</param>
		/// <returns>An array of all users for that domain.</returns>
		public static UserData[] ListUsers(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ListUsers(sessionStr, domainName);
		}
		
		/// <summary>
		/// Gets all users for a domain.
		/// </summary>
		/// <param name="domainName">The name of the domain to get users for.</param>
		/// <param name="searchStr">The search string.</param>
		/// <returns>An array of all users for that domain.</returns>
		public static UserData[] ListUsers(string sessionStr, string domainName, string searchStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ListUsers(sessionStr, domainName, searchStr);
		}
        #endregion

		#region Client Login / Logout
		/// <summary>
		/// Logs in a user to ZallaLio.
		/// </summary>
		/// <param name="initializationStr">The initialization string for a Remote Session.</param>
		/// <param name="email">The email address of the user.</param>
		/// <param name="password">The password for the user.</param>
		/// <param name="recordLogin">Set to true to record the login time.</param>
		/// <returns>A UserData data structure that contains information about the current user.</returns>
        public static UserData Login(string initializationStr, byte[] email, byte[] password, bool recordLogin)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// recordLogin is passed through unchanged. With true, the server records the login
			// time.
			return mail.Login(initializationStr, email, password, recordLogin);
		}

		/// <summary>
		/// Logs in a user to ZallaLio that does not do bad login checking
		/// </summary>
		/// <param name="initializationStr">The initialization string for a Remote Session.</param>
		/// <param name="email">The email address of the user.</param>
		/// <param name="password">The password for the user.</param>
		/// <returns>A UserData data structure that contains information about the current user.</returns>
		public static UserData Login(string initializationStr, byte[] email, byte[] password)
		{
			// This overload always sends recordLogin = true.
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// This has the same effect as calling the four-argument Login with recordLogin set to
			// true.
			return mail.Login(initializationStr, email, password, true);
		}
        #endregion

		#region Mailbox Folder Calls
		/// <summary>
		/// Gets all of the folders for a specified mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to get to get folders for.</param>
		/// <param name="recursive">Determines if all child folders should be gotten or not.</param>
		/// <returns>An array with all of the folders in the mailbox.</returns>
		public static Folder[] ListFolders(string sessionStr, string email, bool recursive)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ListFolders(sessionStr, email, recursive);
		}

		/// <summary>
		/// Gets information about a folder in a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="emailAddress">The email address of the mailbox that owns the folder.</param>
		/// <param name="folder">The name of the folder.</param>
		public static FolderInfo GetFolderInfo(string sessionStr, string emailAddress, string folder)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetFolderInfo(sessionStr, emailAddress, folder);
		}

		/// <summary>
		/// Gets a folder in a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="emailAddress">The email address of the mailbox that owns the folder.</param>
		/// <param name="folder">The name of the folder.</param>
		public static Folder GetFolder(string sessionStr, string emailAddress, string folder)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetFolder(sessionStr, emailAddress, folder);
		}

		/// <summary>
		/// Adds a new folder to a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to get to add the folder to.</param>
		/// <param name="folderName">The name of the new folder to add.</param>
		public static void AddFolder(string sessionStr, string email, string folderName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddFolder(sessionStr, email, folderName);
		}

		/// <summary>
		/// Deletes a folder from a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox that owns the folder to delete.</param>
		/// <param name="folderName">The name of the folder to delete</param>
		public static void DeleteFolder(string sessionStr, string email, string folderName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteFolder(sessionStr, email, folderName);
		}

		/// <summary>
		/// Renames a folder in a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox that owns the folder to rename.</param>
		/// <param name="folderName">The current name of the folder to change.</param>
		/// <param name="newFolderName">The new name to be used for the specified folder.</param>
		public static void RenameFolder(string sessionStr, string email, string folderName, string newFolderName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RenameFolder(sessionStr, email, folderName, newFolderName);
		}

		#endregion

		#region Message Retrieval Calls

        /// <summary>
        /// Retrieves MessageInfo for recent messages, but doesn't sort them.
        /// </summary>
        public static MessageInfo[] GetRecentMessageList(string sessionStr, string email, string folderName)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            // The client name GetRecentMessageList forwards to the server member
            // GetRecentMessageListing. The names differ across the boundary.
            return mail.GetRecentMessageListing(sessionStr, email, folderName);
        }

		/// <summary>
		/// Retrieves the MessageInfo for a single message.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="emailAddress">The email address of the mailbox containing the message.</param>
		/// <param name="folder">The folder containing the message.</param>
		/// <param name="uid">The UID of the message.</param>
		public static MessageInfo GetMessageInfo(string sessionStr, string emailAddress, string folder, uint uid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetMessageInfo(sessionStr, emailAddress, folder, uid);
		}

		/// <summary>
		/// Retrieves all of the MessageListing for a mailbox folder.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to get messages from.</param>
		/// <param name="folderName">The name of the folder to get messages from.</param>
		/// <returns>An array of all of the messages for a specified mailbox folder.</returns>
		public static MessageListing GetMessageList(string sessionStr, string email, string folderName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// All four GetMessageList overloads forward to differently shaped GetMessageListing
			// members on the server. Overload resolution is by parameter types, so argument order
			// matters when adding more.
			return mail.GetMessageListing(sessionStr, email, folderName);
		}

		/// <summary>
		/// Retrieves MessageListing for a mailbox folder.
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email"></param>
		/// <param name="folderName"></param>
		/// <param name="sortBy"></param>
		/// <param name="sortAscending"></param>
		/// <returns></returns>
		public static MessageListing GetMessageList(string sessionStr, string email, string folderName, MessageSortType sortBy, bool sortAscending)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetMessageListing(sessionStr, email, folderName, sortBy, sortAscending);
		}

		/// <summary>
		/// Retrieves MessageListing for a mailbox folder.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to get messages from.</param>
        /// <param name="ownerEmail">The email address that actually owns the mailbox.</param>
		/// <param name="folderName">The name of the folder to get messages from.</param>
		/// <param name="startIndex"></param>
		/// <param name="count"></param>
		/// <param name="sortBy"></param>
		/// <param name="sortAscending"></param>
		/// <returns></returns>
        public static MessageListing GetMessageList(string sessionStr, string email, string ownerEmail, string folderName, int startIndex, int count, MessageSortType sortBy, bool sortAscending)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            // startIndex and count are passed as given. Range checking, including negative or
            // oversized values, is left to the server.
            return mail.GetMessageListing(sessionStr, email, ownerEmail, folderName, startIndex, count, sortBy, sortAscending);
        }

		/// <summary>
		/// Retrieves all of the MessageInfo for a mailbox folder centered around a specified message UID.
		/// </summary>
		/// <param name="startingUID">Center message UID.</param>
		/// <param name="back">The amount of messages before the center message to retrieve.</param>
		/// <param name="forward">The amount of messages after the center message to retrieve.</param>
		/// <param name="sortBy"></param>
		/// <param name="sortAscending"></param>
		/// <returns></returns>
		public static CenteredMessageListing GetMessageList(string sessionStr, string emailAddress, string folderName, uint startingUID, int back, int forward, MessageSortType sortBy, bool sortAscending)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// This overload is chosen by its uint startingUID. Passing an int literal for it binds
			// to no other overload, because no other overload takes an int in that position with
			// this arity.
			return mail.GetMessageListing(sessionStr, emailAddress, folderName, startingUID, back, forward, sortBy, sortAscending);
		}

		#endregion

		#region Message Management Calls
		/// <summary>
		/// Expunges messages from a folder that are marked as deleted
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to expunge messages from.</param>
		/// <param name="folderName">The name of the folder to expunge messages from.</param>
		public static void ExpungeMessages(string sessionStr, string email, string folderName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.ExpungeMessages(sessionStr, email, folderName);
		}

		/// <summary>
		/// Updates the message statistics of the Bayesian Spam filter
		/// </summary>
		public static void UpdateBayesianStatistics( string sessionStr )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateBayesianStatistics( sessionStr );
		}

		/// <summary>
		/// Reports a message as ham (not spam) within the Bayesian filter
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="emailAddress">The mailbox containing the message</param>
		/// <param name="folderName">The folder containing the message</param>
		/// <param name="uid">The message's UID</param>
		public static void ReportAsNotSpam( string sessionStr, string emailAddress, string folderName, uint uid )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.ReportHam( sessionStr, emailAddress, folderName, uid );
		}

		/// <summary>
		/// Reports a message as spam within the Bayesian filter
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="emailAddress">The mailbox containing the message</param>
		/// <param name="folderName">The folder containing the message</param>
		/// <param name="uid">The message's UID</param>
		public static void ReportSpam( string sessionStr, string emailAddress, string folderName, uint uid )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.ReportSpam( sessionStr, emailAddress, folderName, uid );
		}

		/// <summary>
		/// Moves messages from a folder to the Deleted Items folder (similar to calling DeleteMessage with all uids)
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox the folder to delete messages from belongs to.</param>
		/// <param name="folder">The name of the folder to delete all messages from.</param>
		public static void MoveMessagesToDeletedItems(string sessionStr, string email, string folder)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.MoveMessagesToDeletedItems(sessionStr, email, folder);
		}

		/// <summary>
		/// Sets the flags of a message.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox that the specified folder belongs to.</param>
		/// <param name="folderName">The name of the folder that contains the message.</param>
		/// <param name="uid">The UID of the message.</param>
		/// <param name="messageFlags">The flags of the message to set.</param>
		public static void StoreMessageFlags(string sessionStr, string email, string folderName, uint uid, MessageFlagsUpdateData messageFlags)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.StoreMessageFlags(sessionStr, email, folderName, uid, messageFlags);
		}

		/// <summary>
		/// Gets a message and marks it unread
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox that the specified folder belongs to</param>
		/// <param name="folderName">The name of the folder that the message is in.</param>
		/// <param name="uid">The UID of the message to retrieve.</param>
		/// <returns></returns>
		public static MessageData GetMessage(string sessionStr, string email, string folderName, uint uid)
		{
			// Defaults markUnread to true, so this overload always asks the server to mark the
			// message unread on retrieval.
			return GetMessage( sessionStr, email, folderName, uid, true );
		}

		/// <summary>
		/// Gets a message and marks it unread
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox that the specified folder belongs to</param>
		/// <param name="folderName">The name of the folder that the message is in.</param>
		/// <param name="uid">The UID of the message to retrieve.</param>
		/// <param name="markUnread">Mark as unread when retrieved</param>
		/// <returns></returns>
		public static MessageData GetMessage(string sessionStr, string email, string folderName, uint uid,  bool markUnread)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetMessage( sessionStr, email, folderName, uid, markUnread );
		}

		/// <summary>
		/// Gets the full RFC822 string for a message.
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="emailAddress">The email address of the mailbox that the message to get resides in.</param>
		/// <param name="folderName">The name of the folder that the message to get resides in.</param>
		/// <param name="messageUid">The UID of the message to get.</param>
		/// <returns>Returns the full RFC822 string for a message.</returns>
		public static string GetFullMessageText( string sessionStr, string emailAddress, string folderName, uint messageUid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetFullMessageText( sessionStr, emailAddress, folderName, messageUid );
		}

        /// <summary>
        /// Gets the mailbox information
        /// </summary>
        /// <param name="sessionStr">current session string</param>
        /// <param name="email">email address of the mailbox info to get</param>
        /// <returns></returns>
        public static MailboxInformation GetMailboxInformation(string sessionStr, string email)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetMailboxInformation(sessionStr, email);
        }

		/// <summary>
		/// Extracts a message part from the file if it exists
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email"></param>
		/// <param name="folderName"></param>
		/// <param name="uid"></param>
		/// <param name="partID"></param>
		/// <returns></returns>
		public static MessagePartData GetMessagePart( string sessionStr, string email, string folderName, uint uid, int partID )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetMessagePart( sessionStr, email, folderName, uid, partID );
		}
        #endregion

		#region Message Sending Calls

		/// <summary>
		/// Copies a message from one location to another.
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="sourceOwnerEmail"></param>
		/// <param name="sourceFolder"></param>
		/// <param name="destOwnerEmail"></param>
		/// <param name="destFolder"></param>
		/// <param name="messageID"></param>
		public static void CopyMessage( string sessionStr, string sourceOwnerEmail, string sourceFolder, string destOwnerEmail, string destFolder, uint messageID )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.CopyMessage( sessionStr, sourceOwnerEmail, sourceFolder, destOwnerEmail, destFolder, messageID );
		}

		/// <summary>
		/// Sends an email message from ZallaLio.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The from address used for the email.</param>
		/// <param name="recipientsArr">An array of email addresses to send the message to.</param>
		/// <param name="messageText">The full source of the email message</param>
		public static void SendMessage(string sessionStr, string email, string [] recipientsArr, string messageText)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// The check runs only after the connection check, so an unreachable server is reported
			// before bad arguments. A null recipientsArr or email throws NullReferenceException
			// here, not this message. A from address of only whitespace counts as empty.
			if(recipientsArr.Length == 0 || email.Trim().Length == 0)
				throw(new Exception("The from address and recipient list cannot be empty."));

			// Recipient entries are not checked individually. An array holding only empty strings
			// passes the length test.
			mail.SendMessage( sessionStr, email, recipientsArr, messageText);
		}

		/// <summary>
		/// Sends an email message from ZallaLio.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="fromAddress">The from address used for the email.</param>
		/// <param name="recipientsArr">An array of email addresses to send the message to.</param>
		/// <param name="messageText">The full source of the email message</param>
		public static void SendMessageForSysAdmin(string sessionStr, string fromAddress, string [] recipientsArr, string messageText)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// The same rules as SendMessage apply. Empty recipients or a blank fromAddress are
			// refused locally, and nulls throw NullReferenceException.
			if(recipientsArr.Length == 0 || fromAddress.Trim().Length == 0)
				throw(new Exception("The from address and recipient list cannot be empty."));

			mail.SendMessageForSysAdmin(sessionStr, fromAddress, recipientsArr, messageText);
		}


        /// <summary>
        /// Delivers a message to a user's mailbox.
        /// </summary>
        /// <param name="sessionStr">current session string</param>
        /// <param name="emailAddress">user's email address</param>
        /// <param name="messageText">full source of the message to save in the mailbox</param>
        /// <returns>UID of the stored message</returns>
        public static uint SaveDraftMessage(string sessionStr, string emailAddress, string messageText)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            // Returns the UID the server assigned to the stored draft.
            return mail.SaveDraftMessage(sessionStr, emailAddress, messageText);
        }

		/// <summary>
		/// Sends an email message from ZallaLio.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="recipientType">The recipient type of recepient: recipient, domain, users, admin, postmaster, system</param>
		/// <param name="from">The from address.</param>
		/// <param name="recepient">The recipient.</param>
		/// <param name="toHeader">What shows up in the To: header field.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="messageText">The HTML or text body of the message.</param>
		/// <param name="html">Set to true if the body is in HTML.</param>
		public static void SendEmailToUsers(string sessionStr, string recipientType, string from, string recipient, string toHeader, string subject, string messageText, bool html)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SendEmailToUsers(sessionStr, recipientType, from, recipient, toHeader, subject, messageText, html);
		}

		/// <summary>
		/// Sends a reminder to users
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="recipientType">The recipient type of recepient: recipient, domain, users, admin, postmaster, system</param>
		/// <param name="recipient">The recipient.</param>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="messageText">The body of the message.</param>
		public static void SendReminder(string sessionStr, string recipientType, string recipient, string subject, string messageText)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SendReminder(sessionStr, recipientType, recipient, subject, messageText);
		}
		#endregion

		#region Client Management Calls

		#region Forward List Call

		/// <summary>
		/// Gets the forwarding list for a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="emailAddress">The email address of the mailbox to get the forwarding list for.</param>
		/// <returns>Returns the MailboxForwardList of that user.</returns>
		public static MailboxForwardList GetForwardList(string sessionStr, string emailAddress)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetForwardList( sessionStr, emailAddress );
		}

		/// <summary>
		/// Sets the forwarding list for a mailbox.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="emailAddress">The email address of the mailbox to set the forwarding list for.</param>
		/// <param name="forwardList">The MailboxForwardList containing the forwards of the mailbox.</param>
		public static void SetForwardList(string sessionStr, string emailAddress, MailboxForwardList forwardList)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetForwardList( sessionStr, emailAddress, forwardList );
		}
		#endregion

        #region User's category setters/getters

        /// <summary>
        /// Gets the list of categories associated to the user.
        /// </summary>
        /// <param name="sessionStr">current session string</param>
        /// <param name="email">the email address of the user whose categories are to be retrieved</param>
        /// <returns>string array containing the categories</returns>
        public static string[] GetUsersCategories(string sessionStr, string email)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetUsersCategories(sessionStr, email);
        }

        /// <summary>
        /// Sets the list of categories associated to the user.
        /// </summary>
        /// <param name="sessionStr">current session string</param>
        /// <param name="email">the email address of the user whose categories are to be set</param>
        /// <param name="categories">string array containing new categories</param>
        public static void SetUsersCategories(string sessionStr, string email, string[] categories)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetUsersCategories(sessionStr, email, categories);
        }

        #endregion

		#region Priority Overrides

		/// <summary>
		/// Gets a list of the priority overrides for the ZallaLio instance
		/// <para/>This method requires the System Administrator rights
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		public static PriorityOverride[] GetPriorityOverrides(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetPriorityOverrides(sessionStr);
		}

		/// <summary>
		/// Gets the priority override for a given address
		/// <para/>This method requires the System Administrator rights
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="address">The address to search for</param>
		public static PriorityOverride GetPriorityOverride(string sessionStr, string address)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetPriorityOverride(sessionStr, address);
		}

		/// <summary>
		/// Adds a priority override for a given address to ZallaLio
		/// <para/>This method requires the System Administrator rights
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="priorityOverride">The override to add</param>
		public static void AddPriorityOverride(string sessionStr, PriorityOverride priorityOverride)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddPriorityOverride(sessionStr, priorityOverride);
		}

		/// <summary>
		/// Updates a priority override for a given address to ZallaLio
		/// <para/>This method requires the System Administrator rights
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="priorityOverride">The override to update</param>
		public static void UpdatePriorityOverride(string sessionStr, PriorityOverride priorityOverride)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdatePriorityOverride(sessionStr, priorityOverride);
		}

		/// <summary>
		/// Deletes a priority override for a given address from ZallaLio
		/// <para/>This method requires the System Administrator rights
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="address">The address of the override to remove</param>
		public static void RemovePriorityOverride(string sessionStr, string address)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemovePriorityOverride(sessionStr, address);
		}

		#endregion

		#region Note Methods
		/// <summary>
		/// Gets the notes a user has stored
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The user's email address</param>
		/// <returns>The notes for that user</returns>
		public static NoteData [] GetNotes(string sessionStr, string email)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetNotes(sessionStr, email);
		}

		/// <summary>
		/// Gets the notes a user has stored
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The user's email address</param>
		/// <param name="noteGuid">The GUID of the note</param>
		/// <returns>The notes for that user</returns>
		public static NoteData GetNote(string sessionStr, string email, string noteGuid)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetNote(sessionStr, email, noteGuid);
		}

		/// <summary>
		/// Adds a note to a user
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The user's email address</param>
		/// <param name="note">The note to add</param>
		public static void AddNote(string sessionStr, string email, NoteData note)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.AddNote(sessionStr, email, note);
		}

		/// <summary>
		/// Updates a note for a user
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The user's email address</param>
		/// <param name="note">The note to update</param>
		public static void UpdateNote(string sessionStr, string email, NoteData note)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.UpdateNote(sessionStr, email, note);
		}

		/// <summary>
		/// Deletes a note for a user
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The user's email address</param>
		/// <param name="noteGuid">The note to add</param>
		public static void RemoveNote(string sessionStr, string email, string noteGuid)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.RemoveNote(sessionStr, email, noteGuid);
		}
		#endregion

		#region SyncML Calls
		/// <summary>
		/// Delete a SyncML device from a user
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The user instance</param>
		/// <param name="device">The device name of the SyncML device</param>
		public static void DeleteSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.DeleteSyncMLDevice(sessionStr, domainName, userName, deviceName);
		}

		/// <summary>
		/// Update a SyncML device
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The user instance</param>
		/// <param name="deviceName">The device name of the new SyncML device</param>
		/// <param name="device">The new SyncML device</param>
		public static void SetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName, SyncMLDevice device)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetSyncMLDevice(sessionStr, domainName, userName, deviceName, device);
		}

		/// <summary>
		/// Adds a log entry to the SyncML log
		/// </summary>
		/// <param name="emailAddress">The mailbox that this is for</param>
		/// <param name="device">The device name of the SyncML device</param>
		/// <param name="text">The text to add</param>
		/// <param name="logLevel">The log level, anything higher than 0, this is only logged if we are set to log as a higher level</param>
		public static void AddSyncMLLog(string sessionStr, string emailAddress, SyncMLDevice device, string text, int logLevel)
		{
			// This call goes straight to the proxy without the IsConnected check. It never
			// triggers the implicit Connect(null) and never produces the "Not connected"
			// exception.
			mail.AddSyncMLLog(sessionStr, emailAddress, device, text, logLevel);
		}

		/// <summary>
		/// Retrieve the SyncML device information from the user
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The user instance</param>
		public static SyncMLDevice GetSyncMLDevice(string sessionStr, string domainName, string userName, string deviceName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetSyncMLDevice(sessionStr, domainName, userName, deviceName);
		}

		/// <summary>
		/// Retrieve the SyncML device information from the user
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The user instance</param>
		public static SyncMLDevice [] GetSyncMLDevices(string sessionStr, string domainName, string userName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetSyncMLDevices(sessionStr, domainName, userName);
		}
		#endregion

		#region Appointment / Calendar Calls

		/// <summary>
		/// Gets the list of events
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The mailbox to retrieve the events from</param>
		/// <returns>CalendarData class is returned containin the individual EventData classes</returns>
		public static CalendarData GetCalendarEvents(string sessionStr, string domainName, string userName, string calendarName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetCalendarEvents( sessionStr, domainName, userName, calendarName );
		}

		/// <summary>
		/// Sets the list of events
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The mailbox to update the events for</param>
		/// <param name="data">The events to update</param>
		public static void UpdateCalendarEvents(string sessionStr, string domainName, string userName, string calendarName, CalendarData data)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.UpdateCalendarEvents( sessionStr, domainName, userName, calendarName, data );
		}

		/// <summary>
		/// Gets the list of appointments
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The mailbox to retrieve the appointments from</param>
		/// <returns>TaskData class is returned containin the individual EventData classes</returns>
		public static TaskData GetTasks(string sessionStr, string domainName, string userName, string taskName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetTasks( sessionStr, domainName, userName, taskName );
		}

		/// <summary>
		/// Sets the list of appointments
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The mailbox to update the appointments for</param>
		/// <param name="data">The appointments to update</param>
		public static void UpdateTasks(string sessionStr, string domainName, string userName, string taskName, TaskData data)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.UpdateTasks( sessionStr, domainName, userName, taskName, data );
		}
		#endregion

		#region RSS Feed Calls

		/// <summary>
		/// Gets the list of RSS feeds
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The mailbox to retrieve the RSS feeds from</param>
		/// <returns>RSSData class is returned containin the individual FeedData classes</returns>
		public static RSSData GetRSSFeeds(string sessionStr, string domainName, string userName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetRSSFeeds( sessionStr, domainName, userName );
		}

		/// <summary>
		/// Sets the list of RSS feeds
		/// </summary>
		/// <param name="sessionStr">The session string of the current login</param>
		/// <param name="domainName">The domain that the user is in</param>
		/// <param name="userName">The mailbox to update the RSS feeds for</param>
		/// <param name="data">The events to update</param>
		public static void UpdateRSSFeeds(string sessionStr, string domainName, string userName, RSSData data)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.UpdateRSSFeeds( sessionStr, domainName, userName, data );
		}

		/// <summary>
		/// Gets the list of CalendarLookup feeds
		/// </summary>
		/// <returns>CalendarLookup class is returned containin the individual LookupCalendarData classes</returns>
		public static CalendarLookup GetCalendarLookup()
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetCalendarLookup();
		}

		/// <summary>
		/// Sets the list of CalendarLookup feeds
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="data">The events to update</param>
		public static void UpdateCalendarLookup(string sessionStr, CalendarLookup data)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.UpdateCalendarLookup( sessionStr, data );
		}

		/// <summary>
		/// Gets the list of RSS feeds
		/// </summary>
		/// <returns>RSSData class is returned containin the individual FeedData classes</returns>
		public static RSSData GetMainRSSFeeds()
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMainRSSFeeds();
		}

		/// <summary>
		/// Sets the list of RSS feeds
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="data">The events to update</param>
		public static void UpdateMainRSSFeeds(string sessionStr, RSSData data)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.UpdateMainRSSFeeds( sessionStr, data );
		}
		#endregion

		#region Mailbox Alias Calls

		/// <summary>
		/// Gets a mailbox alias for a domain.
		/// </summary>
		/// <param name="domainName">The name of the domain to get the mailbox alias for.</param>
		/// <param name="forwardName">The name of the mailbox alias to get.</param>
		/// <returns>An AliasData structure containing the mailbox alias.</returns>
		public static AliasData GetAlias(string sessionStr, string domainName, string forwardName)
		{
			// This initial value is always overwritten by the server result below, or skipped when
			// the check throws.
			AliasData retAliasData = AliasData.Empty;

			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			retAliasData = mail.GetAlias(sessionStr, domainName, forwardName);

			return retAliasData;
		}

		/// <summary>
		/// Adds a new mailbox alias to a domain.
		/// </summary>
		/// <param name="domainName">The domain to add the mailbox alias to.</param>
		/// <param name="aliasData">A structure containing the domain alias to add.</param>
		public static void AddAlias(string sessionStr, string domainName, AliasData aliasData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddAlias(sessionStr, domainName, aliasData);
		}

		/// <summary>
		/// Deletes a mailbox alias from a domain.
		/// </summary>
		/// <param name="domainName">The domain to delete the mailbox alias from.</param>
		/// <param name="forwardName">The name of the mailbox alias to delete.</param>
		public static void DeleteAlias(string sessionStr, string domainName, string forwardName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteAlias(sessionStr, domainName, forwardName);
		}

		/// <summary>
		/// Updates a mailbox alias for a domain.
		/// </summary>
		/// <param name="domainName">The domain that the mailbox alias belongs to.</param>
		/// <param name="aliasData">An AliasData structure containing the new data for the mailbox alias to update.</param>
		public static void UpdateAlias(string sessionStr, string domainName, AliasData aliasData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateAlias(sessionStr, domainName, aliasData);
		}

		/// <summary>
		/// Gets an ArrayList containing the AliasData structures for each alias in the ZallaLio system.
		/// </summary>
		/// <param name="domainName">The domain to get the mailbox alias list from.</param>
		/// <returns>An ArrayList containing AliasData items.</returns>
		public static ArrayList ListAliass(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// The client name ListAliass maps to GetAliasList on the server. The untyped ArrayList
			// is expected to hold AliasData items.
			return mail.GetAliasList(sessionStr, domainName);
		}
		#endregion

		#region User Mail Client Setting Calls
		/// <summary>
		/// Gets the mail client settigns for a specified user.
		/// </summary>
		/// <param name="email">The email address of the mailbox / user to get the mail client settings for.</param>
		/// <returns>A UserMailSettingsData data structure containing the current mail client settings.</returns>
		public static UserMailSettingsData GetUsersMailSettings(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUsersMailSettings( sessionStr, email );
		}

		/// <summary>
		/// Sets the mail client settigns for a specified user.
		/// </summary>
		/// <param name="email">The email address of the mailbox / user to get the mail client settings for.</param>
		/// <param name="settings">The UserMailSettingsData data structure containing the settings to save.</param>
		public static void SetUsersMailSettings(string sessionStr, string email, UserMailSettingsData settings)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetUsersMailSettings( sessionStr, email, settings);
		}
		#endregion

        #region Event Management
        /// <summary>
        /// Thin pass-through. The event types come from the EvbeDex.Events namespace, aliased as E.
        /// </summary>
        public static List<E.Event> GetEventsByCategory(string sessionStr, string domain, string category)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetEventsByCategory(sessionStr, domain, category);
        }

        public static Dictionary<int, E.Event> GetEventList(string sessionStr)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetEventList(sessionStr);
        }

        public static E.Event GetEventByGuid(string sessionStr, string guid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetEventByGuid(sessionStr, guid);
        }

        public static void AddUserAlertProfile(string sessionStr, string email, E.AlertProfile profile)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.AddUserAlertProfile(sessionStr, email, profile);
        }

        public static void UpdateUserAlertProfile(string sessionStr, string email, E.AlertProfile profile)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.UpdateUserAlertProfile(sessionStr, email, profile);
        }

        public static void RemoveUserAlertProfile(string sessionStr, string email, string profileGuid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.RemoveUserAlertProfile(sessionStr, email, profileGuid);
        }

        public static List<E.AlertProfile> GetUserAlertProfiles(string sessionStr, string email)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetUserAlertProfiles(sessionStr, email);
        }

        public static E.AlertProfile GetUserAlertProfile(string sessionStr, string email, string profileGuid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetUserAlertProfile(sessionStr, email, profileGuid);
        }

        public static void AddDomainAlertProfile(string sessionStr, string domain, E.AlertProfile profile)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.AddDomainAlertProfile(sessionStr, domain, profile);
        }

        public static void UpdateDomainAlertProfile(string sessionStr, string domain, E.AlertProfile profile)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.UpdateDomainAlertProfile(sessionStr, domain, profile);
        }

        public static void RemoveDomainAlertProfile(string sessionStr, string domain, string profileGuid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.RemoveDomainAlertProfile(sessionStr, domain, profileGuid);
        }

        public static List<E.AlertProfile> GetDomainAlertProfiles(string sessionStr, string domain)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetDomainAlertProfiles(sessionStr, domain);
        }

        public static E.AlertProfile GetDomainAlertProfile(string sessionStr, string domain, string profileGuid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetDomainAlertProfile(sessionStr, domain, profileGuid);
        }

        public static void AddSystemAlertProfile(string sessionStr, E.AlertProfile profile)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.AddSystemAlertProfile(sessionStr, profile);
        }

        public static void UpdateSystemAlertProfile(string sessionStr, E.AlertProfile profile)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.UpdateSystemAlertProfile(sessionStr, profile);
        }

        public static void RemoveSystemAlertProfile(string sessionStr, string profileGuid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.RemoveSystemAlertProfile(sessionStr, profileGuid);
        }

        public static List<E.AlertProfile> GetSystemAlertProfiles(string sessionStr)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetSystemAlertProfiles(sessionStr);
        }

        public static E.AlertProfile GetSystemAlertProfile(string sessionStr, string profileGuid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetSystemAlertProfile(sessionStr, profileGuid);
        }

        public static void AddEventHook(string sessionStr, E.EventHook hook)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.AddEventHook(sessionStr, hook);
        }

        public static void RemoveEventHook(string sessionStr, string guid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.RemoveEventHook(sessionStr, guid);
        }

        public static List<E.EventHook> GetEventHooksByOwner(string sessionStr, string owner)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetEventHooksByOwner(sessionStr, owner);
        }

        public static E.EventHook GetEventHookByGuid(string sessionStr, string guid)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetEventHookByGuid(sessionStr, guid);
        }

        public static List<string> GetEventCategories(string sessionStr, string domain, bool systemLevel, bool domainLevel, bool userLevel)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetEventCategories(sessionStr, domain, systemLevel, domainLevel, userLevel);
        }
        #region Domain-level Alert Settings

        public static List<string> GetDomainsEventGroups(string sessionStr, string domain)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetDomainsEventGroups(sessionStr, domain);
        }

        public static void SetDomainsEventGroups(string sessionStr, string domain, List<string> eventGroups)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetDomainsEventGroups(sessionStr, domain, eventGroups);
        }
        #endregion

        #region System-level Alert Settings

        public static List<string> GetSystemEventGroups(string sessionStr)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetSystemEventGroups(sessionStr);
        }

        public static void SetSystemEventGroups(string sessionStr, List<string> eventGroups)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetSystemEventGroups(sessionStr, eventGroups);
        }
        #endregion

        public static Dictionary<string, int> CheckForActiveAlerts(string sessionStr, List<string> addresses)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.CheckForActiveAlerts(sessionStr, addresses);
        }

        #region User-level Alert Settings

        public static List<string> GetUsersEventGroups(string sessionStr, string email)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetUsersEventGroups(sessionStr, email);
        }

        public static void SetUsersEventGroups(string sessionStr, string email, List<string> eventGroups)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetUsersEventGroups(sessionStr, email, eventGroups);
        }

        public static List<E.PopupAlertItem> GetUsersPopupAlerts(string sessionStr, string email)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetUsersPopupAlerts(sessionStr, email);
        }

        public static void SetUsersPopupAlerts(string sessionStr, string email, List<E.PopupAlertItem> popupAlerts)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetUsersPopupAlerts(sessionStr, email, popupAlerts);
        }

        /// <summary>
        /// Unlike its neighbours, this takes no session string. The UserData itself is passed to
        /// the server.
        /// </summary>
        public static void SetUserHasAlerts(UserData usr, string domain, string name, bool hasAlerts)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetUserHasAlerts(usr, domain, name, hasAlerts);
        }
        #endregion

        #region Domain-level Alert Settings
        public static List<E.PopupAlertItem> GetDomainsPopupAlerts(string sessionStr, string domain)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetDomainsPopupAlerts(sessionStr, domain);
        }

        public static void SetDomainsPopupAlerts(string sessionStr, string domain, List<E.PopupAlertItem> popupAlerts)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetDomainsPopupAlerts(sessionStr, domain, popupAlerts);
        }
        #endregion

        #region System-level Alert Settings

        public static List<E.PopupAlertItem> GetSystemPopupAlerts(string sessionStr)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetSystemPopupAlerts(sessionStr);
        }

        public static void SetSystemPopupAlerts(string sessionStr, List<E.PopupAlertItem> popupAlerts)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetSystemPopupAlerts(sessionStr, popupAlerts);
        }
        #endregion
        #endregion

		#region User Content Filter Calls

		/// <summary>
		/// Gets the content filter groups for a specified user.
		/// </summary>
		/// <param name="email">The email address of the mailbox to get the content filters for.</param>
		/// <returns>An array of ContentFilterGroup structures containing the content filter groups.</returns>
		public static ContentFilterGroup[] GetUserContentFilters(string sessionStr, string emailAddress)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUserContentFilters(sessionStr, emailAddress);
		}

		/// <summary>
		/// Sets the content filter groups for a specified user.
		/// </summary>
		/// <param name="emailAddress">The email address of the mailbox to set the content filters for.</param>
		/// <param name="filterGroups">An array of ContentFilterGroup structures containing the new content filter groups to set.</param>
		public static void SetUserContentFilters(string sessionStr, string emailAddress, ContentFilterGroup[] filterGroups)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetUserContentFilters(sessionStr, emailAddress, filterGroups);
		}
		#endregion

        #region User Auto-Response Calls

		/// <summary>
		/// Gets the full AutoResponse structure for the user
		/// </summary>
		/// <param name="email">The email address of the user</param>
		/// <returns>The AutoResponseData structure</returns>
		public static UserAutoResponseData GetUsersAutoResponseSettings(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUsersAutoResponseSettings( sessionStr, email );
		}

		/// <summary>
		/// Sets the full AutoResponse structure for the user
		/// </summary>
		/// <param name="email">The email address of the user</param>
		/// <param name="responseData">The UserAutoResponseData structure</param>
		public static void SetUsersAutoResponseSettings(string sessionStr, string email, UserAutoResponseData responseData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetUsersAutoResponseSettings( sessionStr, email, responseData );
		}
		#endregion

		#region User POP Retrieval Calls
		/// <summary>
		/// Gets an array of the POP accounts that a user has
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email">The user's email address</param>
		/// <returns></returns>
		public static PopAccount [] GetUsersPopAccounts( string sessionStr, string email )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUsersPopAccounts( sessionStr, email );
		}

		/// <summary>
		/// Gets a specific POP account that a user has
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email">The user's email address</param>
		/// <param name="guid">The GUID of the POP account</param>
		/// <returns></returns>
		public static PopAccount GetUsersPopAccount( string sessionStr, string email, string guid )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUsersPopAccount( sessionStr, email, guid );
		}

		/// <summary>
		/// Adds a POP account to a user
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email">The user's email address</param>
		/// <param name="popAccount">The POP account</param>
		public static void AddUserPopAccount( string sessionStr, string email, PopAccount popAccount )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddUserPopAccount( sessionStr, email, popAccount );
		}

		/// <summary>
		/// Updates a POP account for a user
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email">The user's email address</param>
		/// <param name="popAccount">The POP account</param>
		public static void UpdateUserPopAccount( string sessionStr, string email, PopAccount popAccount )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateUserPopAccount( sessionStr, email, popAccount );
		}

		/// <summary>
		/// Removes a POP account from a user
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email">The user's email address</param>
		/// <param name="popAccountGuid">The POP account guid</param>
		public static void RemoveUsersPopAccount( string sessionStr, string email, string popAccountGuid )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveUsersPopAccount( sessionStr, email, popAccountGuid );
		}

		/// <summary>
		/// Gets the number of users that POP retrieval is enabled for
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainName">The domain name</param>
		/// <returns></returns>
		public static int GetPopRetrievalCountForDomain( string sessionStr, string domainName )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetPopRetrievalCountForDomain( sessionStr, domainName );
		}
		#endregion

		#region User / Domain Custom Variable Calls

		/// <summary>
		/// Gets a list of all the custom variables for a user
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="emailAddress">The user's email address</param>
		/// <returns>An array of custom variables</returns>
		public static CustomVariableData [] GetUserCustomVariables(string sessionStr, string emailAddress)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUserCustomVariables( sessionStr, emailAddress );
		}

		/// <summary>
		/// Sets a custom variable for a user, if exists then overwrites current one, if val is null or empty
		/// the variable will be removed
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="emailAddress">The user's email address</param>
		/// <param name="name">The name of the variable</param>
		/// <param name="val">The value to set it to, or null/empty to remove the value</param>
		public static void SetUserCustomVariable(string sessionStr, string emailAddress, string name, string val)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetUserCustomVariable( sessionStr, emailAddress, name, val );
		}
		#endregion

		/// <summary>
		/// Checks if connected to the remote server and throws connection error if not.
		/// </summary>
		private static void ConnectionTest()
		{
			// Same check as the inline guards used elsewhere, pulled into a method. It throws on a
			// null proxy after one Connect(null) attempt.
			if(!IsConnected) throw(new Exception("Not connected to remote server."));
		}

		#region Address Book Calls

		/// <summary>
		/// Gets the array of address book entries for a user.
		/// </summary>
		/// <param name="email">The email address of the mailbox to get the address book for.</param>
		/// <returns>An array of ContactData structures containing the address book entries.</returns>
		[Obsolete]
		public static ContactData[] GetAddressBook(string sessionStr, string email)
		{
			// Uses the shared ConnectionTest guard. Its behaviour is identical to the inline
			// IsConnected check.
			ConnectionTest();

			return mail.GetAddressBook(sessionStr, email);
		}

		/// <summary>
		/// Gets the array of address book entries for a user, groups, and favorites: Only performs their calls when contacts has been set to null which allows 
		/// asp.net to not have to retrieve it's recordset when it has already be retrieved by the remoting server
		/// </summary>
		/// <param name="session"></param>
		/// <param name="email"></param>
		/// <param name="contacts"></param>
		/// <param name="groups"></param>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <param name="category"></param>
		/// <param name="count"></param>
		public static void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites,
			int startIndex, int endIndex, string category, out int count)
		{
			ConnectionTest();

			// The out values are filled only by the server's reply. If the call throws, the
			// caller's variables are left unassigned from C#'s point of view.
			mail.GetAddressBook(session, email, out contacts, out groups, out favorites, startIndex, endIndex, category, out count);
		}

		/// <summary>
		/// Gets the array of address book entries for a user, groups, and favorites: Only performs their calls when contacts has been set to null which allows 
		/// asp.net to not have to retrieve it's recordset when it has already be retrieved by the remoting server
		/// </summary>
		/// <param name="session"></param>
		/// <param name="email"></param>
		/// <param name="contacts"></param>
		/// <param name="groups"></param>
		public static void GetAddressBook(string session, string email, out ContactData[] contacts, out ContactGroupData[] groups, out ContactGroupData favorites)
		{
			ConnectionTest();

			mail.GetAddressBook(session, email, out contacts, out groups, out favorites);
		}

		/// <summary>
		/// Sets the array of address book entries for a user.
		/// </summary>
		/// <param name="email">The email address of the mailbox to set the address book for.</param>
		/// <param name="addressBook">An array of ContactData structures containing the new address book entries for the specified mailbox.</param>
		[Obsolete]
		public static void SetAddressBook(string sessionStr, string email, ContactData [] addressBook)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// The obsolete overload sends null for groups and favorites. The server receives only
			// the contact array, with no groups or favorites.
			mail.SetAddressBook( sessionStr, email, addressBook, null, null );
		}

		/// <summary>
		/// Gets a singular contact from the user's address book
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to remove the address book entry from.</param>
		/// <param name="email">The UID of the contact</param>
		public static ContactData GetContactFromAddressBook(string sessionStr, string email, string id)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetContactFromAddressBook( sessionStr, email, id );
		}

		/// <summary>
		/// Deletes a contact from the user's address book
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to remove the address book entry from.</param>
		/// <param name="email">The UID of the contact</param>
		public static void DeleteContactFromAddressBook(string sessionStr, string email, string id)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteContactFromAddressBook( sessionStr, email, id );
		}

		/// <summary>
		/// Adds a contact to the user's address book
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="email">The email address of the mailbox to remove the address book entry from.</param>
		/// <param name="contact">The new contact for the specified mailbox.</param>
		public static void AddContactToAddressBook(string sessionStr, string email, ContactData cd)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddContactToAddressBook( sessionStr, email, cd );
		}

		/// <summary>
		/// Sets the array of address book entries for a user.
		/// </summary>
		/// <param name="email">The email address of the mailbox to set the address book for.</param>
		/// <param name="addressBook">An array of ContactData structures containing the new address book entries for the specified mailbox.</param>
		/// <param name="groups">An array of Groups to go with the entries</param>
		/// <param name="favorites">An array of favorites structure containing the new address book favorite entries for the specified mailbox</param>
		public static void SetAddressBook(string sessionStr, string email, ContactData [] addressBook, ContactGroupData[] groups, ContactGroupData favorites)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetAddressBook( sessionStr, email, addressBook, groups, favorites );
		}

		/// <summary>
		/// Gets the Global Address List
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns></returns>
		public static EvbeDex.ZallaLio.Remoting.DataClasses.GALCache GetGAL(string session, string domain)
		{
			ConnectionTest();

			return mail.GetGAL(session, domain);
		}

		/// <summary>
		/// Sets the Global Address List
		/// </summary>
		/// <param name="dcgc"></param>
		public static void SetGAL(string session, string domain, EvbeDex.ZallaLio.Remoting.DataClasses.GALCache dcgc)
		{
			ConnectionTest();

			mail.SetGAL(session, domain, dcgc);
		}


		/// <summary>
		/// Gets the array of domain address book entries for a domain.
		/// </summary>
		/// <param name="domain">The domain to get the address book for.</param>
		/// <returns>An array of ContactData structures containing the address book entries.</returns>
		public static void GetDomainAddressBook(string session, string domain, out ContactData[] contacts, out ContactGroupData[] groups)
		{
			ConnectionTest();

			mail.GetDomainAddressBook(session, domain, out contacts, out groups);
		}

		/// <summary>
		/// Adds contact information
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="cd"></param>
		public void AddContactToDomainAddressBook(string session, string domain, ContactData contact)
		{
			// This is an instance method, so it needs a RemoteMail instance even though the proxy
			// is static.
			ConnectionTest();

			mail.AddContactToDomainAddressBook(session, domain, contact);
		}

		/// <summary>
		/// Sets the array of domain address book entries for a domain.
		/// </summary>
		/// <param name="domain">The domain to set the address book for.</param>
		/// <param name="addressBook">An array of ContactData structures containing the new address book entries for the specified domain.</param>
		public static void SetDomainAddressBook(string sessionStr, string domain, ContactData[] addressBook, ContactGroupData[] groups)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainAddressBook( sessionStr, domain, addressBook, groups);
		}


		#endregion

		#region Global Update Calls
		/// <summary>
		/// Get an array of the field info for all the different options for updating
		/// </summary>
		/// <returns></returns>
		public static GlobalUpdateField [] ListGlobalUpdateFields(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ListGlobalUpdateFields( sessionStr );
		}

		/// <summary>
		/// Updates all domain settings based on given field updates
		/// </summary>
		/// <param name="updateItems"></param>
		public static void UpdateAllDomainSettings(string sessionStr, GlobalUpdate[] updateItems)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateAllDomainSettings( sessionStr, updateItems );
		}

		/// <summary>
		/// Updates all user settings for a specified domain based on a given field update
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="updateItems"></param>
		public static void UpdateAllUserSettings(string sessionStr, string domain, GlobalUserUpdateType updateType, GlobalUpdate [] updateItems)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateAllUserSettings( sessionStr, domain, updateType, updateItems );
		}

		/// <summary>
		/// Updates all user settings for a specified domain based on a given field update
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="updateItems"></param>
		public static void UpdateUserSettings(string sessionStr, string email, GlobalUpdate [] updateItems)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateUserSettings( sessionStr, email, updateItems );
		}

		/// <summary>
		/// Gets the global update status
		/// * percentage is the percentage of domains/users completed
		/// messages = [username / domain name] : [Success / Error]
		/// </summary>
		/// <param name="percentage"></param>
		/// <param name="messages"></param>
		public static GlobalUpdateStatus GetGlobalUpdateStatus(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetGlobalUpdateStatus( sessionStr );
		}
		#endregion

		#region Mail List calls
		/// <summary>
		/// Adds a new maillist and returns the address of the list
		/// </summary>
		/// <returns></returns>
		public static void AddMailList(string sessionStr, string domainName, string listName, string moderator, string description)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.AddMailList(sessionStr, domainName, listName, moderator, description);
		}

		/// <summary>
		/// Deletes a maillist
		/// </summary>
		/// <param name="listAddress">The address of the list</param>
		public static void DeleteMailList(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.DeleteMailList(sessionStr, listAddress);
		}

		/// <summary>
		/// Gets the main settings
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="listAddress">The list address</param>
		/// <returns>The settings of the list</returns>
		public static MailListBaseSettings GetMailListMainSettings(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListMainSettings(sessionStr, listAddress);
		}

		/// <summary>
		/// Sets the list settings
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="settings">The new settings for the list</param>
		public static void SetMailListMainSettings(string sessionStr, string listAddress, MailListBaseSettings settings)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListMainSettings(sessionStr, listAddress, settings);
		}

		/// <summary>
		/// Gets all the digest settings of a list
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list</param>
		/// <returns>The settings</returns>
		public static MailListDigestSettings GetMailListDigestSettings(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListDigestSettings(sessionStr, listAddress);
		}

		/// <summary>
		/// Sets the new digest settings on a list
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list</param>
		/// <param name="settings">The new settings</param>
		public static void SetMailListDigestSettings(string sessionStr, string listAddress, MailListDigestSettings settings)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListDigestSettings(sessionStr, listAddress, settings);
		}

		/// <summary>
		/// Gets all the names of the lists in this domain
		/// </summary>
		/// <param name="domainName"></param>
		/// <returns></returns>
		public static MailListListingItem [] GetMailListNames(string sessionStr, string domainName)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListNames(sessionStr, domainName);
		}

		/// <summary>
		/// Gets the subscribers of a list
		/// </summary>
		/// <param name="listAddress"></param>
		/// <returns></returns>
		public static string [] GetMailListSubscribers(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListSubscribers(sessionStr, listAddress);
		}

		/// <summary>
		/// Sets the subscribers of a list
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="subscribers">The subscribers</param>
		public static void SetMailListSubscribers(string sessionStr, string listAddress, string [] subscribers)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListSubscribers(sessionStr, listAddress, subscribers);
		}

		/// <summary>
		/// Adds subscribers to a maillist
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="subscribers">The subscribers to add</param>
		public static void AddMailListSubscribers(string sessionStr, string listAddress, string [] subscribers)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.AddMailListSubscribers(sessionStr, listAddress, subscribers);
		}

		/// <summary>
		/// Removes subscribers from a list
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="subscribers">The subscribers to remove</param>
		public static void RemoveMailListSubscribers(string sessionStr, string listAddress, string [] subscribers)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.RemoveMailListSubscribers(sessionStr, listAddress, subscribers);
		}

		/// <summary>
		/// Gets the digest subscribers of a list
		/// </summary>
		/// <param name="listAddress"></param>
		/// <returns></returns>
		public static string [] GetMailListDigestSubscribers(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListDigestSubscribers(sessionStr, listAddress);
		}

		/// <summary>
		/// Sets the digest subscribers of a list
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="subscribers">The digest subscribers</param>
		public static void SetMailListDigestSubscribers(string sessionStr, string listAddress, string [] subscribers)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListDigestSubscribers(sessionStr, listAddress, subscribers);
		}

		/// <summary>
		/// Adds subscribers to a maillist
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="subscribers">The digest subscribers to add</param>
		public static void AddMailListDigestSubscribers(string sessionStr, string listAddress, string [] subscribers)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.AddMailListDigestSubscribers(sessionStr, listAddress, subscribers);
		}

		/// <summary>
		/// Removes subscribers from a list
		/// </summary>
		/// <param name="sessionStr">The session string</param>
		/// <param name="listAddress">The list address</param>
		/// <param name="subscribers">The digest subscribers to remove</param>
		public static void RemoveMailListDigestSubscribers(string sessionStr, string listAddress, string [] subscribers)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.RemoveMailListDigestSubscribers(sessionStr, listAddress, subscribers);
		}

		/// <summary>
		/// Method that adds a list file
		/// </summary>
		/// <param name="listAddress"></param>
		/// <param name="fileType"></param>
		/// <param name="text"></param>
		public static void SetMailListFile(string sessionStr, string listAddress, MailListFileType fileType, string text)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListFile(sessionStr, listAddress, fileType, text);
		}

		/// <summary>
		/// Gets a timestamp that represents the modify date of the file
		/// </summary>
		/// <param name="listAddress"></param>
		/// <param name="fileType"></param>
		/// <returns></returns>
		public static string GetMailListFile(string sessionStr, string listAddress, MailListFileType fileType)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListFile(sessionStr, listAddress, fileType);
		}

		/// <summary>
		/// Gets the poster list for the list
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="listAddress"></param>
		/// <returns></returns>
		public static string [] GetMailListPosterList(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListPosterList(sessionStr, listAddress);
		}

		/// <summary>
		/// Sets the list of acceptable posters to a mail list
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="listAddress"></param>
		/// <param name="posterList"></param>
		public static void SetMailListPosterList(string sessionStr, string listAddress, string [] posterList)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListPosterList(sessionStr, listAddress, posterList);
		}

		/// <summary>
		/// Get list of kill address
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="listAddress"></param>
		/// <returns></returns>
		public static string [] GetMailListKillList(string sessionStr, string listAddress)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetMailListKillList(sessionStr, listAddress);
		}

		/// <summary>
		/// Sets a list of addresses to kill
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="listAddress"></param>
		/// <param name="killList"></param>
		public static void SetMailListKillList(string sessionStr, string listAddress, string [] killList)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetMailListKillList(sessionStr, listAddress, killList);
		}
		#endregion

		#region Forward Block Calls
		/// <summary>
		/// Return a list of forward addresses to block
		/// </summary>
		/// <returns></returns>
		public static string [] GetForwardBlackList(string sessionStr)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			return mail.GetForwardBlackList(sessionStr);
		}

		/// <summary>
		/// Action to overwrite the current forward block list with this one
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="forwardBlackList"></param>
		public static void SetForwardBlackList(string sessionStr, string [] forwardBlackList)
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			mail.SetForwardBlackList(sessionStr, forwardBlackList);
		}
		#endregion

		#region Mailbox Search Calls
		/// <summary>
		/// Searches files in a mapped mailbox folder
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="requestingUser">The user requesting the search</param>
		/// <param name="folderOwner">The email address of the mailbox containing the folder to search</param>
		/// <param name="folderName">The folder to search</param>
		/// <param name="type">The part of the message to search</param>
		/// <param name="searchStr">The search string</param>
		/// <param name="flags">The available flags are: unread, replied, and forwarded.  Leave blank for no limit.</param>
		/// <returns></returns>
		public static MessageInfo [] SearchMappedMailbox( string sessionStr, string requestingUser, string folderOwner, string folderName, MailboxSearchType type, string searchStr, string flags )
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			// Mapped-mailbox searches always pass days = 0, so no SINCE clause is ever added here.
			string [] searchArgs = GetMailboxSearchArgs( type, searchStr, flags );
			return mail.SearchMappedMailbox(sessionStr, requestingUser, folderOwner, folderName, searchArgs);
		}

		/// <summary>
		/// Searches a folder in a mailbox
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The email address of the mailbox to retrieve folders for</param>
		/// <param name="folderName">The folder to search</param>
		/// <param name="type">The part of the message to search</param>
		/// <param name="searchStr">The search string</param>
		/// <param name="days">Include messages received in the last [days] days.  Use 0 for no limit</param>
		/// <param name="flags">The available flags are: unread, replied, and forwarded.  Leave blank for no limit.</param>
		/// <param name="startIndex">The first index to retrieve, less than zero implies all</param>
		/// <param name="endIndex">The index to end at, less than zero implies all</param>
		/// <param name="totalCount">Returns with total count of the messages in the results (only valid within the specified start/end indexes)</param>
		/// <returns></returns>
		public static MessageInfo [] SearchMailbox( string sessionStr, string email, string folderName, MailboxSearchType type, string searchStr, int days, string flags, int startIndex, int endIndex, ref int totalCount )
		{
			if(!IsConnected) throw( new Exception("Not connected to remote server.") );

			// Translates the enum and flags into an IMAP-style argument list before forwarding, so
			// the server receives strings, not the enum.
			string [] searchArgs = GetMailboxSearchArgs( type, searchStr, flags, days );
			return mail.SearchMailbox( sessionStr, email, folderName, searchArgs, startIndex, endIndex, ref totalCount );
		}

		/// <summary>
		/// Gets standardized search arguments
		/// </summary>
		/// <param name="type">The part of the message to search</param>
		/// <param name="searchStr">The search string</param>
		/// <param name="flags">The available flags are: unread, replied, and forwarded.  Leave blank for no limit.</param>
		/// <returns></returns>
		private static string [] GetMailboxSearchArgs(MailboxSearchType type, string searchStr, string flags)
		{
			// Days defaults to 0, which means no date limit.
			return GetMailboxSearchArgs(type, searchStr, flags, 0);
		}

		/// <summary>
		/// Gets standardized search arguments
		/// </summary>
		/// <param name="type">The part of the message to search</param>
		/// <param name="searchStr">The search string</param>
		/// <param name="days">Include messages received in the last [days] days.  Use 0 for no limit</param>
		/// <param name="flags">The available flags are: unread, replied, and forwarded.  Leave blank for no limit.</param>
		/// <returns></returns>
		private static string [] GetMailboxSearchArgs(MailboxSearchType type, string searchStr, string flags, int days)
		{
			// SUBJECT is the fallback. Any MailboxSearchType not listed below searches the
			// subject.
			string imapSearchType = "SUBJECT";
			switch(type)
			{
				case MailboxSearchType.From:
					imapSearchType = "FROM";
					break;
				case MailboxSearchType.GreaterThanDate:
					// The date-based types map to the IMAP SENT* keys, which compare against the
					// message's Date header. The size types map to LARGER and SMALLER, which
					// compare sizes in octets.
					imapSearchType = "SENTSINCE";
					break;
				case MailboxSearchType.GreaterThanSize:
					imapSearchType = "LARGER";
					break;
				case MailboxSearchType.LessThanDate:
					imapSearchType = "SENTBEFORE";
					break;
				case MailboxSearchType.LessThanSize:
					imapSearchType = "SMALLER";
					break;
				case MailboxSearchType.OnDate:
					imapSearchType = "SENTON";
					break;
				case MailboxSearchType.Subject:
					imapSearchType = "SUBJECT";
					break;
				case MailboxSearchType.Body:
					imapSearchType = "BODY";
					break;
				case MailboxSearchType.To:
					imapSearchType = "TO";
					break;
			}

			// Argument order is fixed: optional SINCE clause, then the search key and its value,
			// then one optional flag. For example, From, "bob", flags "Unread", days 7 gives {
			// "SINCE", <now-7d>, "FROM", "bob", "UNSEEN" }.
			List<string> retArgs = new List<string>();
            // Zero or negative days adds no date limit. A days value so large that AddDays leaves
            // the DateTime range throws ArgumentOutOfRangeException.
            if (days > 0)
			{
				retArgs.Add("SINCE");
				// Formatted with the invariant culture so the server parses the same text
				// regardless of the client's locale. The general pattern gives, for example,
				// "03/15/2024 13:05:00". The value is UTC-based.
				retArgs.Add(DateTime.UtcNow.AddDays(-days).ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			retArgs.Add(imapSearchType);
			// searchStr is added as-is. No quoting or escaping is applied, and null stays null in
			// the array.
			retArgs.Add(searchStr);
			// Flags are matched case-insensitively. Any other value, including empty, adds no
			// flag. A null flags string throws NullReferenceException.
			switch(flags.ToLowerInvariant())
			{
				case "unread":
					retArgs.Add("UNSEEN");
					break;
				case "replied":
					retArgs.Add("REPLIED");
					break;
				case "forwarded":
					retArgs.Add("FORWARDED");
					break;
			}
			return retArgs.ToArray();
		}
		#endregion

		#region Miscellaneous Calls

		/// <summary>
		/// Searches a log file of a given day
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="day">The day of the log</param>
		/// <param name="type">The type of log</param>
		/// <param name="searchstring">The text to search for</param>
		/// <param name="related">Set to true to include related entries</param>
		/// <returns>The matching log text</returns>
		public static string SearchLogFile(string sessionStr, DateTime day, string type, string searchstring, bool related)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.SearchLogFile(sessionStr, day, type, searchstring, related);
		}

		/// <summary>
		/// Gets the contents of a log file of a given day
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="day">The day of the log</param>
		/// <param name="type">The type of log</param>
		/// <returns>The log file contents</returns>
		public static byte[] GetLogFile(string sessionStr, DateTime day, string type)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetLogFile(sessionStr, day, type);
		}
		
		/// <summary>
		/// Flush the DNS cache
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		public static void FlushDNS(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.FlushDNS( sessionStr );
		}

		/// <summary>
		/// Gets the global mail settings
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <returns>A GlobalMailSettingsData structure containing the global mail data.</returns>
		public static GlobalMailSettingsData GetGlobalMailSettings(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetGlobalMailSettings(sessionStr);
		}

		/// <summary>
		/// Sets the global mail settings.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="globalSettings">A GlobalMailSettingsData structure containing the new global settings to set.</param>
		public static void SetGlobalMailSettings(string sessionStr, GlobalMailSettingsData globalSettings)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetGlobalMailSettings(sessionStr, globalSettings);
		}

		/// <summary>
		/// Gets a list of blocked senders in the format sender|ip|seconds
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <returns></returns>
		public static SenderBlockInfo[] GetCurrentlyBlockedSenders(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetCurrentlyBlockedSenders(sessionStr);
		}

		/// <summary>
		/// Unblocks a blocked sender
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="sender"></param>
		public static void UnblockSender(string sessionStr, string sender)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UnblockSender(sessionStr, sender);
		}

		/// <summary>
		/// Reads the array of MessageArchiveRule.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <returns>An array of MessageArchiveRule for archiving mail for spam processing.</returns>
		public static MessageArchiveRule[] GetDomainArchiveRules(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainArchiveRules(sessionStr);
		}

		/// <summary>
		/// Stores the array of MessageArchiveRule.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="archiveRules">The new list of MessageArchiveRule.</param>
		public static void SetDomainArchiveRules(string sessionStr, MessageArchiveRule[] archiveRules)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainArchiveRules(sessionStr, archiveRules);
		}

		/// <summary>
		/// Verifies that the user running the ZallaLio service has proper credentials on a path.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="path">The path to test.</param>
		/// <returns></returns>
		public static bool VerifyPath(string sessionStr, string path)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.VerifyPath(sessionStr, path);
		}

		/// <summary>
		/// Forces the current report to be sent immediately
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="id">The report to send</param>
		public static void SendEmailReport(string sessionStr, string id)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SendEmailReport( sessionStr, id );
		}

		/// <summary>
		/// Gets a list of the email reports for the ZallaLio instance
		/// </summary>
		/// <returns>
		/// An array of EmailReport for sending email reports.
		/// </returns>
		public static EmailReport [] GetEmailReports(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetEmailReports( sessionStr );
		}

		/// <summary>
		/// Gets the specific email reports for the ZallaLio instance
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="guid">The guid of the report to get</param>
		/// <returns>
		/// An EmailReport for sending email reports.
		/// </returns>
		public static EmailReport GetEmailReport(string sessionStr, string guid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetEmailReport( sessionStr, guid );
		}

		/// <summary>
		/// Adds a new email report
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="report">The email report to add</param>
		public static void AddEmailReport( string sessionStr, EmailReport report )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddEmailReport( sessionStr, report );
		}

		/// <summary>
		/// Updates an email report
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="report">The email report to update</param>
		public static void UpdateEmailReport( string sessionStr, EmailReport report )
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateEmailReport( sessionStr, report );
		}

		/// <summary>
		/// Removes the email report with the specified GUID
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="guid">The GUID of the email report to delete</param>
		public static void RemoveEmailReport(string sessionStr, string guid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveEmailReport( sessionStr, guid );
		}

		/// <summary>
		/// Forces a user's report to be sent immediately
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="email">The user's email address</param>
		/// <param name="id">The report to send</param>
		public static void SendEmailReport(string sessionStr, string email, string id)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SendEmailReport( sessionStr, email, id );
		}

		/// <summary>
		/// Gets a list of the email reports for the specified user
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public static EmailReport [] GetEmailReports(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetEmailReports( sessionStr, email );
		}

		/// <summary>
		/// Gets an email report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="idReport"></param>
		/// <returns></returns>		
		public static EmailReport GetEmailReport(string sessionStr, string email, string idReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetEmailReport( sessionStr, email, idReport );
		}

		/// <summary>
		/// Add a user email report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="emailReport"></param>
		/// <returns></returns>	
		/// <returns></returns>	
		public static void AddEmailReport(string sessionStr, string email, EmailReport emailReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddEmailReport( sessionStr, email, emailReport );
		}

		/// <summary>
		/// Update a user email report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="emailReport"></param>
		/// <returns></returns>	
		/// <returns></returns>	
		public static void UpdateEmailReport(string sessionStr, string email, EmailReport emailReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateEmailReport( sessionStr, email, emailReport );
		}

		/// <summary>
		/// Removes an email report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="idReport"></param>
		/// <returns></returns>
		/// <returns></returns>	
		public static void RemoveEmailReport(string sessionStr, string email, string idReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveEmailReport( sessionStr, email, idReport );
		}

		/// <summary>
		/// Gets a list of favorite reports for a user's rerports section
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public static FavoriteReport [] GetFavoriteReports(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetFavoriteReports(sessionStr, email);
		}

		/// <summary>
		/// Gets a specific favorite report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="idReport"></param>
		/// <returns></returns>
		public static FavoriteReport GetFavoriteReport(string sessionStr, string email, string idReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetFavoriteReport(sessionStr, email, idReport);
		}

		/// <summary>
		/// Updates a favorite report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="favoriteReport"></param>
		public static void AddFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddFavoriteReport(sessionStr, email, favoriteReport);
		}

		/// <summary>
		/// Updates a favorite report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="favoriteReport"></param>
		public static void UpdateFavoriteReport(string sessionStr, string email, FavoriteReport favoriteReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateFavoriteReport(sessionStr, email, favoriteReport);
		}

		/// <summary>
		/// Removes a favorite report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="idReport"></param>
		public static void RemoveFavoriteReport(string sessionStr, string email, string idReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveFavoriteReport(sessionStr, email, idReport);
		}


		/// <summary>
		/// Gets a list of custom reports for a user's statistics area
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public static CustomReport [] GetCustomReports(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetCustomReports(sessionStr, email);
		}

		/// <summary>
		/// Gets a specific custom report
		/// </summary>
		/// <param name="email"></param>
		/// <param name="idReport"></param>
		/// <returns></returns>
		public static CustomReport GetCustomReport(string sessionStr, string email, string idReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetCustomReport(sessionStr, email, idReport);
		}

		/// <summary>
		/// Adds a custom report
		/// </summary>
		/// <param name="email">the user email address to add it to</param>
		/// <param name="customReportConfig">the CustomReport class with the settings in it</param>
		public static void AddCustomReport(string sessionStr, string email, CustomReport customReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddCustomReport(sessionStr, email, customReport);
		}

		/// <summary>
		/// Updates a custom report
		/// </summary>
		/// <param name="email">the user email address to add it to</param>
		/// <param name="customReportConfig">the CustomReport class with the settings in it</param>
		public static void UpdateCustomReport(string sessionStr, string email, CustomReport customReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateCustomReport(sessionStr, email, customReport);
		}

		/// <summary>
		/// Deletes a custom report
		/// </summary>
		/// <param name="email">the user email address that is deleting it</param>
		/// <param name="idReport">the report ID to delete</param>
		public static void RemoveCustomReport(string sessionStr, string email, string idReport)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveCustomReport(sessionStr, email, idReport);
		}

		/// <summary>
		/// Gets the usage stats for a given domain, intended for the domain admin
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainName"></param>
		/// <param name="startYear"></param>
		/// <param name="startMonth"></param>
		/// <param name="startDay"></param>
		/// <param name="endYear"></param>
		/// <param name="endMonth"></param>
		/// <param name="endDay"></param>
		/// <returns></returns>
		public static DomainStatDataResult GetStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetStatsForDomain(sessionStr, domainName, statRequest);
		}

		/// <summary>
		/// Gets the requested usage stats for a given user
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email"></param>
		/// <param name="startYear"></param>
		/// <param name="startMonth"></param>
		/// <param name="startDay"></param>
		/// <param name="endYear"></param>
		/// <param name="endMonth"></param>
		/// <param name="endDay"></param>
		/// <returns></returns>
		public static UserStatDataResult GetStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetStatsForUser(sessionStr, emailAddress, statRequest);
		}

		/// <summary>
		/// Gets a daily log of stats by domain
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="startYear"></param>
		/// <param name="startMonth"></param>
		/// <param name="startDay"></param>
		/// <param name="endYear"></param>
		/// <param name="endMonth"></param>
		/// <param name="endDay"></param>
		/// <returns></returns>
		public static DomainStatResult [] GetStatsByDomain(string sessionStr, DomainStatRequest statRequest)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetStatsByDomain(sessionStr, statRequest);
		}

		/// <summary>
		/// Gets a daily log of stats by user on a given domain
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainName"></param>
		/// <param name="startYear"></param>
		/// <param name="startMonth"></param>
		/// <param name="startDay"></param>
		/// <param name="endYear"></param>
		/// <param name="endMonth"></param>
		/// <param name="endDay"></param>
		/// <returns></returns>
		public static UserStatResult [] GetStatsByUser(string sessionStr, string domainName, UserStatRequest statRequest)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetStatsByUser(sessionStr, domainName, statRequest);
		}

		/// <summary>
		/// Gets total stats for the domain
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainName"></param>
		/// <param name="startYear"></param>
		/// <param name="startMonth"></param>
		/// <param name="startDay"></param>
		/// <param name="endYear"></param>
		/// <param name="endMonth"></param>
		/// <param name="endDay"></param>
		/// <returns></returns>
		public static DomainStatResult GetTotalStatsForDomain(string sessionStr, string domainName, DomainStatRequest statRequest)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetTotalStatsForDomain(sessionStr, domainName, statRequest);
		}

		/// <summary>
		/// get total stats for a user
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email"></param>
		/// <param name="startYear"></param>
		/// <param name="startMonth"></param>
		/// <param name="startDay"></param>
		/// <param name="endYear"></param>
		/// <param name="endMonth"></param>
		/// <param name="endDay"></param>
		/// <returns></returns>
		public static UserStatResult GetTotalStatsForUser(string sessionStr, string emailAddress, UserStatRequest statRequest)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetTotalStatsForUser(sessionStr, emailAddress, statRequest);
		}

		/// <summary>
		/// Gets the disk usage for all domains
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns></returns>
		public static DiskSpaceUsage [] DiskUsageByDomain(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.DiskUsageByDomain(sessionStr);
		}

		/// <summary>
		/// Gets the disk usage for a domain
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainName"></param>
		/// <returns></returns>
		public static DiskSpaceUsage DiskUsageForDomain(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.DiskUsageForDomain(sessionStr, domainName);
		}

		/// <summary>
		/// Gets the disk usage for a the users in a given domain
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainName"></param>
		/// <returns></returns>
		public static DiskSpaceUsage [] DiskUsageByUser(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.DiskUsageByUser(sessionStr, domainName);
		}

		/// <summary>
		/// Gets the disk usage for a specific user
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="email"></param>
		/// <returns></returns>
		public static DiskSpaceUsage DiskUsageForUser(string sessionStr, string email)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.DiskUsageForUser(sessionStr, email);
		}

		#region Gateway Support
		/// <summary>
		/// Gets the gateway list
		/// </summary>
		/// <returns></returns>
		public static Gateway[] GetGatewayList(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetGatewayList( sessionStr );
		}

		/// <summary>
		/// Gets the gateway specified
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public static Gateway GetGateway(string sessionStr, string guid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetGateway( sessionStr, guid );
		}

		/// <summary>
		/// Adds a new gateway
		/// </summary>
		/// <param name="gateway"></param>
		public static void AddGateway(string sessionStr, Gateway gateway)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddGateway( sessionStr, gateway );
		}

		/// <summary>
		/// Updates a gateway
		/// </summary>
		/// <param name="gateway"></param>
		public static void UpdateGateway(string sessionStr, Gateway gateway)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateGateway( sessionStr, gateway );
		}

		/// <summary>
		/// Removes the gateway specified
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public static void RemoveGateway(string sessionStr, string guid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveGateway( sessionStr, guid );
		}

		#endregion

		#region User Groups
		/// <summary>
		/// Removes the user group specified
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public static void RemoveUserGroup(string sessionStr, string domainName, string guid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.RemoveUserGroup( sessionStr, domainName, guid );
		}


		public static void AddUserGroup(string sessionStr, string domainName, UserGroup userGroupToAdd)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddUserGroup( sessionStr, domainName, userGroupToAdd );
		}

		public static void UpdateUserGroup(string sessionStr, string domainName, UserGroup userGroup)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.UpdateUserGroup( sessionStr, domainName, userGroup );
		}

		public static UserGroup[] GetUserGroupsByUser(string sessionStr, string domainName, string userName, bool includeUserNames)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUserGroupsByUser( sessionStr, domainName, userName, includeUserNames );
		}

		public static UserGroup GetUserGroup(string sessionStr, string domainName, string guid)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUserGroup( sessionStr, domainName, guid );
		}

		public static UserGroupCollection GetUserGroupCollection(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetUserGroupCollection( sessionStr, domainName );
		}

		#endregion

		#region IP Blocking

		/// <summary>
		/// Gets a list of the IP blocks.
		/// </summary>
		/// <param name="serverType"></param>
		/// <returns></returns>
		public static IPAccessData[] GetIpAccess(string sessionStr, ServerType serverType)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetIpAccess(sessionStr, serverType);
		}

		/// <summary>
		/// Sets the list of IP blocks.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="ipAccessDataArr">An array of IPAccessData structures containing the new IP blocking lists.</param>
		/// <param name="serverType">The server type for the current IP blocking list.</param>
		public static void SetIpAccess(string sessionStr, IPAccessData[] ipAccessDataArr, ServerType serverType)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetIpAccess(sessionStr, ipAccessDataArr, serverType);
		}

        /// <summary>
        /// Gets a list of temporary IP blocks IPs.
        /// </summary>
        /// <param name="sessionStr">The current session string.</param>
        /// <returns></returns>
        public static TemporaryIPBlockingData[] GetTemporaryIPBlockingList(string sessionStr)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetTemporaryIPBlockingList(sessionStr);
        }

        /// <summary>
        /// Sets the list of temporary IP blocks.
        /// </summary>
        /// <param name="sessionStr">The current session string.</param>
        /// <param name="tbd">An array of TemporaryIpBlockingArrayData structures containing the new temporary IP blocking lists.</param>
        public static void SetTemporaryIPBlockingList(string sessionStr, TemporaryIPBlockingData[] tbd)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.SetTemporaryIPBlockingList(sessionStr, tbd);
        }

        /// <summary>
        /// Unblocks a blocked IP
        /// </summary>
        /// <param name="sessionStr">The current session string.</param>
        /// <param name="IP"></param>
        public static void UnblockIP(string sessionStr, string IP, ServerType serverType)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.UnblockIP(sessionStr, IP, serverType);
        }

		/// <summary>
		/// Gets a list of blocked IP's in the format ip|seconds
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
        /// <param name="serverType">The type of server to get them from</param>
		/// <returns></returns>
        public static IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr, ServerType serverType)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetCurrentlyBlockedIPs(sessionStr, serverType);
        }

        #endregion

		/// <summary>
		/// Gets a list of the built-in spam check DLL's
		/// </summary>
		/// <returns></returns>
		public static SpamCheckData[] GetAvailableSpamChecks(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetAvailableSpamChecks(sessionStr);
		}

		/// <summary>
		/// Gets a data structure representing the global spam settings.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <returns>A SpamSettingsData.</returns>
		public static SpamSettingsData GetGlobalSpamSettings(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetGlobalSpamSettings(sessionStr);
		}

		/// <summary>
		/// Sets the global spam settings.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="spamSettingsData">A SpamSettingsData structure containing the new global spam settings.</param>
		public static void SetGlobalSpamSettings(string sessionStr, SpamSettingsData spamSettingsData)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetGlobalSpamSettings(sessionStr, spamSettingsData);
		}

		/// <summary>
		/// Gets a list of the mail servers
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns></returns>
		public static string[] GetSmarthostServers(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetSmarthostServers(sessionStr);
		}

		/// <summary>
		/// Sets a list of the smart hosts by ip
		/// </summary>
		public static void SetSmarthostServers(string sessionStr, string[] servers)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetSmarthostServers(sessionStr, servers);
		}

		/// <summary>
		/// Gets a list of email addresses that bypass the Grey List
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns></returns>
		public static string[] GetGreyListBypass(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetGreyListBypass(sessionStr);
		}

		/// <summary>
		/// Sets the addresses that bypass the Grey List in standard 1@2 notation
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="newBypassArr"></param>
		public static void SetGreyListBypass(string sessionStr, string[] newBypassArr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetGreyListBypass(sessionStr, newBypassArr);
		}

		/// <summary>
		/// Gets the domain forwarding
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="includeDomains"></param>
		/// <returns></returns>
		public static DomainForwardingData GetDomainForwarding(string sessionStr, bool includeDomains)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainForwarding(sessionStr, includeDomains);
		}

		/// <summary>
		/// Sets the domain forwarding
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="domainForwarding"></param>
		public static void SetDomainForwarding(string sessionStr, DomainForwardingData domainForwarding)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainForwarding(sessionStr, domainForwarding);
		}

		/// <summary>
		/// Gets the domain forwarding block for a given ID
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="blockID"></param>
		/// <returns></returns>
		public static DomainForwardingBlockData GetDomainForwardingBlock(string sessionStr, int blockID)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainForwardingBlock(sessionStr, blockID);
		}

		/// <summary>
		/// Sets the current domain forwarding values to those specified
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="blockID"></param>
		/// <param name="targetAddress"></param>
		/// <param name="domains"></param>
		/// <param name="bypassGreylist"></param>
		public static void SetDomainForwardingBlock(string sessionStr, int blockID, string targetAddress, string[] domains, bool bypassGreylist)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainForwardingBlock(sessionStr, blockID, targetAddress, domains, bypassGreylist);
		}

		/// <summary>
		/// Adds another domain forward to the domain forwarding block list with the specified key
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <param name="targetAddress"></param>
		/// <param name="domains"></param>
		/// <param name="bypassGreylist"></param>
		public static void AddDomainForwardingBlock(string sessionStr, string targetAddress, string[] domains, bool bypassGreylist)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.AddDomainForwardingBlock(sessionStr, targetAddress, domains, bypassGreylist);
		}

		/// <summary>
		/// Deletes an existing domain forwarding block on the system.
		/// </summary>
		/// <param name="blockID">The ID of the domain forwarding block to delete.</param>
		public static void DeleteDomainForwardingBlock(string sessionStr, int blockID)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.DeleteDomainForwardingBlock(sessionStr, blockID);
		}

		/// <summary>
		/// Gets the skin settings for the specified domain
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <returns>A SkinSettingsData structure containing the domain skin settings.</returns>
		public static SkinSettingsData GetSkinSettings(string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetSkinSettings(domainName);
		}

		/// <summary>
		/// Gets the domain settings
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The name of the domain.</param>
		/// <returns>Returns a DomainSettingsData structure containing the updated settings info.</returns>
		public static DomainSettingsData GetDomainSettings(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainSettings(sessionStr, domainName);
		}

		/// <summary>
		/// Sets the domain settings
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <param name="domainName">The name of the domain.</param>
		/// <param name="settings">A DomainSettingsData structure containing the new domain settings.</param>
		public static void SetDomainSettings(string sessionStr, string domainName, DomainSettingsData settings)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainSettings(sessionStr, domainName, settings);
		}

		/// <summary>
		/// Gets the domain content filters based on the specified domain name.
		/// </summary>
		/// <param name="domainName">The name of the domain to get the content filters for.</param>
		/// <returns>A ContentFilterGroup[] returning the domain content filters.</returns>
		public static ContentFilterGroup[] GetDomainContentFilters(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainContentFilters(sessionStr, domainName);
		}

		/// <summary>
		/// Sets the domain content filters.
		/// </summary>
		/// <param name="domainName">The name of the domain to set the content fitler for.</param>
		/// <param name="filterGroups">The new content filters to set for this domain.</param>
		public static void SetDomainContentFilters(string sessionStr, string domainName, ContentFilterGroup[] filterGroups)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainContentFilters(sessionStr, domainName, filterGroups);
		}

		/// <summary>
		/// Sets a custom variable for a domain, if exists then overwrites current one, if val is null or empty
		/// the variable will be removed
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="domainName">The name of the domain to set it for</param>
		/// <param name="name">The name of the variable</param>
		/// <param name="val">The value to set it to, or null/empty to remove the value</param>
		public static void SetDomainCustomVariable(string sessionStr, string domainName, string name, string val)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetDomainCustomVariable( sessionStr, domainName, name, val );
		}

		/// <summary>
		/// Gets a list of all the custom variables for a domain
		/// </summary>
		/// <param name="sessionStr">The current session string</param>
		/// <param name="domainName">The domain's name</param>
		/// <returns>An array of custom variables</returns>
		public static CustomVariableData [] GetDomainCustomVariables(string sessionStr, string domainName)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetDomainCustomVariables( sessionStr, domainName );
		}

		/// <summary>
		/// Initializes a new remote session with the server to allow communication.
		/// </summary>
		/// <returns>Returns the session key for the current session.</returns>
		public static string InitializeSession()
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.InitializeSession();
		}

		/// <summary>
		/// Returns the encrpytion flag to clients.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		/// <returns></returns>
		public static Credential GetCredentials(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetCredentials(sessionStr);
		}

		/// <summary>
		/// Changes the credentials needed for logging in remotely.
		/// </summary>
		/// <param name="encryptedKey">Encrypted key for that validates sets</param>
		/// <param name="currentName">Current admin username</param>
		/// <param name="currentName">Current admin password</param>
		/// <param name="currentName">New admin username</param>
		/// <param name="currentName">New admin password</param>
		/// <returns></returns>
		public static bool ChangeCredentials(string encryptedKey, byte [] currentName, byte [] currentPassword, byte [] newName, byte [] newPassword)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.ChangeCredentials(encryptedKey, currentName, currentPassword, newName, newPassword);
		}

		/// <summary>
		/// Called to test if a key is valid
		/// </summary>
		/// <param name="key">The key to test</param>
		/// <returns>true if it is valid</returns>
		public static bool IsKeyValid(string key)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.IsKeyValid(key);
		}

		/// <summary>
		/// Called to test if the current session is valid
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns>true if it is valid</returns>
		public static bool IsSessionValid(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.IsSessionValid(sessionStr);
		}

		#region Smtp Connection Killing
		/// <summary>
		/// Gets the SMTP connection kill items
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns></returns>
		public static SmtpKillItem [] GetSmtpKillItems(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.GetSmtpKillItems(sessionStr);
		}

        /// <summary>
        /// Gets the MIME type for a specified file extension.
        /// </summary>
        /// <param name="sessionStr">The current session strings</param>
        /// <param name="fileExt">The file extension.</param>
        /// <returns>The MIME type.</returns>
        public static string GetMIMEType(string sessionStr, string fileExt)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            // sessionStr is not sent. The server member takes only the extension.
            return mail.GetMIMEType(fileExt);
        }

		/// <summary>
		/// Sets the SMTP connection kill items
		/// </summary>
		/// <param name="sessionStr"></param>
		/// <returns></returns>
		public static void SetSmtpKillItems(string sessionStr, SmtpKillItem [] items)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.SetSmtpKillItems(sessionStr, items);
		}

        /// <summary>
        /// Deprecated Method
        /// </summary>
        public static IpBlockInfo[] GetCurrentlyBlockedIPs(string sessionStr)
        {
            // Returns an empty array locally and never contacts the server or checks the
            // connection. The two-argument overload with a ServerType does the real lookup.
            return new IpBlockInfo[0];
        }
		#endregion

        /// <summary>
        /// Clears all messages in a IMAP folder
        /// </summary>
        /// <param name="sessionStr">Current session</param>
        /// <param name="email">IMAP user to clear messages for</param>
        /// <param name="folderName">The folder to clear</param>
        public static void ClearFolder(string sessionStr, string email, string folderName)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.ClearFolder(sessionStr, email, folderName);
        }

		/// <summary>
		/// Forces garbage collection.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		public static void ForceGarbageCollection(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.ForceGarbageCollection(sessionStr);
		}

		/// <summary>
		/// Cleans the ZallaLio Server cache.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		public static void CleanCache(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.CleanCache(sessionStr);
		}

		/// <summary>
		/// Frees the local ZallaLio server memory during execution.
		/// </summary>
		/// <param name="sessionStr">The current session string.</param>
		public static void FreeMemory(string sessionStr)
		{
			// Same guard as elsewhere, written over two lines.
			if( !IsConnected )
				throw( new Exception( "Not connected to remote server." ) );
			mail.FreeMemory( sessionStr );
		}

		#region LDAP
		/// <summary>
		/// Use this method to get the LDAP groups for a specified domain.
		/// </summary>
		/// <param name="domain">The domain that you are requesting the list of groups from.  *specify empty string or null for all groups from all domains*</param>
		/// <returns></returns>
		public static LDAP_Group[] LDAP_GetGroups(string sessionStr, string domain)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			// An empty or null domain asks for groups from all domains, according to the parameter
			// notes. The value is passed through unchanged.
			return mail.LDAP_GetGroups(sessionStr, domain);
		}

		/// <summary>
		/// Use this method to find out if anonymous access is enabled
		/// </summary>
		/// <returns>Value indicating if anonymouse access is enabled or not</returns>
		public static bool LDAP_IsAnonymousAccessEnabled(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.LDAP_IsAnonymousAccessEnabled(sessionStr);
		}

		/// <summary>
		/// Use this method to enable/disable anonymous access
		/// </summary>
		/// <param name="enabled">Toggle value that allows you to set "anonymous" to enabled/disabled</param>
		public static void LDAP_SetAnonymousAccess(string sessionStr, bool enabled)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			mail.LDAP_SetAnonymousAccess(sessionStr, enabled);
		}

		/// <summary>
		/// Get a list of default group domains.  By-default all domains are available, or this list.
		/// </summary>
		/// <returns></returns>
		public static string[] LDAP_GetDefaultGroupDomains(string sessionStr)
		{
			if(!IsConnected) throw(new Exception("Not connected to remote server."));

			return mail.LDAP_GetDefaultGroupDomains(sessionStr);
		}
        #endregion

        #region Active Directory User Retrieval
        /// <summary>
        /// Gets the contact data for all the users in the specified active directory
        /// </summary>
        public static ContactData[] GetActiveDirectoryUsers(string sessionStr, string fqdn, bool handleErrors)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.GetActiveDirectoryUsers(sessionStr, fqdn, handleErrors);
        }
        #endregion

        #region LDAP Group Management
        /// <summary>
        /// This method is here to allow us to change code for our client-side calls without changing code all over the code, in case we have to change this later.
        /// </summary>
        /// <returns></returns>
        public static LDAP_Group[] LDAP_GetOtherGroups(string sessionStr, string domain)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.LDAP_GetOtherGroups(sessionStr, domain);
        }

        /// <summary>
        /// Get a specific group by name
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static LDAP_Group LDAP_GetGroup(string sessionStr, string groupID)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.LDAP_GetGroup(sessionStr, groupID);
        }

        /// <summary>
        /// Add a LDAP group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static void LDAP_AddGroup(string sessionStr, LDAP_Group group)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.LDAP_AddGroup(sessionStr, group);
        }

        /// <summary>
        /// Delete a specific LDAP group
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static void LDAP_DeleteGroup(string sessionStr, string groupID)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.LDAP_DeleteGroup(sessionStr, groupID);
        }

        /// <summary>
        /// Find out if a group by a specified name exists already
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool LDAP_DoesGroupExist(string sessionStr, string name)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            return mail.LDAP_DoesGroupExist(sessionStr, name);
        }

        /// <summary>
        /// Applies a default group list.  (Wipes out the old list)
        /// </summary>
        /// <param name="groups"></param>
        public static void LDAP_UpdateDefaultGroupDomains(string sessionStr, string[] domains)
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));

            mail.LDAP_UpdateDefaultGroupDomains(sessionStr, domains);
        }
        #endregion

        #region Sharepoint calls

		/// <summary>
		/// A third copy of the connection guard used by the sharing and domain-key calls. It
		/// behaves exactly like ConnectionTest.
		/// </summary>
		private static void ThrowErrorIfNotConnected()
        {
            if (!IsConnected) throw (new Exception("Not connected to remote server."));
        }

		/// <summary>
		/// The sharing calls identify the caller by a UserData object, not a session string.
		/// </summary>
		public static bool IsItemShared(UserData owner, SharingItem item, string shareID)
		{
			ThrowErrorIfNotConnected();
			// The server result is returned unchanged. The local variable only holds it.
			bool item1 = mail.IsItemShared(owner, item, shareID);
			return item1;
		}

		public static ShareUser[] GetShareUsers(UserData owner, SharingItem sharingItem, string shareID)
		{
			ThrowErrorIfNotConnected();
			return mail.GetShareUsers(owner, sharingItem, shareID);
		}

		public static void ShareItem(UserData itemOwner, SharingItem sharingItem, string shareID, ShareUser[] shareusers)
		{
			ThrowErrorIfNotConnected();
			mail.ShareItem(itemOwner, sharingItem, shareID, shareusers);
		}

		public static void RemoveShareuserFromShare(UserData owner, SharingItem item, string shareID, bool shareuserIsUserGroup, string shareuserID)
		{
			ThrowErrorIfNotConnected();
			mail.RemoveShareuserFromShare(owner, item, shareID, shareuserIsUserGroup, shareuserID);
		}

		public static ShareUser GetShareUser(UserData owner, SharingItem sharingItem, string shareID, string shareuserID, bool shareuserIsGroup)
		{
			ThrowErrorIfNotConnected();
			return mail.GetShareUser(owner, sharingItem, shareID, shareuserID, shareuserIsGroup);
		}
		
		public static ShareConnectorData[] GetUsersShareConnectors(string sessionStr, string emailAddress)
		{
			ThrowErrorIfNotConnected();
			return mail.GetUsersShareConnectors(sessionStr, emailAddress);
		}

		public static ShareConnectorData[] GetSharesAvailableToUser(UserData user)
		{
			ThrowErrorIfNotConnected();
			return mail.GetSharesAvailableToUser(user);
		}

		public static ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, SharingItem item, string itemID)
		{
			ThrowErrorIfNotConnected();
			return mail.GetAvailableShare(user, ownerUsername, item, itemID);
		}

		/// <summary>
		/// The boolean is the server's answer on whether the connection to the share was made.
		/// </summary>
		public static bool ConnectToShare(UserData user, ShareConnectorData connector)
		{
			ThrowErrorIfNotConnected();
			return mail.ConnectToShare(user, connector);
		}

		public static void DisconnectFromShare(UserData user, string owner, SharingItem type, string itemID)
		{
			ThrowErrorIfNotConnected();
			mail.DisconnectFromShare(user, owner, type, itemID);
		}

        #endregion

        #region Domain Keys

        /// <summary>
        /// Forwards the selector and PEM-encoded public key so the server can compare them with the
        /// domain's published DNS record. The boolean is the server's verdict.
        /// </summary>
        public static bool TestDomainKeyDns(string sessionStr, string domainName, string selector, string publicPemKey)
        {
            ThrowErrorIfNotConnected();
            return mail.TestDomainKeyDns(sessionStr, domainName, selector, publicPemKey);
        }
        /// <summary>
        /// The service's system notifications raised since the last call.
        /// </summary>
        public static ServerNotificationData[] GetNotifications(string sessionStr)
        {
            ThrowErrorIfNotConnected();
            return mail.GetNotifications(sessionStr);
        }

        #endregion
        #endregion
        #endregion

    }

}

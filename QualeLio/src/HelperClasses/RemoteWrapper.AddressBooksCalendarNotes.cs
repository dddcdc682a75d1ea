using System;
using System.Web;
using System.Security.Authentication;

namespace QualeLio.HelperClasses
{
	public partial class RemoteWrapper
	{
		/// <summary>
		/// Returns an array of MessageInfo objects where each object is a message found using the search.
		/// </summary>
		/// <param name="usr">The user credentials.</param>
		/// <param name="requestingUser">The user requesting the mailbox.</param>
		/// <param name="folderOwner">The owner of the folder being mapped.</param>
		/// <param name="folder">The folder being mapped.</param>
		/// <param name="searchType">The mailbox search type.</param>
		/// <param name="searchString">The string to search for.</param>
		/// <param name="flags">Where to search in the specified folder.</param>
		/// <returns>An array of MessageInfo objects where each object is a message found using the search.</returns>
		public static EvbeDex.ZallaLio.Remoting.MessageInfo[] SearchMappedMailbox(EvbeDex.ZallaLio.Remoting.UserData usr,
			string requestingUser, string folderOwner, string folder, EvbeDex.ZallaLio.Remoting.MailboxSearchType searchType, string searchString, string flags)
		{
			// Every wrapper below follows the same pattern. On SessionTimeOutException it logs in
			// again with the stored address and password and repeats the call exactly once. Any
			// other exception, or a second failure, goes back to the caller.
			EvbeDex.ZallaLio.Remoting.MessageInfo[] m = null;
			try
			{
				// The first attempt uses the session string as the caller passed it.
				m = EvbeDex.ZallaLio.Remoting.RemoteMail.SearchMappedMailbox(usr.sessionStr,
					requestingUser, folderOwner, folder, searchType, searchString, flags);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				// The new UserData from Login is assigned only to the parameter copy. The caller's
				// object keeps its old sessionStr, so the next call through it can time out and
				// log in again.
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				m = EvbeDex.ZallaLio.Remoting.RemoteMail.SearchMappedMailbox(usr.sessionStr,
					requestingUser, folderOwner, folder, searchType, searchString, flags);
			}
			// A null result from the server makes this loop throw. An empty array passes through
			// with nothing decoded.
			foreach (EvbeDex.ZallaLio.Remoting.MessageInfo msg in m)
			{
				// Each MessageInfo is changed in place, so the array that is returned holds the
				// decoded entries.
				DecodeMessageInfo(msg);
			}
			return m;
		}

		/// <summary>
		/// Gets the user information for every user in the specified domain.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domainName">They domain to obtain.</param>
		/// <returns>Returns an array of UserData objects filled with each users information.</returns>
		public static EvbeDex.ZallaLio.Remoting.UserData[] ListUsers(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName)
		{
			EvbeDex.ZallaLio.Remoting.UserData[] retVal = null;
			try
			{
				// The overload with a search string below follows the same single-retry rule.
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.ListUsers(usr.sessionStr, domainName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.ListUsers(usr.sessionStr, domainName);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the user information for every user in the specified domain.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domainName">They domain to obtain.</param>
		/// <param name="searchString">User search keyword</param>
		/// <returns>Returns an array of UserData objects filled with each users information.</returns>
		public static EvbeDex.ZallaLio.Remoting.UserData[] ListUsers(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string searchString)
		{
			EvbeDex.ZallaLio.Remoting.UserData[] retVal = null;
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.ListUsers(usr.sessionStr, domainName, searchString);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.ListUsers(usr.sessionStr, domainName, searchString);
			}
			return retVal;
		}

		/// <summary>
		/// Retrieves information about an address book entry.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="id">The address book entry id.</param>
		/// <returns>Information about an address book entry.</returns>
		public static EvbeDex.ZallaLio.Remoting.ContactData GetContactFromAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, string id)
		{
			try
			{
				return EvbeDex.ZallaLio.Remoting.RemoteMail.GetContactFromAddressBook(usr.sessionStr, email, id);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				return EvbeDex.ZallaLio.Remoting.RemoteMail.GetContactFromAddressBook(usr.sessionStr, email, id);
			}
		}

		/// <summary>
		/// Removes an address book entry.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="id">The id of the contact we are removing.</param>
		public static void DeleteContactFromAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, string id)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.DeleteContactFromAddressBook(usr.sessionStr, email, id);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.DeleteContactFromAddressBook(usr.sessionStr, email, id);
			}
		}

		/// <summary>
		/// Adds an address book entry to the specified user's private address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="cd">The contact to add.</param>
		public static void AddContactToAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, EvbeDex.ZallaLio.Remoting.ContactData cd)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddContactToAddressBook(usr.sessionStr, email, cd);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddContactToAddressBook(usr.sessionStr, email, cd);
			}
		}

		/// <summary>
		/// Retrieves the standard address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="contacts">An array of all the contacts.</param>
		/// <param name="groups">An array of all the groups.</param>
		/// <param name="favorites">A contact group entity that contains all the favorites.</param>
		/// <param name="startIndex">Beginning contact index. Use 0 for beginning of contact list.</param>
		/// <param name="endIndex">Ending contact index. Use 0 for the end of the contact list.</param>
		/// <param name="category">Category to filter contacts. Use empty string for all categories.</param>
		/// <param name="count">The number of contacts in the specified category.</param>
		public static void GetAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, out EvbeDex.ZallaLio.Remoting.ContactData[] contacts,
			out EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups, out EvbeDex.ZallaLio.Remoting.ContactGroupData favorites,
			int startIndex, int endIndex, string category, out int count)
		{
			try
			{
				// startIndex and endIndex of 0 mean from the beginning and to the end, as the
				// documentation says. count comes back filled by the server.
				EvbeDex.ZallaLio.Remoting.RemoteMail.GetAddressBook(usr.sessionStr, email, out contacts, out groups, out favorites,
					startIndex, endIndex, category, out count);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				// The out parameters are assigned again by the retry, so the caller sees only the
				// values from the second call.
				EvbeDex.ZallaLio.Remoting.RemoteMail.GetAddressBook(usr.sessionStr, email, out contacts, out groups, out favorites,
					startIndex, endIndex, category, out count);
			}
		}

		/// <summary>
		/// Retrieves the standard address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="contacts">An array of all the contacts.</param>
		/// <param name="groups">An array of all the groups.</param>
		/// <param name="favorites">A contact group entity that contains all the favorites.</param>
		public static void GetAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, out EvbeDex.ZallaLio.Remoting.ContactData[] contacts,
			out EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups, out EvbeDex.ZallaLio.Remoting.ContactGroupData favorites)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.GetAddressBook(usr.sessionStr, email, out contacts, out groups, out favorites);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.GetAddressBook(usr.sessionStr, email, out contacts, out groups, out favorites);
			}
		}

		/// <summary>
		/// OBSOLETE
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <returns>An array of the user's contacts.</returns>
		[Obsolete()]
		public static EvbeDex.ZallaLio.Remoting.ContactData[] GetAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email)
		{
			EvbeDex.ZallaLio.Remoting.ContactData[] retVal = null;
			try
			{
				// This obsolete overload returns only the contacts.
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetAddressBook(usr.sessionStr, email);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetAddressBook(usr.sessionStr, email);
			}

			// This check runs only on the obsolete overload. A single contact whose guid is empty
			// or all whitespace makes the whole call throw, and no array is returned. A null guid
			// throws NullReferenceException instead.
			foreach (EvbeDex.ZallaLio.Remoting.ContactData cdTemp in retVal)
			{
				// Trim means a guid made only of spaces counts as missing.
				if (cdTemp.guid.Trim().Length == 0)
				{
					throw new Exception("Missing guid for '" + cdTemp.fullName + "' (" + cdTemp.email + ")");
				}
			}

			return retVal;
		}

		/// <summary>
		/// OBSOLETE
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="addressBook">An array containing the entire address book you want to save.</param>
		[Obsolete()]
		public static void SetAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, EvbeDex.ZallaLio.Remoting.ContactData[] addressBook)
		{
			try
			{
				// This obsolete overload passes null groups and favorites. What the server does
				// with null values there is not visible from this code.
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, null, null);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, null, null);
			}
		}
		
		/// <summary>
		/// Sets the standard address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="addressBook">An array containing all the contacts.</param>
		/// <param name="groups">An array of all the groups.</param>
		/// <param name="favorites">A contact group entity that contains all the favorites.</param>
		public static void SetAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string email, EvbeDex.ZallaLio.Remoting.ContactData[] addressBook, EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups, EvbeDex.ZallaLio.Remoting.ContactGroupData favorites)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, groups, favorites);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetAddressBook(usr.sessionStr, email, addressBook, groups, favorites);
			}
		}

		/// <summary>
		/// Deletes a contact from the standard address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="guid">The contact's guid.</param>
		public static void DeleteContact(EvbeDex.ZallaLio.Remoting.UserData usr, string email, string guid)
		{
			EvbeDex.ZallaLio.Remoting.ContactData[] contacts;
			EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups;
			EvbeDex.ZallaLio.Remoting.ContactGroupData favorites;
			// The whole address book, including groups and favorites, is read so that it can be
			// written back as one unit. SetAddressBook replaces the stored book with what it is
			// given.
			GetAddressBook(usr, email, out contacts, out groups, out favorites);

			// Every contact whose guid differs is kept. If the guid matches several entries, all
			// of them are removed. If it matches none, the book is written back unchanged.
			System.Collections.ArrayList ab = new System.Collections.ArrayList();
			foreach (EvbeDex.ZallaLio.Remoting.ContactData cd in contacts)
			{ 
				// This is an ordinary string comparison, so it is case-sensitive and a null guid
				// matches only contacts whose guid is also null.
				if (cd.guid != guid)
				{
					ab.Add(cd);
				}
			}
			// The read and the write are two separate remote calls. A change made by someone else
			// between them is overwritten by this write.
			SetAddressBook(usr, email, (EvbeDex.ZallaLio.Remoting.ContactData[])ab.ToArray(typeof(EvbeDex.ZallaLio.Remoting.ContactData)), groups, favorites);
		}

		/// <summary>
		/// Gets a particlaur address book entry by its guid.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address who's address book we are looking in.</param>
		/// <param name="guid">The contact's guid.</param>
		/// <returns>A ContactData object.</returns>
		public static EvbeDex.ZallaLio.Remoting.ContactData GetContact(EvbeDex.ZallaLio.Remoting.UserData usr, string email, string guid)
		{
			EvbeDex.ZallaLio.Remoting.ContactData[] contacts;
			EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups;
			EvbeDex.ZallaLio.Remoting.ContactGroupData favorites;
			// The whole book is fetched just to find one contact. The first guid match wins.
			GetAddressBook(usr, email, out contacts, out groups, out favorites);

			foreach (EvbeDex.ZallaLio.Remoting.ContactData cd in contacts)
			{ 
				// The guid is compared case-sensitively.
				if(guid == cd.guid)
					return cd;
			}
			// Null means no contact had this guid.
			return null;
		}

		/// <summary>
		/// Retrieves the GAL.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domain">The domain whose GAL you want to retrieve.</param>
		/// <returns>The GAL.</returns>
		public static EvbeDex.ZallaLio.Remoting.DataClasses.GALCache GetGAL(EvbeDex.ZallaLio.Remoting.UserData usr, string domain)
		{
			try
			{
				return EvbeDex.ZallaLio.Remoting.RemoteMail.GetGAL(usr.sessionStr, domain);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				return EvbeDex.ZallaLio.Remoting.RemoteMail.GetGAL(usr.sessionStr, domain);
			}
		}

		/// <summary>
		/// Writes the GAL.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domain">The domain whose GAL you want to write.</param>
		/// <param name="dcgc">The GAL to write.</param>
		public static void SetGAL(EvbeDex.ZallaLio.Remoting.UserData usr, string domain, EvbeDex.ZallaLio.Remoting.DataClasses.GALCache dcgc)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetGAL(usr.sessionStr, domain, dcgc);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetGAL(usr.sessionStr, domain, dcgc);
			}
		}

		/// <summary>
		/// Retrieves a domain's address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domain">The domain whose address book you want to retrieve.</param>
		/// <param name="contacts">An array of all the contacts.</param>
		/// <param name="groups">An array of all the groups.</param>
		public static void GetDomainAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string domain, out EvbeDex.ZallaLio.Remoting.ContactData[] contacts,
			out EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.GetDomainAddressBook(usr.sessionStr, domain, out contacts, out groups);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.GetDomainAddressBook(usr.sessionStr, domain, out contacts, out groups);
			}
		}

		/// <summary>
		/// Sets a domain's address book.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domain">The domain whose address book you want to write.</param>
		/// <param name="addressBook">An array of all the contacts.</param>
		/// <param name="groups">An array of all the groups.</param>
		public static void SetDomainAddressBook(EvbeDex.ZallaLio.Remoting.UserData usr, string domain, EvbeDex.ZallaLio.Remoting.ContactData[] addressBook,
			EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetDomainAddressBook(usr.sessionStr, domain, addressBook, groups);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetDomainAddressBook(usr.sessionStr, domain, addressBook, groups);
			}
		}


		/// <summary>
		/// Deletes the specified domain contact.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="guid">The contact to delete's guid.</param>
		public static void DeleteDomainContact(EvbeDex.ZallaLio.Remoting.UserData usr, string domain, string guid)
		{
			EvbeDex.ZallaLio.Remoting.ContactData[] contacts;
			EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups;
			// The domain book is read and written as a whole, in the same way as DeleteContact.
			// Groups are written back untouched.
			GetDomainAddressBook(usr, domain, out contacts, out groups);

			// Every entry with a matching guid is dropped. If nothing matches, the book is
			// rewritten unchanged.
			System.Collections.ArrayList ab = new System.Collections.ArrayList();
			foreach (EvbeDex.ZallaLio.Remoting.ContactData cd in contacts)
			{ 
				if (cd.guid != guid)
				{
					ab.Add(cd);
				}
			}
			// Nothing locks the book between the read and this write, so a concurrent edit can be
			// lost.
			SetDomainAddressBook(usr, domain, (EvbeDex.ZallaLio.Remoting.ContactData[])ab.ToArray(typeof(EvbeDex.ZallaLio.Remoting.ContactData)), groups);
		}

		/// <summary>
		/// Gets the specified domain contact.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="guid">The guid of the contact to retrieve.</param>
		/// <returns>The contact, or null if it was not found.</returns>
		public static EvbeDex.ZallaLio.Remoting.ContactData GetDomainContact(EvbeDex.ZallaLio.Remoting.UserData usr, string domain, string guid)
		{
			EvbeDex.ZallaLio.Remoting.ContactData[] contacts;
			EvbeDex.ZallaLio.Remoting.ContactGroupData[] groups;
			GetDomainAddressBook(usr, domain, out contacts, out groups);

			// This is a linear scan, and the first case-sensitive guid match is returned.
			foreach (EvbeDex.ZallaLio.Remoting.ContactData cd in contacts)
			{ 
				if(guid == cd.guid)
					return cd;
			}
			return null;
		}

		/// <summary>
		/// Retrieves the SyncML devices for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the user is in.</param>
		/// <param name="userName">User to get the SyncML devices for.</param>
		/// <returns>The user's SyncML devices.</returns>
		public static EvbeDex.ZallaLio.Remoting.SyncMLDevice[] GetSyncMLDevices(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName)
		{
			EvbeDex.ZallaLio.Remoting.SyncMLDevice[] retVal = null;
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetSyncMLDevices(usr.sessionStr, domainName, userName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetSyncMLDevices(usr.sessionStr, domainName, userName);
			}
			return retVal;
		}

		/// <summary>
		/// Retrieves a SyncML device for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the user is in.</param>
		/// <param name="userName">User to get the SyncML device for.</param>
		/// <param name="deviceName">The device to get.</param>
		/// <returns>The SyncML device.</returns>
		public static EvbeDex.ZallaLio.Remoting.SyncMLDevice GetSyncMLDevice(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string deviceName)
		{
			EvbeDex.ZallaLio.Remoting.SyncMLDevice retVal = null;
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetSyncMLDevice(usr.sessionStr, domainName, userName, deviceName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetSyncMLDevice(usr.sessionStr, domainName, userName, deviceName);
			}
			return retVal;
		}

		/// <summary>
		/// Deletes the specified SyncML device for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the user is in.</param>
		/// <param name="userName">User to delete the SyncML device from.</param>
		/// <param name="deviceName">The device to delete.</param>
		public static void DeleteSyncMLDevice(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string deviceName)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.DeleteSyncMLDevice(usr.sessionStr, domainName, userName, deviceName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.DeleteSyncMLDevice(usr.sessionStr, domainName, userName, deviceName);
			}
		}

		/// <summary>
		/// Writes the SyncML device for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the user is in.</param>
		/// <param name="userName">User to write the SyncML device to.</param>
		/// <param name="deviceName">The device to write.</param>
		/// <param name="device">The device data.</param>
		public static void SetSyncMLDevice(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string deviceName, EvbeDex.ZallaLio.Remoting.SyncMLDevice device)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetSyncMLDevice(usr.sessionStr, domainName, userName, deviceName, device);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.SetSyncMLDevice(usr.sessionStr, domainName, userName, deviceName, device);
			}
		}

		/// <summary>
		/// Adds a SyncML log message for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="emailAddress">User to add the SyncML log message for.</param>
		/// <param name="device">The device responsible for the log entry.</param>
		/// <param name="text">The SyncML log message text.</param>
		/// <param name="logLevel">The SyncML log level.</param>
		public static void AddSyncMLLog(EvbeDex.ZallaLio.Remoting.UserData usr, string emailAddress, EvbeDex.ZallaLio.Remoting.SyncMLDevice device, string text, int logLevel)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddSyncMLLog(usr.sessionStr, emailAddress, device, text, logLevel);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddSyncMLLog(usr.sessionStr, emailAddress, device, text, logLevel);
			}
		}

		/// <summary>
		/// Retrieves calendar events for the specified user and calendar.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the calendar is in.</param>
		/// <param name="userName">User to get calendar events for.</param>
		/// <param name="calendarName">Calendar to get. Use an empty string to get the main calendar.</param>
		/// <returns>Current calendar events for the user and calendar</returns>
		public static EvbeDex.ZallaLio.Remoting.CalendarData GetCalendarEvents(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string calendarName)
		{
			// This always goes to the non-cached path, and nothing is stored between calls.
			return GetCalendarEventsNonCached(usr, domainName, userName, calendarName);
		}

		/// <summary>
		/// Retrieves calendar events for the specified user and calendar.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the calendar is in.</param>
		/// <param name="userName">User to get calendar events for.</param>
		/// <param name="calendarName">Calendar to get. Use an empty string to get the main calendar.</param>
		/// <returns>Current calendar events for the user and calendar</returns>
		public static EvbeDex.ZallaLio.Remoting.CalendarData GetCalendarEventsNonCached(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string calendarName)
		{
			EvbeDex.ZallaLio.Remoting.CalendarData retVal = null;
			try
			{
				// An empty calendarName selects the main calendar.
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetCalendarEvents(usr.sessionStr, domainName, userName, calendarName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetCalendarEvents(usr.sessionStr, domainName, userName, calendarName);
			}
			return retVal;
		}

		/// <summary>
		/// Writes calendar events for the specified user and calendar.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the calendar is in.</param>
		/// <param name="userName">User to get calendar events for.</param>
		/// <param name="calendarName">Calendar to get. Use an empty string to get the main calendar.</param>
		/// <param name="data">The calendar events to write.</param>
		public static void UpdateCalendarEvents(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string calendarName, EvbeDex.ZallaLio.Remoting.CalendarData data)
		{
			// parsedHT is held aside because it is cleared before the remote call and must be put
			// back on the caller's object afterwards.
			System.Collections.Hashtable ht = data.parsedHT;
			
			// Do not send the hashtable to the server
			data.parsedHT = null;

			try
			{
				// The call is made with parsedHT set to null, so the hashtable is not part of what
				// is passed to the server. The retry below also sends it as null.
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateCalendarEvents(usr.sessionStr, domainName, userName, calendarName, data);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateCalendarEvents(usr.sessionStr, domainName, userName, calendarName, data);
			}

			// Only the normal path reaches this line. If either remote call throws, including the
			// retry after a new login, data.parsedHT stays null when the exception reaches the
			// caller.
			data.parsedHT = ht;
		}

		/// <summary>
		/// Retrieves calendar lookup information.
		/// </summary>
		/// <returns>The calendar lookup information, or null if it could not be retrieved.</returns>
		public static EvbeDex.ZallaLio.Remoting.CalendarLookup GetCalendarLookup()
		{
			// This call needs no session. Any exception is swallowed, and null is returned.
			EvbeDex.ZallaLio.Remoting.CalendarLookup retVal = null;
			try
			{
				// Because nothing is rethrown, callers cannot tell an empty lookup from a failed
				// one.
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetCalendarLookup();
			}
			catch
			{}
			return retVal;
		}

		/// <summary>
		/// Writes calendar lookup information.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="data">The calendar lookup information to write.</param>
		public static void UpdateCalendarLookup(EvbeDex.ZallaLio.Remoting.UserData usr, EvbeDex.ZallaLio.Remoting.CalendarLookup data)
		{
			try
			{
				// A failed write is passed back to the caller.
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateCalendarLookup(usr.sessionStr, data);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateCalendarLookup(usr.sessionStr, data);
			}
		}

		/// <summary>
		/// Retrieves all the priority overrides.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <returns>All the priority overrides.</returns>
		public static EvbeDex.ZallaLio.Remoting.PriorityOverride[] GetPriorityOverrides(EvbeDex.ZallaLio.Remoting.UserData usr)
		{
			// The empty array is the starting value only. If the server returns null, this method
			// returns null.
			EvbeDex.ZallaLio.Remoting.PriorityOverride[] retVal = new EvbeDex.ZallaLio.Remoting.PriorityOverride[0];
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetPriorityOverrides(usr.sessionStr);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetPriorityOverrides(usr.sessionStr);
			}
			return retVal;
		}

		/// <summary>
		/// Retrieves a priority override based on the sender's e-mail address.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="address">The e-mail address.</param>
		/// <returns>The priority override.</returns>
		public static EvbeDex.ZallaLio.Remoting.PriorityOverride GetPriorityOverride(EvbeDex.ZallaLio.Remoting.UserData usr, string address)
		{
			EvbeDex.ZallaLio.Remoting.PriorityOverride retVal = null;
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetPriorityOverride(usr.sessionStr, address);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetPriorityOverride(usr.sessionStr, address);
			}
			return retVal;
		}
	
		/// <summary>
		/// Adds a priority override.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="priorityOverride">The priority override to add.</param>
		public static void AddPriorityOverride(EvbeDex.ZallaLio.Remoting.UserData usr, EvbeDex.ZallaLio.Remoting.PriorityOverride priorityOverride)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddPriorityOverride(usr.sessionStr, priorityOverride);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddPriorityOverride(usr.sessionStr, priorityOverride);
			}
		}

		/// <summary>
		/// Updates a priority override.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="priorityOverride">The priority override to update.</param>
		public static void UpdatePriorityOverride(EvbeDex.ZallaLio.Remoting.UserData usr, EvbeDex.ZallaLio.Remoting.PriorityOverride priorityOverride)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdatePriorityOverride(usr.sessionStr, priorityOverride);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdatePriorityOverride(usr.sessionStr, priorityOverride);
			}
		}

		/// <summary>
		/// Removes a priority override.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="address">The e-mail address of the override to remove.</param>
		public static void RemovePriorityOverride(EvbeDex.ZallaLio.Remoting.UserData usr, string address)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.RemovePriorityOverride(usr.sessionStr, address);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.RemovePriorityOverride(usr.sessionStr, address);
			}
		}

		/// <summary>
		/// Retrieves all the notes for the account.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The e-mail acount the notes belong to.</param>
		/// <returns>All the notes.</returns>
		public static EvbeDex.ZallaLio.Remoting.NoteData[] GetNotes(EvbeDex.ZallaLio.Remoting.UserData usr, string email)
		{
			// This starts as an empty array, but a null from the server is still passed back as
			// null.
			EvbeDex.ZallaLio.Remoting.NoteData[] retVal = new EvbeDex.ZallaLio.Remoting.NoteData[0];
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetNotes(usr.sessionStr, email);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetNotes(usr.sessionStr, email);
			}
			return retVal;
		}

		/// <summary>
		/// Retrieves the specified note.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The account the note belongs to.</param>
		/// <param name="noteGuid">The guid of the note.</param>
		/// <returns>The note.</returns>
		public static EvbeDex.ZallaLio.Remoting.NoteData GetNote(EvbeDex.ZallaLio.Remoting.UserData usr, string email, string noteGuid)
		{
			// A new NoteData is created here but is replaced by either call. When an exception
			// escapes, nothing is returned at all.
			EvbeDex.ZallaLio.Remoting.NoteData retVal = new EvbeDex.ZallaLio.Remoting.NoteData();
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetNote(usr.sessionStr, email, noteGuid);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetNote(usr.sessionStr, email, noteGuid);
			}
			return retVal;
		}

		/// <summary>
		/// Adds a note.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The account the note belongs to.</param>
		/// <param name="note">The note to add.</param>
		public static void AddNote(EvbeDex.ZallaLio.Remoting.UserData usr, string email, EvbeDex.ZallaLio.Remoting.NoteData note)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddNote(usr.sessionStr, email, note);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.AddNote(usr.sessionStr, email, note);
			}
		}

		/// <summary>
		/// Updates a note.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The account the note belongs to.</param>
		/// <param name="note">The note to update.</param>
		public static void UpdateNote(EvbeDex.ZallaLio.Remoting.UserData usr, string email, EvbeDex.ZallaLio.Remoting.NoteData note)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateNote(usr.sessionStr, email, note);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateNote(usr.sessionStr, email, note);
			}
		}

		/// <summary>
		/// Removes a note.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The account that has the note.</param>
		/// <param name="noteGuid">The guid of the note to remove.</param>
		public static void RemoveNote(EvbeDex.ZallaLio.Remoting.UserData usr, string email, string noteGuid)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.RemoveNote(usr.sessionStr, email, noteGuid);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.RemoveNote(usr.sessionStr, email, noteGuid);
			}
		}

		/// <summary>
		/// Retrieves calendar to-do tasks for the specified user and calendar.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the calendar is in.</param>
		/// <param name="userName">User to get calendar to-do tasks for.</param>
		/// <param name="taskName">Calendar to get to-do task. Use an empty string to get the main calendar.</param>
		/// <returns>Current calendar to-do tasks for the user and calendar</returns>
		public static EvbeDex.ZallaLio.Remoting.TaskData GetTasks(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string taskName)
		{
			EvbeDex.ZallaLio.Remoting.TaskData retVal = null;
			try
			{
				// An empty taskName selects the main calendar.
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetTasks(usr.sessionStr, domainName, userName, taskName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetTasks(usr.sessionStr, domainName, userName, taskName);
			}
			return retVal;
		}
		
		/// <summary>
		/// Writes calendar to-do tasks for the specified user and calendar.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the calendar is in.</param>
		/// <param name="userName">User to get calendar to-do tasks for.</param>
		/// <param name="taskName">Calendar to get. Use an empty string to get the main calendar.</param>
		/// <param name="data">The calendar to-do tasks to write.</param>
		public static void UpdateTasks(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, string taskName, EvbeDex.ZallaLio.Remoting.TaskData data)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateTasks(usr.sessionStr, domainName, userName, taskName, data);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateTasks(usr.sessionStr, domainName, userName, taskName, data);
			}
		}

		/// <summary>
		/// Retrieves RSS feeds for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the user is in.</param>
		/// <param name="userName">User to get RSS feed information for.</param>
		/// <returns>Current RSS feeds for the user.</returns>
		public static EvbeDex.ZallaLio.Remoting.RSSData GetRSSFeeds(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName)
		{
			EvbeDex.ZallaLio.Remoting.RSSData retVal = null;
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetRSSFeeds(usr.sessionStr, domainName, userName);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetRSSFeeds(usr.sessionStr, domainName, userName);
			}
			return retVal;
		}

		/// <summary>
		/// Writes RSS feeds for the specified user.
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="domainName">Domain the user is in.</param>
		/// <param name="userName">User to get RSS feed information for.</param>
		/// <param name="data">The RSS feeds to write.</param>
		public static void UpdateRSSFeeds(EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string userName, EvbeDex.ZallaLio.Remoting.RSSData data)
		{
			try
			{
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateRSSFeeds(usr.sessionStr, domainName, userName, data);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateRSSFeeds(usr.sessionStr, domainName, userName, data);
			}
		}

		/// <summary>
		/// Retrieves the main RSS feeds, available for anonymous access.
		/// </summary>
		/// <returns>The main RSS feeds, or null if they could not be retrieved.</returns>
		public static EvbeDex.ZallaLio.Remoting.RSSData GetMainRSSFeeds()
		{
			// The anonymous feed read swallows every exception, and null means it failed.
			EvbeDex.ZallaLio.Remoting.RSSData retVal = null;
			try
			{
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetMainRSSFeeds();
			}
			catch
			{}
			return retVal;
		}

		/// <summary>
		/// Writes the main RSS feeds
		/// </summary>
		/// <param name="usr">Session ID.</param>
		/// <param name="data">The RSS feeds to write.</param>
		public static void UpdateMainRSSFeeds(EvbeDex.ZallaLio.Remoting.UserData usr, EvbeDex.ZallaLio.Remoting.RSSData data)
		{
			try
			{
				// A failed write is passed back to the caller.
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateMainRSSFeeds(usr.sessionStr, data);
			}
			catch (EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login(usr.EmailAddress, usr.password);
				EvbeDex.ZallaLio.Remoting.RemoteMail.UpdateMainRSSFeeds(usr.sessionStr, data);
			}
		}

		/// <summary>
		/// Retrieves the specified alias information.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domainName">Domain of the alias.</param>
		/// <param name="forwardName">Name of the alias.</param>
		/// <returns>The alias information.</returns>
		public static EvbeDex.ZallaLio.Remoting.AliasData GetAlias( EvbeDex.ZallaLio.Remoting.UserData usr, string domainName, string forwardName )
		{
			EvbeDex.ZallaLio.Remoting.AliasData alias = null;
			try
			{
				alias = EvbeDex.ZallaLio.Remoting.RemoteMail.GetAlias( usr.sessionStr, domainName, forwardName );
			}
			catch(EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login( usr.EmailAddress, usr.password );
				alias = EvbeDex.ZallaLio.Remoting.RemoteMail.GetAlias( usr.sessionStr, domainName, forwardName );
			}
			return alias;
		}

		/// <summary>
		/// Lists the aliases of the specified domain.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="domainName">Domain of the alias.</param>
		/// <returns>An array of aliases for the specifed domain.</returns>
		public static string[] ListAliases( EvbeDex.ZallaLio.Remoting.UserData usr, string domainName )
		{
			// This is replaced on success. A null list from the server makes ToArray throw.
			string[] retVal = new string[0];
			try
			{
				// ListAliass hands back a collection whose items are cast to string, so an item
				// that is not a string makes ToArray throw InvalidCastException.
				retVal = (string[])EvbeDex.ZallaLio.Remoting.RemoteMail.ListAliass( usr.sessionStr, domainName ).ToArray( "".GetType() );
			}
			catch(EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login( usr.EmailAddress, usr.password );
				retVal = (string[])EvbeDex.ZallaLio.Remoting.RemoteMail.ListAliass( usr.sessionStr, domainName ).ToArray( "".GetType() );
			}
			return retVal;
		}

		/// <summary>
		/// Retrieves settings of the user's mailbox.
		/// </summary>
		/// <param name="usr">An instance of the UserData class containing the session id that was returned from Login function or sessionStr property.</param>
		/// <param name="email">The user's email address whose mailbox settings we are requesting.</param>
		/// <returns>The user's mailbox settings.</returns>
		public static EvbeDex.ZallaLio.Remoting.UserMailSettingsData GetUsersMailSettings( EvbeDex.ZallaLio.Remoting.UserData usr, string email )
		{
			// A null here after both attempts is dereferenced below and throws.
			EvbeDex.ZallaLio.Remoting.UserMailSettingsData retVal = null;
			try
			{
				// The settings object is changed after it is fetched, so callers never see a
				// sortBy that holds "date" without "internal".
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetUsersMailSettings( usr.sessionStr, email );
			}
			catch(EvbeDex.ZallaLio.Remoting.SessionTimeOutException)
			{
				usr = RemoteWrapper.Login( usr.EmailAddress, usr.password );
				retVal = EvbeDex.ZallaLio.Remoting.RemoteMail.GetUsersMailSettings( usr.sessionStr, email );
			}

			// A null sortBy throws NullReferenceException here. The value is lowercased before it
			// is matched, so "Date" and "DATE" are rewritten too, and the lowercased string is
			// what gets stored back.
			string sortBy = retVal.sortBy.ToLowerInvariant();

			// Any sort key that contains "date" but not "internal" is moved onto the internal
			// date. For example "date desc" becomes "internaldate desc", while "internaldate" is
			// left as it is, so running this again changes nothing.
			if (sortBy.IndexOf("date") > -1 && sortBy.IndexOf("internal") == -1)
			{
				// Replace changes every "date" in the string, so a key holding the word twice has
				// both occurrences rewritten.
				retVal.sortBy = sortBy.Replace("date", "internaldate");
			}

			return retVal;
		}

	}
}

using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Reads the user accounts of a Windows (Active Directory) domain over LDAP, as contacts.
	/// </summary>
	public class UserDirectory
	{
		/// <summary>
		/// The users of the directory at fqdn (a domain name or an LDAP:// path). With handleErrors
		/// a failure gives the users read so far instead of an exception.
		/// </summary>
		public ContactInfo[] GetUsers(string fqdn, bool handleErrors)
		{
			List<ContactInfo> contacts = new List<ContactInfo>();
			try
			{
				string path = fqdn.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase) ? fqdn : "LDAP://" + fqdn;
				using (DirectoryEntry root = new DirectoryEntry(path))
				using (DirectorySearcher searcher = new DirectorySearcher(root, "(&(objectCategory=person)(objectClass=user))"))
				{
					searcher.PageSize = 1000;
					foreach (SearchResult result in searcher.FindAll())
					{
						ContactInfo contact = new ContactInfo();
						contact.Username = Property(result, "sAMAccountName");
						contact.Name.FirstName = Property(result, "givenName");
						contact.Name.LastName = Property(result, "sn");
						contact.Name.FullName = Property(result, "cn");
						contact.Name.DisplayAs = Property(result, "displayName");
						contact.EmailAddress = Property(result, "mail");
						contact.WorkPhone = Property(result, "telephoneNumber");
						contact.CompanyName = Property(result, "company");
						contact.CompanyDepartment = Property(result, "department");
						contact.BusinessTitle = Property(result, "title");
						contacts.Add(contact);
					}
				}
			}
			catch
			{
				if (!handleErrors)
					throw;
			}
			return contacts.ToArray();
		}

		private static string Property(SearchResult result, string name)
		{
			ResultPropertyValueCollection values = result.Properties[name];
			return values != null && values.Count > 0 && values[0] != null ? values[0].ToString() : "";
		}
	}
}

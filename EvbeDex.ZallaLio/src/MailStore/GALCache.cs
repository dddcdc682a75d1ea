using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A domain's global address list, kept in the domain's gal.xml; a domain without the file gets
	/// one entry for each user.
	/// </summary>
	public class GALCache
	{
		private string filePath;
		public List<GALUser> UserList = new List<GALUser>();

		public GALCache(string filePath, User[] users)
		{
			this.filePath = filePath;
			GALUser[] saved = DataManager.LoadXml(filePath, typeof(GALUser[])) as GALUser[];
			if (saved != null)
				UserList.AddRange(saved);
			else
				foreach (User user in users)
				{
					GALUser gu = new GALUser();
					gu.FullName = user.fullName;
					gu.DisplayAs = user.ContactInformation.Name.DisplayAs;
					gu.email = user.EmailAddress;
					gu.guid = user.Guid;
					gu.HideFromLdap = user.HiddenFromLDAP;
					UserList.Add(gu);
				}
		}

		public void Save()
		{
			DataManager.SaveXml(filePath, UserList.ToArray());
		}
	}
}

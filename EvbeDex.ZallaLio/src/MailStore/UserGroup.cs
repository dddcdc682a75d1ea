using System;
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A group of a domain's users, that sharing grants rights to as a whole.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(CustomUserGroup))]
	[XmlInclude(typeof(EveryoneUserGroup))]
	[XmlInclude(typeof(AdministratorUserGroup))]
	public abstract class UserGroup
	{
		public virtual string Guid
		{
			get { return ""; }
			set { }
		}

		public abstract string Name { get; set; }

		[XmlIgnore]
		public abstract UserGroupType Type { get; }

		[XmlIgnore]
		public abstract bool IsProtected { get; }

		public abstract string[] UserNames { get; set; }

		/// <summary>
		/// True when the user (name without the domain) belongs to the group.
		/// </summary>
		public abstract bool Contains(string userName, bool isDomainAdmin);
	}
}

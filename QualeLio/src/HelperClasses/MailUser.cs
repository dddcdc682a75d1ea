/*
 * Holds a mail user's first name, last name, domain name and directory as settable string
 * properties.
 */
using System.IO;
using System.Security.Principal;
using EvbeDex.Common;
using EvbeDex.Standards;
using EvbeDex.ZallaLio.Remoting;

namespace QualeLio.HelperClasses
{
	/// <summary>
	/// Encapsulates a Mail User
	/// </summary>
	public class MailUser
	{
		public string FirstName
		{
			get{return _FirstName;}
			set{_FirstName=value;}
		}
		public string LastName
		{
			get{return _LastName;}
			set{_LastName=value;}
		}
		public string DomainName
		{
			get{return _DomainName;}
			set{_DomainName=value;}
		}
		public string Directory
		{
			get{return _Directory;}
			set{_Directory=value;}
		}

		public static MailUser ValidateUser(string username, string password)
		{
			return null;
		}

		/// <summary>
		/// All four backing fields start as empty strings, so a new MailUser returns "" rather than
		/// null until a property is set.
		/// </summary>
		protected string _FirstName = "";
		protected string _LastName = "";
		protected string _DomainName = "";
		protected string _Directory = "";
	}
}

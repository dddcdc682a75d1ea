using System;

namespace EvbeDex.ZallaLio.MailStore
{
	public class DomainAlias
	{
		#region Constructors
		
		public DomainAlias()
		{
		}
		
		public DomainAlias(string name, string domainName)
		{
			this.name = name;
			this.domainName = domainName;
		}
		
		#endregion
		
		#region Variables
		
		public string name = "";
		public string domainName = "";

		#endregion
		
		#region Methods

		/// <summary>
		/// Upper-casing the name makes alias lookups case-insensitive; it must match the static
		/// overload used for lookups.
		/// </summary>
		public string GetHashKey()
		{
			return name.ToUpperInvariant();
		}

		/// <summary>
		/// Gets the hash key used in the domain alias lookup table
		/// </summary>
		public static string GetHashKey(string aliasName)
		{
			// Throws if aliasName is null.
			return aliasName.ToUpperInvariant();
		}
		
		#endregion
	}
}

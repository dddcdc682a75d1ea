using System;

using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The data definition of an alias
	/// </summary>
	[Serializable]
	public class AliasData : System.IComparable
	{
		/// <summary>
		/// Name of the Alias
		/// </summary>
		public string name;

		/// <summary>
		/// Bypass the greylist or not
		/// </summary>
		public bool bypassGreylist;
		
		/// <summary>
		/// List of Forwarding Addresses
		/// </summary>
		public string[] aliasTargetList;

		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="name">Name of the Alias</param>
		/// <param name="aliasTargetList">List of Forwarding Addresses</param>
		/// <param name="bypassGreylist">Bypass the greylist or not</param>
		public AliasData(string name, string[] aliasTargetList, bool bypassGreylist)
		{
			// The target list is stored as given, so the caller's array is shared rather than
			// copied.
			this.bypassGreylist = bypassGreylist;
			this.name = name;
			this.aliasTargetList = aliasTargetList;
		}

		/// <summary>
		/// Overrides the Equals and GetHashCode functions, to ensure that logins are only once per session.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Any object that is not an AliasData, and null, returns false.
			AliasData AliasObj = obj as AliasData;
			if (AliasObj == null) return false;
			// Identity is the name alone; targets and the greylist flag are ignored.
			if (AliasObj.name == name)
				return true;
			return false;
		}

		/// <summary>
		/// Overrides the Equals and GetHashCode functions, to ensure that logins are only once per session.
		/// </summary>
		public override int GetHashCode()
		{
			// Throws when name is null, because nothing guards it.
			return name.GetHashCode();
		}

		/// <summary>
		/// The empty AliasData class (used for comparison)
		/// </summary>
		public static AliasData Empty = new AliasData("Empty", new string[0], false);

		/// <summary>
		/// Tells if the check is equal
		/// </summary>
		public static bool operator == (AliasData lhs, AliasData rhs)
		{
			if ((object)rhs == (object)lhs) return true;
			if ((object)rhs == null || (object)lhs == null) return false;
			// Same rule as Equals, so the operator and Equals agree on every non-null pair.
			if(lhs.name == rhs.name) return true;
			return false;
		}

		/// <summary>
		/// Tells if the check is not equal
		/// </summary>
		public static bool operator != (AliasData lhs, AliasData rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// Returns the name of this object
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Used for comparison
		/// </summary>
		public int CompareTo(object obj)
		{
			// Orders by name text; a null name or a null argument throws.
			return this.ToString().CompareTo(obj.ToString());
		}
	}
}

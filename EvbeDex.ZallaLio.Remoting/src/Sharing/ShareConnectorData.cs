using System;
using EvbeDex.Common;
   
namespace EvbeDex.ZallaLio.Remoting.Sharing
{
	/// <summary>
	/// This represents a connected share item
	/// </summary>
	[Serializable]
	public class ShareConnectorData : IComparable
	{
		/// <summary>
		/// The type of share item
		/// </summary>
		public SharingItem ShareType;
		/// <summary>
		/// The id of the share item
		/// </summary>
		public string ItemID;
		/// <summary>
		/// The type of access for this item
		/// </summary>
		public ShareAccess Access;
		/// <summary>
		/// The username of the share owner
		/// </summary>
		public string OwnerUsername;
		/// <summary>
		/// The friendly name of the connected share item
		/// </summary>
		public string FriendlyName;
		/// <summary>
		/// If this share item has been imported to the connector user's profile (eg. contacts)
		/// </summary>
		public bool Mapped = false;

		/// <summary>
		/// Create a new ShareConnectorData
		/// </summary>
		public ShareConnectorData() {}

		/// <summary>
		/// Generates a unique code to identify the share this data represents, if one should happen to already exist.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The hash joins ShareType, ItemID and OwnerUsername only, so two connections to the
			// same item from the same owner hash alike even when FriendlyName, Access or Mapped
			// differ.
			return TextHelper.HashString(ShareType.ToString() + this.ItemID + this.OwnerUsername);
		}

		/// <summary>
		/// Compare friendly names of the two objects
		/// </summary>
		/// <param name="obj">The object to compare</param>
		/// <returns>Compared friendly name values</returns>
		public int CompareTo(object obj)
		{
			// The direct cast throws InvalidCastException for any other type, and a null
			// FriendlyName on this side throws NullReferenceException.
			ShareConnectorData item = (ShareConnectorData)obj;
			return this.FriendlyName.CompareTo(item.FriendlyName);
		}
	}
}

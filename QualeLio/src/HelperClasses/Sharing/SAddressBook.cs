using System;
using QualeLio.HelperClasses.Contacts;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.HelperClasses.Sharing
{
	/// <summary>
	/// Summary description for SAddressBook.
	/// </summary>
	[Serializable()]
	public class SAddressBook : AddressBook, IShareable
	{
		/// <summary>
		/// Initializes a new instance of the SAddressBook class.
		/// </summary>
		/// <param name="owner">The person who owns this address book</param>
		/// <param name="ownerIsUser">True if "owner" is a user</param>
		public SAddressBook(string owner, bool ownerIsUser) : base(owner, ownerIsUser)
		{
		}

		#region IShareable Members

		/// <summary>
		/// Gets the sharing permission.
		/// </summary>
		/// <param name="group">The group.</param>
		public SharingPermission GetSharingPermission(UserGroup group)
		{
			// Both branches return None, so no group gets a permission from this store.
			if (!SharingEnabled)
				return SharingPermission.None;

			return SharingPermission.None;
		}
		
		/// <summary>
		/// Gets the sharing permission.
		/// </summary>
		/// <param name="user">The user.</param>
		SharingPermission IShareable.GetSharingPermission(UserData user)
		{
			if (!SharingEnabled)
				return SharingPermission.None;

			return SharingPermission.None;
		}

		/// <summary>
		/// Gets the owner.
		/// </summary>
		public UserData GetOwner()
		{
			// Returns null whether or not sharing is enabled.
			if (!SharingEnabled)
				return null;

			return null;
		}

		/// <summary>
		/// Gets the user who created this store
		/// </summary>
		public UserData GetCreator()
		{
			if (!SharingEnabled)
				return null;

			return null;
		}


		/// <summary>
		/// Shares the specified group.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="type">The type.</param>
		public bool Share(UserGroup group, SharingPermission type)
		{
			// When sharing is enabled this returns true without recording anything.
			if (!SharingEnabled)
				return false;

			return true;
		}


		/// <summary>
		/// Shares the specified user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="type">The type.</param>
		public bool Share(UserData user, SharingPermission type)
		{
			if (!SharingEnabled)
				return false;

			return true;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="SAddressBook"/> is shared.
		/// </summary>
		/// <value><c>true</c> if shared; otherwise, <c>false</c>.</value>
		public bool Shared
		{
			get
			{
				if (!SharingEnabled)
					return false;

				bool shared = false;
				// When sharing is enabled, GetPeopleSharedWith returns an empty array. The loop
				// then never runs and Shared is false.
				foreach (SharedWith share in GetPeopleSharedWith())
				{
					if (share.Permission != SharingPermission.None)
					{
						shared = true;
						break;
					}
				}

				return shared;
			}
		}

		/// <summary>
		/// Gets a list of shares applied to this store
		/// </summary>
		public SharedWith[] GetPeopleSharedWith()
		{
			// Returns null when sharing is off and an empty array when it is on. Callers that loop
			// over the result must check SharingEnabled first, as Shared does.
			if (!SharingEnabled)
				return null;

			return new SharedWith[0];
		}

		/// <summary>
		/// Removes the share.
		/// </summary>
		/// <param name="share">The share.</param>
		public void RemoveShare(SharedWith share)
		{
		}

		#endregion
	}
}

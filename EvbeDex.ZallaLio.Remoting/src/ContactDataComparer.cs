using System;
using System.Collections;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Compares the supplied ContactData objects by Username.
	/// </summary>
	public class ContactDataComparer : IComparer
	{
		#region SortBy enum
		/// <summary>
		/// What to use when comparing a user.
		/// </summary>
		public enum SortBy
		{
			/// <summary>
			/// Compares by comparing the ContactData.Username.
			/// </summary>
			Username,
			/// <summary>
			/// Compares by comparing the ContactData.DisplayAs, A to Z.
			/// </summary>
			DisplayNameAscending
		}
		#endregion
	
		private SortBy m_sortBy;
		private ContactData[] m_users;
		
		/// <summary>
		/// Creates a new object of ContactDataComparer.
		/// </summary>
		/// <param name="users">Users to be compared against.</param>
		public ContactDataComparer(ContactData[] users) 
		{
			m_users = users;
		}
		/// <summary>
		/// Sorts the array using the supplied criteria.
		/// </summary>
		/// <param name="sortBy">What data to use when sorting.</param>
		public void Sort(SortBy sortBy) 
		{
			// The sort works on a copy, and m_users is only replaced after the sort has finished.
			ArrayList arrayList = new ArrayList(m_users);
			m_sortBy = sortBy;
			arrayList.Sort(this);
			m_users = (arrayList.ToArray(typeof(ContactData)) as ContactData[]);
		}
		/// <summary>
		/// Gets the current array of users.
		/// </summary>
		public ContactData[] SortedUsers 
		{
			get { return m_users; }
		}
		/// <summary>
		/// Compares arguments x and y using the current settings.
		/// </summary>
		/// <param name="x">First object to be compared.</param>
		/// <param name="y">Second object to be compared.</param>
		/// <returns>Fewer than 0 if rootX &lt; rootY, 0 if they are equal and Greater than 0 if rootX &gt; rootY.</returns>
		public int Compare(Object x, Object y)
		{       
			ContactData user1 = (ContactData) x;
			ContactData user2 = (ContactData) y;
			int compare = 0;

			switch(m_sortBy)
			{
				case SortBy.Username:
					// Names are lowered with invariant rules and then compared ordinally, so case
					// is ignored and the order does not depend on culture; a null Username throws.
					compare = string.CompareOrdinal(user1.Username.ToLowerInvariant(), user2.Username.ToLowerInvariant());
					break;
				case SortBy.DisplayNameAscending:
					compare = string.Compare(user1.DisplayAs, user2.DisplayAs, StringComparison.OrdinalIgnoreCase);
					break;
			}
			return compare;
		}
	}	
}

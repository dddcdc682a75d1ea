using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.Sharing
{
	/// <summary>
	/// This class represents the share permission information and which users have imported the share to their account.
	/// </summary>
	[Serializable]
	public class ShareableItemSecurity
	{
		private bool m_shared;
		private SharedWith m_who;

		/// <summary>
		/// The default constructor
		/// </summary>
		public ShareableItemSecurity()
		{
			m_shared = false;
		}

		/// <summary>
		/// The check to determine if this particular item is shared
		/// </summary>
		public bool Shared
		{
			get
			{
				return m_shared;
			}
		}

		/// <summary>
		/// A list of users with this share imported
		/// </summary>
		public SharedWith People
		{
			get
			{
				// Assigning null here changes nothing, so People returns null until m_who is set
				// elsewhere.
				if(m_who == null)
					m_who = null;

				return m_who;
			}
		}
	}
}

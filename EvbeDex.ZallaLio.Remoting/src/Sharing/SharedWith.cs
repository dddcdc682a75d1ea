/*
 * Records one share target and its permission; each constructor sets either User or Group and
 * leaves the other null, and none of the three values can change after construction.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting.Sharing
{
	[Serializable()]
	public class SharedWith
	{
		public SharedWith(UserData user, SharingPermission permission)
		{
			m_user = user;
			m_permission = permission;
		}

		public SharedWith(UserGroup group, SharingPermission permission)
		{
			m_group = group;
			m_permission = permission;
		}

		public SharingPermission Permission
		{
			get
			{
				return m_permission;
			}
		}

		public UserData User
		{
			get 
			{
				return m_user;
			}
		}

		public UserGroup Group
		{
			get 
			{
				return m_group;
			}
		}

		private UserData m_user = null;

		private UserGroup m_group = null;

		private SharingPermission m_permission;
	}
}

/*
 * Wraps a Folder tree in shareable nodes that know their parent and hold their own child list, so
 * the hierarchy can be walked up and down and searched by path. The constructor copies the source
 * folder's flags and counters and recursively wraps every subfolder, pointing each child back at
 * the new node. The sharing members check SharingEnabled first, and the permission lookups and
 * Shared read their entries from GetPeopleSharedWith. GetFolder resolves a separator-delimited
 * path by descending through SubFolders.
 */
using System;
using System.Collections;

using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.HelperClasses.Sharing
{
	[Serializable]
	public class SFolder : Folder, IShareable
	{
		#region Empty Folder

		public static SFolder Empty = new SFolder(Folder.Empty, null, null);

		#endregion

		#region Constructors

		/// <summary>
		/// Wrapping a root builds its whole subtree in this one call; each child takes its path
		/// from its source subfolder, not from the path argument.
		/// </summary>
		public SFolder(Folder folder, SFolder parent, string path) : base(folder.Name, folder.UidValidityValue, folder.Size, path)
		{
			IsMarked = folder.IsMarked;
			IsSubscribed = folder.IsSubscribed;
			this.Name = folder.Name;
			this.NoSelect = folder.NoSelect;
			this.Recent = folder.Recent;
			this.TotalMessages = folder.TotalMessages;
			this.UnRead = folder.UnRead;
			SetSwitches(folder.RenamingEnabled, folder.DeletingEnabled, folder.SharingEnabled);

			m_parent = parent;
			m_subfolders = new ArrayList();
			foreach (Folder sub in folder.SubFolders)
				m_subfolders.Add(new SFolder(sub, this, sub.Path));
		}

		#endregion

		#region IShareable Members

		/// <summary>
		/// Returns the permission of the first entry whose group guid matches case-insensitively;
		/// entries without a group are skipped, and no match yields None.
		/// </summary>
		public SharingPermission GetSharingPermission(UserGroup group)
		{
			if (!SharingEnabled)
				return SharingPermission.None;

			// See if we can get the share type
			SharingPermission permission = SharingPermission.None;
			string GroupID = group.guid.ToLowerInvariant();
			foreach (SharedWith with in GetPeopleSharedWith())
			{
				if (with.Group != null && with.Group.guid.ToLowerInvariant() == GroupID)
				{
					permission = with.Permission;
					break;
				}
			}

			return permission;
		}

		/// <summary>
		/// The same lookup keyed on user name, so entries that carry only a group are ignored.
		/// </summary>
		public SharingPermission GetSharingPermission(UserData user)
		{
			if (!SharingEnabled)
				return SharingPermission.None;

			// See if we can get the share type
			SharingPermission permission = SharingPermission.None;
			string UserName = user.userName.ToLowerInvariant();
			foreach (SharedWith with in GetPeopleSharedWith())
			{
				if (with.User != null && with.User.userName.ToLowerInvariant() == UserName)
				{
					permission = with.Permission;
					break;
				}
			}

			return permission;
		}

		public EvbeDex.ZallaLio.Remoting.UserData GetOwner()
		{
			if (!SharingEnabled)
				return null;

			return null;
		}

		public EvbeDex.ZallaLio.Remoting.UserData GetCreator()
		{
			if (!SharingEnabled)
				return null;

			return null;
		}

		public bool Share(UserGroup group, SharingPermission type)
		{
			if (!SharingEnabled)
				return false;

			return false;
		}

		public bool Share(EvbeDex.ZallaLio.Remoting.UserData user, SharingPermission type)
		{
			if (!SharingEnabled)
				return false;

			return false;
		}

		public bool Shared
		{
			// True as soon as one entry has a permission other than None; an empty list gives
			// false.
			get
			{
				if (!SharingEnabled)
					return false;

				bool isShared = false;
				foreach (SharedWith sharing in GetPeopleSharedWith())
				{
					if (sharing.Permission != SharingPermission.None)
					{
						isShared = true;
						break;
					}
				}

				return isShared;
			}
		}

		public EvbeDex.ZallaLio.Remoting.Sharing.SharedWith[] GetPeopleSharedWith()
		{
			if (!SharingEnabled)
				return null;
			
			return new SharedWith[0];
		}

		public void RemoveShare(EvbeDex.ZallaLio.Remoting.Sharing.SharedWith share)
		{
			if (!SharingEnabled)
				return;
		}

		#endregion

		#region Common Folder Members
		/// <summary>
		/// Builds a new array from the list each time, so changing the returned array does not
		/// change the tree.
		/// </summary>
		public SFolder[] SubFolders
		{
			get 
			{ 
				// This will let us throw a cast exception and know right away if someone fubars something
				return (m_subfolders.ToArray(typeof(SFolder)) as SFolder[]); 
			}
		}

		public SFolder Parent
		{
			get {return m_parent;}
		}

		public void AddSubfolder(SFolder folder)
		{
			folder.m_parent = this;
			m_subfolders.Add(folder);
		}

		public void RemoveSubfolder(SFolder folder)
		{
			folder.m_parent = null;
			m_subfolders.Remove(folder);
		}

		#endregion

		#region Utility Methods

		public override string ToString()
		{
			return base.ToString();
		}

		/// <summary>
		/// Depth-first search over every descendant using ==; the node itself is not counted as
		/// containing itself.
		/// </summary>
		public bool Contains(SFolder folder)
		{
			bool contains = false;
			foreach (SFolder subfolder in SubFolders)
			{
				if (subfolder == folder)
					contains = true;
				else
					contains = subfolder.Contains(folder);

				if (contains)
					break;
			}

			return contains;
		}

		// This should be called from a root level only, and never down the hierarchy
		public SFolder GetFolder(string path)
		{
			// On Windows, where '\' is the separator and '/' the alternate, "/Inbox/Work/" becomes
			// "Inbox\Work"; every name comparison below ignores case under the invariant culture.
			path = path.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar).Trim(new char[]{System.IO.Path.DirectorySeparatorChar});
			SFolder sf = null;
			// Must be lowest level
			if (String.Compare(this.Name, path, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				sf = this;

			// No more special casing beyond this, just go do other stuff
			if (sf == null)
			{
				foreach (SFolder subfolder in SubFolders)
				{
					// For "Inbox\Work" the index is 5, so a child named Inbox is asked for "Work"
					// and then checks its own children; the trim above means the index is never 0.
					int index = path.IndexOf(System.IO.Path.DirectorySeparatorChar);
					// When the path has more segments, the first one must match the subfolder's name
					// and is dropped before the lookup descends into that subfolder.
					if (index > 0)
					{
						if (String.Compare(subfolder.Name, path.Substring(0, index), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
							sf = subfolder.GetFolder(path.Substring(index + 1));
					}
					else if (String.Compare(subfolder.Name, path, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						sf = subfolder;

					if (sf != null)
						break;
				}
			}

			// Null when nothing matches; a child whose first segment matched but whose subtree had
			// no match does not end the loop, so later siblings are still tried.
			return sf;
		}

		#endregion

		#region Private Members
		/// <summary>
		/// Set by the constructor, AddSubfolder and RemoveSubfolder; null for a root.
		/// </summary>
		private SFolder m_parent;
		/// <summary>
		/// Must hold only SFolder items, since SubFolders converts the list to an SFolder array.
		/// </summary>
		private ArrayList m_subfolders;
		#endregion
	}
}

/*
 * Wraps task data so it can be handed to the sharing interface, with each sharing member first
 * checking the inherited SharingEnabled flag. When the flag is off, queries return None, null or
 * false. When it is on, permission queries still return None, owner and creator stay null, both
 * Share overloads report true, and the list of people shared with is an empty array. Shared builds
 * on GetPeopleSharedWith, so as written it reports false either way.
 */
using System;


namespace QualeLio.HelperClasses.Sharing
{
	/// <summary>
	/// Task data that can be shared.
	/// </summary>
	[Serializable()]
	public class STaskData : EvbeDex.ZallaLio.Remoting.TaskData, EvbeDex.ZallaLio.Remoting.Sharing.IShareable
	{
		public STaskData()
		{
		}

        #region Sharing

        public EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission GetSharingPermission(EvbeDex.ZallaLio.Remoting.UserGroup group)
        {
            if (!this.SharingEnabled)
                return EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission.None;

            return EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission.None;
        }

        /// <summary>
        /// Implemented explicitly, so this UserData overload can only be called through an
        /// IShareable reference, unlike the public UserGroup overload above.
        /// </summary>
        EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission EvbeDex.ZallaLio.Remoting.Sharing.IShareable.GetSharingPermission(EvbeDex.ZallaLio.Remoting.UserData user)
        {
            if (!this.SharingEnabled)
                return EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission.None;

            return EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission.None;
        }

        public EvbeDex.ZallaLio.Remoting.UserData GetOwner()
        {
            if (!this.SharingEnabled)
                return null;

            return null;
        }

        public EvbeDex.ZallaLio.Remoting.UserData GetCreator()
        {
            if (!this.SharingEnabled)
                return null;

            return null;
        }

        /// <summary>
        /// Reports true whenever sharing is enabled, without storing the group or permission
        /// anywhere in this class.
        /// </summary>
        public bool Share(EvbeDex.ZallaLio.Remoting.UserGroup group, EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission type)
        {
            if (!this.SharingEnabled)
                return false;

            return true;
        }

        public bool Share(EvbeDex.ZallaLio.Remoting.UserData user, EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission type)
        {
            if (!this.SharingEnabled)
                return false;

            return true;
        }

        public bool Shared
        {
            get
            {
                // This check has to come first, because GetPeopleSharedWith returns null when
                // sharing is disabled and the foreach below would throw on a null array.
                if (!this.SharingEnabled)
                    return false;
                bool shared = false;

                //if there are any permissions other than "None" - this task is shared...
                EvbeDex.ZallaLio.Remoting.Sharing.SharedWith[] whom = this.GetPeopleSharedWith();
                foreach (EvbeDex.ZallaLio.Remoting.Sharing.SharedWith person in whom)
                {
                    if (person.Permission != EvbeDex.ZallaLio.Remoting.Sharing.SharingPermission.None)
                    {
                        shared = true;
                        break;
                    }
                }
                return shared;
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when sharing is disabled, so callers must tell
        /// the two cases apart.
        /// </summary>
        public EvbeDex.ZallaLio.Remoting.Sharing.SharedWith[] GetPeopleSharedWith()
        {
            if (!this.SharingEnabled)
                return null;

            EvbeDex.ZallaLio.Remoting.Sharing.SharedWith[] whom = new EvbeDex.ZallaLio.Remoting.Sharing.SharedWith[0];
            return whom;
        }

        /// <summary>
        /// Returns at once without changing any state, whatever share is passed in.
        /// </summary>
        public void RemoveShare(EvbeDex.ZallaLio.Remoting.Sharing.SharedWith share)
        {
            return;
        }

        #endregion //Sharing
    }
}

using System;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;

namespace QualeLio.HelperClasses.Sharing
{
    /// <summary>
    /// Hosts a calendar as a sharable object
    /// </summary>
    [Serializable()]
    public class SCalendar : CalendarData, IShareable
    {
        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="sharingEnabled">True if sharing is enabled, false otherwise</param>
        public SCalendar(bool sharingEnabled)
        {
        }

        /// <summary>
        /// Determines what permission level a certain group has on this calendar
        /// </summary>
        /// <param name="group">UserGroup to check</param>
        /// <returns>The calendar's sharing permission level for the group</returns>
        public SharingPermission GetSharingPermission(UserGroup group)
        {
            // Both paths return None, so no group ever gets a permission from this calendar.
            if (!this.SharingEnabled)
                return SharingPermission.None;
            return SharingPermission.None;
        }

        /// <summary>
        /// Determines what permission level a certain user has on this calendar
        /// </summary>
        /// <param name="user">UserData for the user</param>
        /// <returns>The calendar's sharing permission level for the user</returns>
        SharingPermission IShareable.GetSharingPermission(UserData user)
        {
            // Both paths return None, so no user ever gets a permission from this calendar.
            if (!this.SharingEnabled)
                return SharingPermission.None;
            return SharingPermission.None;
        }

        /// <summary>
        /// Gets the owner of the calendar
        /// </summary>
        /// <returns>UserData object of the calendar owner</returns>
        public UserData GetOwner()
        {
            // Returns null whether or not sharing is enabled, so callers must handle a missing
            // owner.
            if (!this.SharingEnabled)
                return null;
            return null;
        }

        /// <summary>
        /// Retrieves the original creator of this calendar
        /// </summary>
        /// <returns>UserData of the user that created this calendar</returns>
        public UserData GetCreator()
        {
            // Returns null whether or not sharing is enabled, so callers must handle a missing
            // creator.
            if (!this.SharingEnabled)
                return null;
            return null;
        }

        /// <summary>
        /// Shares the calendar to a group
        /// </summary>
        /// <param name="group">UserGroup to share the calendar with</param>
        /// <param name="type">SharingPermission type to give to the UserGroup</param>
        /// <returns>True if successful</returns>
        public bool Share(UserGroup group, SharingPermission type)
        {
            // Returns false only when sharing is disabled. Otherwise it reports success without
            // recording anything here.
            if (!this.SharingEnabled)
                return false;
            return true;
        }

        /// <summary>
        /// Shares the calendar to a user
        /// </summary>
        /// <param name="user">UserData object of the user to share the calendar with</param>
        /// <param name="type">SharingPermission type to give to the user</param>
        /// <returns>True if successful</returns>
        public bool Share(UserData user, SharingPermission type)
        {
            if (!this.SharingEnabled)
                return false;
            return true;
        }

        /// <summary>
        /// Determines if this calendar is shared
        /// </summary>
        public bool Shared
        {
            get
            {
                // This guard is required. GetPeopleSharedWith returns null when sharing is
                // disabled, and a foreach over null would throw.
                if (!this.SharingEnabled)
                    return false;

                bool isShared = false;
                // Stops at the first share whose permission is not None. An empty list yields
                // false.
                foreach (SharedWith share in this.GetPeopleSharedWith())
                {
                    if (share.Permission != SharingPermission.None)
                    {
                        isShared = true;
                        break;
                    }
                }
                return isShared;
            }
        }

        /// <summary>
        /// Retrieves a list of people that this calendar is shared with
        /// </summary>
        /// <returns>Array of SharedWith objects for each person this calendar is shared to</returns>
        public SharedWith[] GetPeopleSharedWith()
        {
            // Returns null, not an empty array, when sharing is disabled, so callers must check
            // for null before iterating.
            if (!this.SharingEnabled)
                return null;
            return new SharedWith[] { };
        }

        /// <summary>
        /// Removes a share of the calendar
        /// </summary>
        /// <param name="share">SharedWith object of the user/group to remove the share from</param>
        public void RemoveShare(SharedWith share)
        {
        }
    }
}

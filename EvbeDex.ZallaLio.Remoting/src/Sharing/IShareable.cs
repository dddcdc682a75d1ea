using EvbeDex.ZallaLio.Remoting;
using EvbeDex.ZallaLio.Remoting.Sharing;


namespace EvbeDex.ZallaLio.Remoting.Sharing
{
    /// <summary>
    /// Interface implemented by all shareable objects
    /// </summary>
    public interface IShareable
    {
        /// <summary>
        /// Gets the value indicating if the object is being shared
        /// </summary>
        bool Shared
        {
            // Read-only. Callers can test whether the object is shared, but sharing is changed
            // only through Share and RemoveShare.
            get;
        }

        /// <summary>
        /// Gets the user that owns this folder
        /// </summary>
        UserData GetOwner();

        /// <summary>
        /// Gets the user that created this folder
        /// </summary>
        UserData GetCreator();

        /// <summary>
        /// Share this object with a user
        /// </summary>
        /// <param name="user">The user to share with</param>
        /// <param name="type">The type of permission to give the user</param>
        bool Share(UserData user, SharingPermission type);

        /// <summary>
        /// Share the object with a group
        /// </summary>
        /// <param name="group">The group to share with</param>
        /// <param name="type">The type of sharing permission</param>
        bool Share(UserGroup group, SharingPermission type);

        /// <summary>
        /// Gets the user's permission to this folder
        /// </summary>
        SharingPermission GetSharingPermission(UserData user);

        /// <summary>
        /// Gets the group's permission to this folder
        /// </summary>
        SharingPermission GetSharingPermission(UserGroup group);

        /// <summary>
        /// A comprehensive list of all users and groups and their permissions to this folder
        /// </summary>
        SharedWith[] GetPeopleSharedWith();

        /// <summary>
        /// Removes sharing access for an object
        /// </summary>
        /// <param name="share">The share information to remove</param> 
        void RemoveShare(SharedWith share);
    }
}

/*
 * Describes one share grant: the id of the user or group it is granted to, the SharingPermission
 * granted, and a flag that tells whether the id names a group. All three values are set only in
 * the constructor and are exposed as read-only properties.
 */
namespace EvbeDex.ZallaLio.MailStore.Sharing
{

    public class Share
    {

        #region Data Members

        private bool m_isGroup = false;
        private string m_id = "";
        private SharingPermission m_permission;

        #endregion

        #region Constructors

        public Share(string id, bool isGroup, SharingPermission permission)
        {
            m_id = id;
            m_permission = permission;
            m_isGroup = isGroup;
        }

        #endregion

        #region Properties

        public string ID
        {
            get { return m_id; }
        }

        public SharingPermission Permission
        {
            get { return m_permission; }
        }

        public bool IsShareuserUserGroup
        {
            get { return m_isGroup; }
        }

        #endregion

    }

}

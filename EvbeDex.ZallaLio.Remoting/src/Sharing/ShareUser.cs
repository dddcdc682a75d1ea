/*
 * Serializable pairing of an access level with either a single user or a user group. Each
 * constructor sets only one of the two, so the other stays null, and the kind of grantee is found
 * by checking which of User and Group is set.
 */
namespace EvbeDex.ZallaLio.Remoting.Sharing {
    using System;

    [Serializable]
    public class ShareUser {
        private UserData m_user;
        private UserGroup m_group;
        private ShareAccess m_access;

        public ShareUser(UserData user, ShareAccess access) {
            this.m_user = user;
            this.m_access = access;
        }

        public ShareUser(UserGroup group, ShareAccess access) {
            this.m_group = group;
            this.m_access = access;
        }

        public ShareAccess Access {
            get {
                return this.m_access;
            }
        }

        public UserData User {
            get {
                return this.m_user;
            }
        }

        public UserGroup Group {
            get {
                return this.m_group;
            }
        }
    }
}

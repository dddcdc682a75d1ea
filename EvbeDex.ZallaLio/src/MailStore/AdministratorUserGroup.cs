/*
 * A built-in, protected group whose membership comes from the caller's domain-admin flag, not from
 * a stored user list. Its name, type and protection are fixed, and its user list always reads as
 * empty and ignores assignment.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
    public class AdministratorUserGroup : UserGroup
    {
        #region implementation
        /// <summary>
        /// Default identifier; the string constructor replaces it, and Guid returns whichever value
        /// is set.
        /// </summary>
        private string guid = "C89522D68F9745FBBA8C147750C7803D";
        public AdministratorUserGroup() { }
        public AdministratorUserGroup(string guid)
        {
            this.guid = guid;
        }
        #endregion

        #region Overriden properties

        public override string Guid
        {
            get { return this.guid; }
        }

        public override string Name
        {
            get { return "AdministratorGroup"; }
            set { }
        }
        public override UserGroupType Type
        {
            get { return UserGroupType.Administrator; }
        }
        public override bool IsProtected
        {
            get { return true; }
        }
        public override string[] UserNames
        {
            get
            {
                return new string[0];
            }
            set { }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Ignores userName: a user is a member exactly when the isDomainAdmin flag passed in is
        /// true.
        /// </summary>
        public override bool Contains(string userName, bool isDomainAdmin)
        {
            return isDomainAdmin;
        }
        #endregion
    }
}

/*
 * A built-in, protected group that every user belongs to, so Contains answers true whatever is
 * passed. Name and type are fixed, and the Name and UserNames setters discard what they are given.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
    public class EveryoneUserGroup : UserGroup
    {
        #region implementation
        private string guid = "BD3392EC4051474C8C4E0D6E513006FA";
        /// <summary>
        /// Stays the empty array set here, because the UserNames setter discards assignments.
        /// </summary>
        private string[] userNames = new string[0];
        public EveryoneUserGroup() { }
        public EveryoneUserGroup(string guid)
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
            get { return "EveryoneGroup"; }
            set { }
        }
        public override UserGroupType Type
        {
            get { return UserGroupType.Everyone; }
        }
        public override bool IsProtected
        {
            get { return true; }
        }

        public override string[] UserNames
        {
            get { return userNames; }
            set { }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns true for any user name, including null, and for either admin flag.
        /// </summary>
        public override bool Contains(string userName, bool isDomainAdmin)
        {
            return true;
        }
        #endregion
    }
}

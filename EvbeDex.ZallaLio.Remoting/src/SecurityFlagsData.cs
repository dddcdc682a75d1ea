/*
 * Serializable permission flags for an account, with value equality over only the two admin flags.
 * IsDisabled, AuthenticatingWindowsDomain and AuthType play no part in Equals, == or GetHashCode,
 * so a disabled account compares equal to the matching preset. Three static presets cover the
 * combinations the code names.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class SecurityFlagsData {
        private bool isDomainAdmin = false;
        private bool isSystemAdmin = false;
        public bool IsDisabled = false;
        public string AuthenticatingWindowsDomain = "";
        /// <summary>
        /// Neither constructor sets it, so it holds the enum's 0 value until assigned.
        /// </summary>
        public AuthenticationType AuthType;

        public bool IsDomainAdmin {
            get { return isDomainAdmin; }
            set { isDomainAdmin = value; }
        }

        public bool IsSystemAdmin {
            get { return isSystemAdmin; }
            set { isSystemAdmin = value; }
        }

        public SecurityFlagsData() {
        }
        /// <summary>
        /// Takes system admin first and domain admin second, the reverse of the field order above.
        /// </summary>
        public SecurityFlagsData(bool isSystemAdmin, bool isDomainAdmin) {
            this.isSystemAdmin = isSystemAdmin;
            this.isDomainAdmin = isDomainAdmin;
        }

        public override bool Equals(object obj) {
            // Any object that is not a SecurityFlagsData, and null, returns false.
            SecurityFlagsData testObj = obj as SecurityFlagsData;
            if (testObj == (SecurityFlagsData)null) {
                return false;
            }
            if (testObj.isDomainAdmin == isDomainAdmin &&
            testObj.isSystemAdmin == isSystemAdmin) {
                return true;
            }
            return false;
        }
        public override int GetHashCode() {
            // Example: domain admin true and system admin false give the key "TrueFalse"; the four
            // flag pairs give four different keys.
            string key = isDomainAdmin.ToString() + isSystemAdmin.ToString();
            return key.GetHashCode();
        }
        /// <summary>
        /// A null operand compared with a non-null one is not equal.
        /// </summary>
        public static bool operator ==(SecurityFlagsData lhs, SecurityFlagsData rhs) {
            if (System.Object.ReferenceEquals(rhs, lhs)) {
                return true;
            }
            if ((System.Object)rhs == null || (System.Object)lhs == null) {
                return false;
            }
            if (lhs.isDomainAdmin == rhs.isDomainAdmin &&
            lhs.isSystemAdmin == rhs.isSystemAdmin) {
                return true;
            }
            return false;
        }
        public static bool operator !=(SecurityFlagsData lhs, SecurityFlagsData rhs) {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Each preset is one shared instance with settable properties, so changing a property on
        /// it changes it for every user of that preset.
        /// </summary>
        public static SecurityFlagsData BasicUser = new SecurityFlagsData(false, false);
        public static SecurityFlagsData BasicDomainAdmin = new SecurityFlagsData(false, true);
        /// <summary>
        /// SystemAdmin leaves IsDomainAdmin false, and no preset sets both flags.
        /// </summary>
        public static SecurityFlagsData SystemAdmin = new SecurityFlagsData(true, false);
    }
}

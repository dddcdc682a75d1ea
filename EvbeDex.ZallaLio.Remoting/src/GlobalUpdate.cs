/*
 * Serializable carrier for one setting change, holding a target field from one of two enums and a
 * value in one of three typed slots. Each constructor fills one field enum and one value slot. The
 * other enum and slots keep their defaults, so a reader has to know from context which enum and
 * which slot apply.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class GlobalUpdate {
        public int intValue = 0;
        public string strValue = "";
        public bool boolValue = false;
        /// <summary>
        /// With these defaults, an unset field reads as ImapPort and an unset userField reads as
        /// AuthType, not as an empty choice.
        /// </summary>
        public GlobalUpdateFieldType field = GlobalUpdateFieldType.ImapPort;
        public GlobalUserUpdateFieldType userField = GlobalUserUpdateFieldType.AuthType;

        public GlobalUpdate() {
        }

        public GlobalUpdate(GlobalUserUpdateFieldType fieldType, int val) {
            this.userField = fieldType;
            this.intValue = val;
        }

        public GlobalUpdate(GlobalUserUpdateFieldType fieldType, string val) {
            this.userField = fieldType;
            this.strValue = val;
        }

        public GlobalUpdate(GlobalUserUpdateFieldType fieldType, bool val) {
            this.userField = fieldType;
            this.boolValue = val;
        }

        public GlobalUpdate(GlobalUpdateFieldType fieldType, int val) {
            this.field = fieldType;
            this.intValue = val;
        }

        public GlobalUpdate(GlobalUpdateFieldType fieldType, string val) {
            this.field = fieldType;
            this.strValue = val;
        }

        public GlobalUpdate(GlobalUpdateFieldType fieldType, bool val) {
            this.field = fieldType;
            this.boolValue = val;
        }
    }
}

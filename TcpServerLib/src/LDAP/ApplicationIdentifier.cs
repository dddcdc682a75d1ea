/*
 * Splits one BER identifier octet into its class (top two bits), encoding (bit 5) and application
 * tag (low five bits), or packs those three values back into one octet. Both constructors fill all
 * four fields, and the object doesn't change after that.
 */
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP
{
    internal class ApplicationIdentifier
    {
        private byte _byte;
        private Class _class;
        private Encoding _encoding;
        private LdapApplication _app;

        public ApplicationIdentifier(byte @byte)
        {
            _byte = @byte;
            _class = (Class)((@byte >> 6) & 0x3);
            _encoding = (Encoding)((@byte >> 5) & 0x1);
            _app = (LdapApplication) (@byte & 0x1F);
        }

        public ApplicationIdentifier(Class @class, Encoding encoding, LdapApplication application)
        {
            // The parts are added rather than OR-ed, so the application value must stay below 32
            // or it carries into the encoding and class bits. For example, class 1, encoding 1 and
            // application 1 give 64 + 32 + 1 = 97.
            _byte = (byte)(((int)@class << 6) + ((int)encoding << 5) + (int)application);
            _class = @class;
            _encoding = encoding;
            _app = application;
        }

        public byte Byte { get { return _byte; } }

        public Class BerClass { get { return _class; } }

        public Encoding BerEncoding { get { return _encoding; } }

        public LdapApplication Application { get { return _app; } }
    }
}

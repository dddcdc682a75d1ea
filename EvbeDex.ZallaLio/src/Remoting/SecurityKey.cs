using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// This class contains all the information needed by a client application to
    /// gain network access to a ZallaLio server.
    /// </summary>
    /// <remarks>
    /// This class is sent to a ZallaLio server from a client application as the
    /// first RPC method call. After this call the server can verify that the
    /// client application has access.
    /// </remarks>
    public class SecurityKey
    {
        private string key = "";
        private string encryptedKey = "";
        private string sessionStr = "";

        private DateTime timeOut = System.DateTime.Now.AddMinutes(20);

        /// <summary>
        /// The account that logged in with this key (set by Mail.Login); null until a login succeeds.
        /// </summary>
        public UserData User;

        /// <summary>
        /// The unencrypted authentication key.
        /// </summary>
        /// <remarks>
        /// Cleartext key sent to a ZallaLio server by a client application for the
        /// server to authenticate the client application has access.
        /// </remarks>
        public string Key
        {
            get
            {
                return key;
            }

        }

        /// <summary>
        /// Authentication key unique to the current session.
        /// </summary>
        /// <remarks>
        /// Cleartext key sent to a ZallaLio server by a client application for the
        /// server to authenticate the client application has access.
        /// </remarks>
        public string SessionStr
        {
            get
            {
                return sessionStr;
            }

        }

        /// <summary>
        /// The encrypted authentication key
        /// </summary>
        /// <remarks>
        /// Encoded key sent to a ZallaLio server by a client application for the
        /// server to authenticate the client application has access.
        /// </remarks>
        public string EncryptedKey
        {
            get
            {
                if (encryptedKey.Length == 0)
                    encryptedKey = Encrypt(key);

                return encryptedKey;
            }
        }

        public DateTime TimeOut
        {
            get
            {
                return timeOut;
            }
        }

        public bool TimedOut
        {
            get
            {
                if (timeOut < System.DateTime.Now)
                    return true;

                timeOut = System.DateTime.Now.AddMinutes(20);
                return false;
            }
        }

        /// <summary>
        /// Constructs one instance of a SecurityKey object with a new random key.
        /// </summary>
        public SecurityKey()
        {
            byte[] buff = new byte[20];
            RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider();
            rand.GetBytes(buff);
            key = "";
            for (int x = 0; x < 20; x++)
            {
                if (buff[x] != 0)
                    key += (char)buff[x];
            }
            encryptedKey = Encrypt(key);

            rand.GetBytes(buff);
            sessionStr = "";
            for (int x = 0; x < 20; x++)
            {
                if (buff[x] != 0)
                    sessionStr += (char)buff[x];
            }

        }

        /// <summary>
        /// Constructs one instance of a SecurityKey object from an existing
        /// encrypted key.
        /// </summary>
        /// <remarks>
        /// This method is used by a ZallaLio server when a client sends an
        /// encrypted authentication key in the first RPC method.
        /// </remarks>
        /// <param name="encryptedKey">Encrypted key received from client application.</param>
        public SecurityKey(string encryptedKey)
        {
            this.encryptedKey = encryptedKey;
            key = Decrypt(encryptedKey);
        }
        public override int GetHashCode()
        {
            return EncryptedKey.GetHashCode();
        }

        private string Decrypt(string encryptStr)
        {
            byte[] bytes = Convert.FromBase64String(encryptStr);
            string result = "";
            foreach (byte b in bytes)
                result += (char)b;

            return result;
        }
        private string Encrypt(string str)
        {
            char[] chars = str.ToCharArray();
            byte[] bytes = new byte[chars.Length];
            for (int x = 0; x < chars.Length; x++)
                bytes[x] = (byte)chars[x];

            return Convert.ToBase64String(bytes);
        }

        public static object lockObj = new object();

        public static int GetHashCode(string encryptedKey)
        {
            return encryptedKey.GetHashCode();
        }
    }//End class
}//End namespace

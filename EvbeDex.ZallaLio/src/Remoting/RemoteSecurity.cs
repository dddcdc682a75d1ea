using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The security keys handed to remoting clients: a key is made by InitializeSession, checked by its
    /// encrypted form at login, and its session string is then checked on every call. A key unused for
    /// 20 minutes (SecurityKey.TimedOut) is no longer valid.
    /// </summary>
    public static class RemoteSecurity
    {
        private static Dictionary<string, SecurityKey> keys = new Dictionary<string, SecurityKey>();
        private static Dictionary<string, SecurityKey> sessions = new Dictionary<string, SecurityKey>();

        public static SecurityKey GetNewKey()
        {
            SecurityKey sk = new SecurityKey();
            lock (SecurityKey.lockObj)
            {
                RemoveTimedOut();
                keys[sk.EncryptedKey] = sk;
                sessions[sk.SessionStr] = sk;
            }
            return sk;
        }

        public static SecurityKey GetKey(string encryptedKey)
        {
            lock (SecurityKey.lockObj)
            {
                SecurityKey sk;
                keys.TryGetValue(encryptedKey ?? "", out sk);
                return sk;
            }
        }

        public static bool IsValid(string encryptedKey)
        {
            lock (SecurityKey.lockObj)
            {
                SecurityKey sk;
                return keys.TryGetValue(encryptedKey ?? "", out sk) && !sk.TimedOut;
            }
        }

        public static bool IsSessionValid(string sessionStr)
        {
            lock (SecurityKey.lockObj)
            {
                SecurityKey sk;
                return sessions.TryGetValue(sessionStr ?? "", out sk) && !sk.TimedOut;
            }
        }

        public static UserData GetSessionUser(string sessionStr)
        {
            lock (SecurityKey.lockObj)
            {
                SecurityKey sk;
                return sessions.TryGetValue(sessionStr ?? "", out sk) ? sk.User : null;
            }
        }

        private static void RemoveTimedOut()
        {
            List<SecurityKey> old = new List<SecurityKey>();
            foreach (SecurityKey sk in keys.Values)
                if (sk.TimeOut < DateTime.Now)
                    old.Add(sk);
            foreach (SecurityKey sk in old)
            {
                keys.Remove(sk.EncryptedKey);
                sessions.Remove(sk.SessionStr);
            }
        }
    }
}

using System;
using System.Security.Principal;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Account names of well-known SIDs in the machine's language (the IPC channel's authorized group).
    /// </summary>
    public static class LocalizedGroupNames
    {
        /// <summary>
        /// The account name of the SID; where the system cannot translate it (no Windows accounts),
        /// the SID string itself.
        /// </summary>
        public static string GetUserName(string sid)
        {
            try
            {
                return new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value;
            }
            catch
            {
                return sid;
            }
        }
    }
}

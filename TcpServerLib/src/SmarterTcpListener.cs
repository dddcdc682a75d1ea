/*
 * Wraps TcpListener so that Pending starts listening on demand. If Start or the base Pending
 * throws, it reports no pending connection and waits one minute before trying Start again.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace TcpServerLib
{
    public class SmarterTcpListener : TcpListener
    {
        bool IsActive;
        /// <summary>
        /// Set a minute in the past so the first Pending call starts at once.
        /// </summary>
        DateTime RecoveryTime = DateTime.Now.AddMinutes(-1);
        public SmarterTcpListener(IPEndPoint ipEP)
            : base(ipEP)
        {
        }
        public bool Pending()
        {
            DateTime CurrTime = DateTime.Now;
            try
            {
                if (IsActive)
                    return base.Pending();
                else if (CurrTime > RecoveryTime)
                {
                    IsActive = true;
                    Start();
                }
            }
            catch
            {
                IsActive = false;
                RecoveryTime = CurrTime.AddMinutes(1);
            }
            return false;
        }
    }
}

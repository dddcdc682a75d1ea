/*
 * Declares a callback type that receives one piece of log text.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace EvbeDex.ZallaLio.DomainKeys
{
    public delegate void PemLogDelegate(string logText);
}

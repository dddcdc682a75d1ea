using System.Net.Sockets;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    /// <summary>
    /// The result of running a check against a message.
    /// </summary>
    public class ClamDResult
    {
        public bool checkSucceeded;
        public bool virus;
        public bool errored;
        public string resultText = "";
        public string virusName = "";
        public string errorText = "";
    }
}

/*
 * Holds the outcome of one spam check: whether it ran, the verdict with score and threshold, the
 * server, the failed checks and any error.
 */
namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    public class SpamAssassinResult
    {
        public bool checkSucceeded = false;

        public bool isSpam = false;
        public float score = 0;
        public float threshold = 0;
        public string resultText = "";
        public string server = "";

        public string[] failedChecks = new string[] { };

        public string errorText = "";
        public bool errored = false;
    }
}

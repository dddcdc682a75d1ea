/*
 * Filter conditions with explicit, gapless values from 0 to 28, so the zero default is
 * FromAddress; members are grouped by what they inspect, from sender and words through recipients,
 * attachments, priority, size and date.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterFieldType2
    {
        FromAddress = 0,
        FromDomain = 1,
        FromTrustedSender = 2,
        WordsInSubject = 3,
        WordsInBody = 4,
        WordsInSubjectOrBody = 5,
        WordsInFrom = 6,
        WordsInTo = 7,
        WordsInHeaders = 8,
        WordsInMessage = 9,
        ToAddress = 10,
        ToDomain = 11,
        ToMe = 12,
        MyNameInTo = 13,
        MyNameNotInTo = 14,
        MyNameInToOrCC = 15,
        /// <summary>
        /// The four attachment conditions take 16 through 19.
        /// </summary>
        AttHas = 16,
        AttFilename = 17,
        AttExtension = 18,
        AttSize = 19,
        /// <summary>
        /// The three priority conditions take 20 to 22.
        /// </summary>
        PriorityHigh = 20,
        PriorityNormal = 21,
        PriorityLow = 22,
        AutomatedMessage = 23,
        MessageSizeOver = 24,
        MessageSizeUnder = 25,
        DateRange = 26,
        SendingServerIP = 27,
        SpamWeight = 28
    }
}

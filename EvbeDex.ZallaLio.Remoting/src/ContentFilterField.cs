/*
 * Message fields a filter can test, with explicit values 0 to 7; Subject is the default.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterField
    {
        Subject = 0,
        FromAddress = 1,
        BodyText = 2,
        ToAddress = 3,
        Sender = 4,
        HeaderText = 5,
        SendingServerIP = 6,
        SpamWeight = 7
    }
}

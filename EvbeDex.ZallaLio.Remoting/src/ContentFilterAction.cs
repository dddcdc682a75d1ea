/*
 * Filter actions pinned to explicit values 0 to 3, so reordering keeps the numbers.
 */
namespace EvbeDex.ZallaLio.Remoting
{
    public enum ContentFilterAction
    {
        DeleteMessage = 0,
        ForwardMessage = 1,
        BounceMessageToSender = 2,
        MoveToFolder = 3
    }
}

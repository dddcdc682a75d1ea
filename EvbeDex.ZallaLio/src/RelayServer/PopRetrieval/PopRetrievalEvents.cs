/*
 * Callback signatures a POP retrieval run uses to report errors, finished mailbox sessions and log
 * text.
 */
namespace EvbeDex.ZallaLio.RelayServer.PopRetrieval
{
public delegate void PopRetrievalErrorDelegate(string errorText, string stackTrace);
public delegate void PopRetrievalSessionCompletedDelegate(string emailAddress);
public delegate void PopRetrievalSessionLogDelegate(string logText);
}

/*
 * Contract for a unit of spool work that processes its message on request.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
public interface ISpoolMessageWorkSession
{
void ProcessMessage();
}
}

using System;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// The service's own calls into its remoting objects (the email report queries): a Mail and a
    /// Servers object in process, and a pass string, made anew at each start and never sent to a
    /// client, that Mail and Servers accept in place of a session.
    /// </summary>
    public static class RemoteWrapper
    {
        public static readonly string passStr = Guid.NewGuid().ToString("N");
        public static Mail remMail = new Mail();
        public static Servers remServers = new Servers();
    }
}

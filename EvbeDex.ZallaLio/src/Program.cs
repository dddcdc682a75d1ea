using System;
using System.Threading;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// The service's start: MailServer's static constructor loads the store from the data folder
    /// (ZALLALIO_DATA, else "Service" beside the program) and starts remoting and the servers the
    /// settings ask for. It runs until Ctrl+C or the end of its standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            MailServer.DoNothing();

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
            Thread input = new Thread(delegate() { while (Console.In.ReadLine() != null) { } stop.Set(); });
            input.IsBackground = true;
            input.Start();
            stop.WaitOne();

            MailServer.Shutdown();
        }
    }
}

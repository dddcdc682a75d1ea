/*
 * Runs a configured command line against a spooled message as a separate process on its own
 * thread. StartRunThread starts Run at most once per message by checking the message's
 * ProcessingThread. Run splits the command line through SeperateParts into an existing executable
 * file and its arguments, and puts the message file path in place of %filepath. It then starts the
 * process and waits, killing it after spoolExecutableTimeOut milliseconds when that value is
 * non-zero. Listeners learn of progress through logEvent, of exceptions through errorEvent and of
 * the end through completionEvent.
 */
namespace EvbeDex.ZallaLio.RelayServer
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using EvbeDex.Common;
    using EvbeDex.ZallaLio.MailStore;
    using EvbeDex.ZallaLio.Mime;

    /// <summary>
    /// Executes a command line as a separate process, not using a shell
    /// </summary>
    public class SpoolExecutable
    {
        //FIELDS
        private string commandLine = "";

        //HASHTABLES
        //holds cached splits of commandline exe and arguements
        public static Hashtable processPartsHT = new Hashtable();
        //SETTINGS
        public static int spoolExecutableTimeOut = 0; //0 means endless
        //if true the exec window is visible
        public static bool visible = false;

        //EVENTS ******************************************

        public event SpoolExeCompletionDelegate completionEvent;
        /// <summary>
        /// Receives any exception thrown while parsing, starting or waiting; completionEvent is
        /// still raised afterwards.
        /// </summary>
        public event SpoolExeErrorDelegate errorEvent;
        public event SpoolExeLogDelegate logEvent;
        private SpoolMessage spoolMessage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <param name="commandLine"></param>
        public SpoolExecutable(SpoolMessage spoolMessage, string commandLine)
        {
            this.spoolMessage = spoolMessage;
            this.commandLine = commandLine;
        }

        /// <summary>
        /// Spawns a thread to run the command line executable
        /// </summary>
        public void StartRunThread()
        {
            try
            {
                // A message that already has a processing thread is left alone, so a second call
                // does not launch the command twice. Exceptions while starting the thread are
                // swallowed.
                if (spoolMessage.ProcessingThread != null)
                {
                    return;
                }
                spoolMessage.ProcessingThread = new Thread(new ThreadStart(this.Run));
                spoolMessage.ProcessingThread.Start();
            }
            catch { }
        }

        /// <summary>
        /// Runs a preformatted command line as a forked process
        /// </summary>
        public void Run()  //first existing file is determined as the command path to execute
        {
            try
            {
                string processPart = string.Empty;
                string argPart = string.Empty;
                // When no prefix of the command line names an existing file, only a log message is
                // raised. The finally block still reports completion.
                if (!SeperateParts(commandLine, out processPart, out argPart))
                {
                    if (this.logEvent != null)
                    {
                        this.logEvent(spoolMessage, string.Format("Unable to parse Command Line Path: {0}", commandLine));
                    }
                    return;
                }
                // The token is found case-insensitively, then the exact text found is replaced,
                // along with any other copy in that same casing. E.g. "-in %FilePath" becomes "-in
                // " followed by the message file path.
                int posOfMsgToken = argPart.ToLowerInvariant().IndexOf("%filepath");
                if (posOfMsgToken != -1)
                {
                    argPart = argPart.Replace(argPart.Substring(posOfMsgToken, "%filepath".Length), spoolMessage.MessageFilePath);
                }
                ProcessStartInfo psi = new ProcessStartInfo(processPart, argPart);
                if (!visible)
                {
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                }
                if (this.logEvent != null)
                {
                    this.logEvent(spoolMessage, string.Format("Launching '{0}' command line exe.", processPart));
                }
                Process p = Process.Start(psi);
                // The timeout is in milliseconds, as WaitForExit takes it; 0 waits until the
                // process exits by itself.
                if (spoolExecutableTimeOut == 0)
                {
                    p.WaitForExit();
                }
                else
                {
                    if (!p.WaitForExit(spoolExecutableTimeOut))
                    {
                        if (this.logEvent != null)
                        {
                            this.logEvent(spoolMessage, "Command line exe timed out.  Killing the process.");
                        }
                        p.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                if (this.errorEvent != null)
                {
                    this.errorEvent(spoolMessage, e);
                }
            }
            finally
            {
                // Runs on every path, including the parse-failure return, so an attached
                // completionEvent fires once per Run.
                if (this.logEvent != null)
                {
                    this.logEvent(spoolMessage, "Command line exe finished.");
                }
                if (this.completionEvent != null)
                {
                    this.completionEvent(spoolMessage);
                }
            }
        }

        /// <summary>
        /// returns true if seperation was possible, uses cache
        /// </summary>
        /// <param name="commandLine"></param>
        /// <param name="processPart"></param>
        /// <param name="argPart"></param>
        /// <returns></returns>
        private bool SeperateParts(string commandLine, out string processPart, out string argPart)
        {
            processPart = string.Empty;
            argPart = string.Empty;

            // Results are cached per exact command line in a static table shared by all instances.
            // Only successful splits are stored, so a failing line is parsed again each time.
            object cacheItem = processPartsHT[commandLine];
            if (cacheItem == null)
            {
                // Words are joined back one at a time until the joined text is an existing file.
                // E.g. "c:\program files\foo my cmd" tries "c:\program", then "c:\program
                // files\foo"; if that file exists, argPart becomes "my cmd". Empty words from
                // repeated spaces vanish through Trim, so "a  b" in the arguments becomes "a b".
                string[] allParts = commandLine.Trim().Split(' ');
                bool seperationSuccess = false;
                bool haveProcessParts = false;
                foreach (string part in allParts)
                {
                    if (!haveProcessParts)
                    {
                        processPart = (processPart + " " + part).Trim();
                        if (File.Exists(processPart))
                        {
                            seperationSuccess = true;
                            haveProcessParts = true;
                        }
                    }
                    else
                    {
                        argPart = (argPart + " " + part).Trim();
                    }
                }
                if (seperationSuccess)
                {
                    processPartsHT[commandLine] = new ProcessParts(processPart, argPart);
                }
                return seperationSuccess;
            }
            else
            {
                if (cacheItem is ProcessParts)
                {
                    ProcessParts cachedProcessParts = cacheItem as ProcessParts;
                    argPart = cachedProcessParts.argPart;
                    processPart = cachedProcessParts.processPart;
                    return true;
                }
                else
                {
                    // Reached only if the table holds something other than a ProcessParts under
                    // this key.
                    return false;
                }
            }
        }
    }
}

/*
 * Sends a stored mail file to a SpamAssassin daemon over TCP and records the score, threshold and
 * spam verdict in the public result object. Check reads the configured server settings and returns
 * an error result if they are missing or disabled. Otherwise it runs ExternalCheck with no lock,
 * or InternalCheck under a lock on the server settings object, depending on
 * SpamAssassinMultithread. Both send a CHECK header and the file, then poll the socket until
 * ProcessResultText reports a finished response or the idle timeout passes. Failures raise an
 * event and count against the server, and static counters track connections across all instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using EvbeDex.ZallaLio.Utilities;
using EvbeDex.ZallaLio.MailStore.Spam1;
using System.Threading;
using EvbeDex.Events;
using System.Globalization;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    /// <summary>
    /// Handles the connection between SmarterMail and the SpamAssassin spam checking skit
    /// </summary>
    public class SpamAssassinClient
    {
        // Private attributes
        private static Mailman _mailman;
        public string msgId;

        private const int SpamAssassinErrorEventId = 10011;

        /// <summary>
        /// The first read calls Mailman.Get() and keeps the instance in the static field, so every
        /// later read by any client returns that cached instance.
        /// </summary>
        private static Mailman mailman
        {
            get
            { 
                if (_mailman == null)
                    _mailman = Mailman.Get();
                return _mailman;
            }
        }

        /// <summary>
        /// Path of the message file. It is read twice per check: once through FileInfo for the
        /// Content-length value and once to stream the bytes.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Static, so shared by every client. It is raised only after a connection is made and the
        /// header is sent, and lowered in the matching finally block, so it counts sockets
        /// currently talking to a server.
        /// </summary>
        private static int activeSpamAssassinConnections = 0;
        /// <summary>
        /// Returns the number of SpamAssassin connections open at the time
        /// </summary>
        public static int ActiveSpamAssassinConnections
        {
            get { return activeSpamAssassinConnections; }
        }
        
        /// <summary>
        /// Raised once per connection that got as far as sending the header, never lowered.
        /// </summary>
        private static int totalSpamAssassinConnections = 0;
        /// <summary>
        /// Returns the number of SpamAssassin connections made since the server was last restarted
        /// </summary>
        public static int TotalSpamAssassinConnections
        {
            get { return totalSpamAssassinConnections; }
        }
        
        /// <summary>
        /// Raised in each check's catch block, so it counts any exception during connect, send or
        /// receive, including ones thrown before a connection existed.
        /// </summary>
        private static int totalSpamAssassinFailedConnections = 0;
        /// <summary>
        /// Returns the number of SpamAssassin connections that failed since the server was last restarted
        /// </summary>
        public static int TotalSpamAssassinFailedConnections
        {
            get { return totalSpamAssassinFailedConnections; }
        }

        /// <summary>
        /// Contains the result from the SpamAssassin check
        /// </summary>
        public SpamAssassinResult result = new SpamAssassinResult();

        /// <summary>
        /// Instantiate a client to use for the SpamAssassin check
        /// </summary>
        /// <param name="filePath"></param>
        public SpamAssassinClient(string filePath)
        {
            this.filePath = filePath;
        }

        public void AddLog(string text)
        {
        }

        /// <summary>
        /// Contacts SpamAssassin to have the message checked
        /// </summary>
        public void Check()
        {
            AddLog("Begin Check()");
            // The settings object is read once per check. The lock and the failure counters below
            // act on this same object, so callers sharing it share its state.
            SpamAssassinVars sav = mailman.settings.spamCheckSpamAssassinServer;

            try
            {
                // if sav is disabled, or null, or in error, default to error
                if (sav == null || !sav.Enabled)
                {
                    // The error result is set before returning, and the finally block below still
                    // runs on this return.
                    result.errored = true;
                    result.errorText = "No Spam Assassin servers available";
                    if (sav== null)
                        AddLog("Server is null.");
                    else
                        AddLog("Chose disabled server: " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort + ". Current Connections: " + sav.current + ". Consecutive failures: " + sav.ConsecutiveFailures);
                    return;
                }
                else
                {
                    AddLog("Chose server: " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort + ". Current Connections: " + sav.current + ". Consecutive failures: " + sav.ConsecutiveFailures);
                    // This counts a server as chosen, even if the check that follows fails.
                    sav.totalConnections++;
                }

                // The IP and port are joined with a colon. ExternalCheck repeats this value in its
                // timing log line.
                result.server = sav.SpamAssassinIP + ":" + sav.SpamAssassinPort;

                // do the check
                if (sav.SpamAssassinMultithread)
                {
                    AddLog("Performing external check");
                    // Multithreaded servers are checked with no lock, so several checks may hit
                    // the same server at once.
                    ExternalCheck(sav);
                }
                else
                {
                    AddLog("Performing internal check, waiting for lock");
                    // Checks of a single-threaded server wait here one at a time, since the lock
                    // is taken on the shared settings object. The locked flag is set only while
                    // the lock is held.
                    lock (sav)
                    {
                        AddLog("Lock acquired.");
                        sav.locked = true;
                        InternalCheck(sav);
                        sav.locked = false;
                    }
                }

                // check succeeded
                if (result.checkSucceeded == true)
                {
                    AddLog("Check succeeded");
                    // Only a parsed, complete response clears the failure streak. Timeouts and
                    // invalid headers leave ConsecutiveFailures as it was.
                    sav.ConsecutiveFailures = 0;
                }
                else
                {
                    AddLog("Check Failed");
                }
            }
            catch
            {
            }
            finally
            {
                
                // This runs on every exit where a server object was read, including the
                // disabled-server return and exceptions swallowed by the empty catch above.
                if (sav != null) sav.current--;
            }
        }

        private void RestartLocalSAServer(SpamAssassinVars sav)
        {
            try
            {
                // its not a local connection, just disable it
                if (sav.SpamAssassinIP != "127.0.0.1")
                {
                    // The early return skips the reset at the end, so a remote server keeps its
                    // failure count while disabled.
                    sav.Enabled = false;
                    sav.downTime = DateTime.UtcNow;
                    return;
                }

                AddLog("Attempting to restart local server");
                Process process = null;
                // Only the first matching process is ended, even if there are several.
                Process[] pStatus = Process.GetProcessesByName("spamd");
                if (pStatus.Length > 0)
                {
                    process = pStatus[0];
                    process.Kill();
                }
            }
            catch(Exception exc)
            {
                string test = exc.Message;
            }

            // This reset is reached on the local path, and also after any exception, so the next
            // failure starts a new streak toward the limit.
            sav.ConsecutiveFailures = 0;
        }

        /// <summary>
        /// Sends the request with no lock held. On failure it disables the server directly once the
        /// limit is reached, rather than going through RestartLocalSAServer.
        /// </summary>
        private void ExternalCheck(SpamAssassinVars sav)
        {
            DateTime startTime = DateTime.UtcNow; // initialize
            StringBuilder header = new StringBuilder();
            FileInfo info = new FileInfo(filePath);

            // Request line followed by a Content-length header and a blank line. The length must
            // match the bytes streamed below, since it is taken from the same file.
            header.Append("CHECK SPAMC/1.2" + "\r\n");
            header.AppendFormat("Content-length: {0}\r\n\r\n", info.Length);

            using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                AddLog("Creating socket: " + sender.GetHashCode());

                // This tracks whether the active counter was raised, so the finally block lowers
                // it only in that case.
                bool created = false;
                try
                {
                    // get the IP and port of the remote address
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(sav.SpamAssassinIP), sav.SpamAssassinPort);

                    AddLog("Connecting to " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort);

                    // connect to the socket and send the message
                    sender.Connect(ep);
                    sender.Send(Encoding.ASCII.GetBytes(header.ToString()));
                    AddLog("Sending data");

                    // Set only after Connect and the header Send both succeed. A failure before
                    // this point leaves the active counter untouched.
                    created = true;
                    Interlocked.Increment(ref activeSpamAssassinConnections);
                    Interlocked.Increment(ref totalSpamAssassinConnections);
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SpamAssassin New Connections");

                    // The file is streamed in chunks of up to 1024 bytes. ReadBytes returns an
                    // empty array at end of file, which ends the loop. An empty file sends only
                    // the header.
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
                    {
                        byte[] buf = reader.ReadBytes(1024);
                        while (buf.Length > 0)
                        {
                            sender.Send(buf);
                            buf = reader.ReadBytes(1024);
                        }

                        // This half-closes the socket: the far side sees the end of the request,
                        // while this side can still receive the reply.
                        sender.Shutdown(SocketShutdown.Send);
                    }

                    AddLog("Data sent");

                    // read the result
                    header = new StringBuilder();
                    // Holds the whole response received so far. It is reparsed in full each time
                    // more bytes arrive.
                    string resultText = "";
                    // Start of the idle window in milliseconds. The timeout measures time since
                    // the last received data, not total time.
                    int start = Environment.TickCount;
                    AddLog("Receiving data");
                    while (true)
                    {
                        if (sender.Available > 0)
                        {
                            // The buffer is sized to whatever is already queued, so each pass
                            // reads everything pending and decodes it as ASCII onto the
                            // accumulated text.
                            byte[] bytes = new byte[sender.Available];
                            sender.Receive(bytes);
                            header.Append(Encoding.ASCII.GetString(bytes));
                            resultText = header.ToString();

                            // A true return means done, either a parsed result or a definite error
                            // already stored in result. A false return means wait for more bytes.
                            if (ProcessResultText(ref resultText) == true)
                                break;

                            // Any new data restarts the idle window. For example, with a 30000 ms
                            // timeout, a server trickling bytes every 10 seconds never times out.
                            start = Environment.TickCount;
                        }
                        else if (Environment.TickCount > start + mailman.settings.spamCheckSpamAssassinCheckTimeout) // check for the timeout
                        {
                            // No data arrived within the timeout since the last chunk. The return
                            // still passes through finally, which closes the socket and lowers the
                            // active counter.
                            AddLog("Connection timed out");
                            result.errorText = "Connection timed out";
                            result.errored = true;
                            return;
                        }
                        else
                        {
                            // sleep so we don't take the whole processor
                            System.Threading.Thread.Sleep(20);
                        }
                    }

                    // Total elapsed time from method entry, including connect and send.
                    AddLog("Spam Assassin (" + result.server + ") took: " + DateTime.UtcNow.Subtract(startTime).ToString());

                    // set the results
                    result.resultText = resultText;
                }
                catch (Exception ex)
                {
                    // Raising the event is wrapped so that a failure here cannot stop the counters
                    // and result updates below.
                    try
                    {
                        List<EventArgument> eventargs201 = new List<EventArgument>();
                        eventargs201.Add(new EventArgumentString("spamassassinip", sav.SpamAssassinIP));
                        eventargs201.Add(new EventArgumentInt("spamassassinport", sav.SpamAssassinPort));
                        eventargs201.Add(new EventArgumentString("spamassassinname", sav.SpamAssassinServerName));
                        eventargs201.Add(new EventArgumentInt("consecutivefailures", sav.ConsecutiveFailures));
                        eventargs201.Add(new EventArgumentString("filename", filePath));
                        // The size is reported in whole kilobytes by integer division, so a
                        // 1536-byte file reports 1 and anything under 1024 bytes reports 0.
                        eventargs201.Add(new EventArgumentInt("filesize", (int)(info.Length/ 1024)));
                        Mailman.Get().eventManager.FireEvent(SpamAssassinErrorEventId, eventargs201);
                    }
                    catch
                    {
                    }
                    AddLog("Exception: " + ex);
                    // Each exception adds to the per-server streak, which only a successful check
                    // in Check clears.
                    sav.ConsecutiveFailures++;

                    // For example, with a limit of 3, the third consecutive exception disables
                    // this server and records downTime. Check then returns the "no servers" error
                    // until something re-enables it.
                    if (sav.ConsecutiveFailures >= mailman.settings.spamCheckSpamAssassinFailuresBeforeRestart)
                    {
                        sav.Enabled = false;
                        sav.downTime = DateTime.UtcNow;
                    }

                    // The full exception text goes into errorText, and the message plus stack
                    // trace replaces resultText.
                    result.errored = true;
                    result.errorText = ex.ToString();
                    result.resultText = ex.Message + "\r\n" + ex.StackTrace;

                    Interlocked.Increment(ref totalSpamAssassinFailedConnections);
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SpamAssassin Failed Connections");
                }
                finally
                {

                    // close the connection
                    try
                    {
                        // Shutdown throws on a socket that never connected, so closing is wrapped
                        // and errors are dropped. The using block disposes the socket either way.
                        AddLog("Closing Socket");
                        if (sender != null)
                        {
                            sender.Shutdown(SocketShutdown.Both);
                            sender.Close();
                        }
                        else
                            AddLog("Socket is null, can't close");
                    }
                    catch
                    {
                    }

                    // Lowers the active counter only if this call raised it.
                    if (created)
                        Interlocked.Decrement(ref activeSpamAssassinConnections);
                }
            }
        }

        /// <summary>
        /// Same protocol as ExternalCheck, but Check runs it inside the lock. On reaching the
        /// failure limit it hands off to RestartLocalSAServer.
        /// </summary>
        private void InternalCheck(SpamAssassinVars sav)
        {
            DateTime startTime = DateTime.UtcNow; // initialize
            StringBuilder header = new StringBuilder();
            FileInfo info = new FileInfo(filePath);

            header.Append("CHECK SPAMC/1.2" + "\r\n");
            header.AppendFormat("Content-length: {0}\r\n\r\n", info.Length);

            // The error is preset so that an exception outside the inner try, such as from the
            // Socket constructor, reaches Check with result already marked as errored.
            result.errored = true;
            result.errorText = "Internal Error";

            bool created = false;
            using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                AddLog("Creating socket: " + sender.GetHashCode());
                try
                {
                    // get the IP and port of the remote address
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(sav.SpamAssassinIP), sav.SpamAssassinPort);

                    AddLog("Connecting to " + sav.SpamAssassinIP + ":" + sav.SpamAssassinPort);

                    // connect to the socket and send the message
                    sender.Connect(ep);
                    sender.Send(Encoding.ASCII.GetBytes(header.ToString()));
                    AddLog("Connected, sending data");
                    created = true;
                    Interlocked.Increment(ref activeSpamAssassinConnections);
                    Interlocked.Increment(ref totalSpamAssassinConnections);
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SpamAssassin New Connections");

                    using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
                    {
                        byte[] buf = reader.ReadBytes(1024);
                        while (buf.Length > 0)
                        {
                            sender.Send(buf);
                            buf = reader.ReadBytes(1024);
                        }

                        sender.Shutdown(SocketShutdown.Send);
                    }

                    AddLog("Data sent");


                    header = new StringBuilder();
                    string resultText = "";
                    int start = Environment.TickCount;
                    // The preset error is cleared once the request is fully sent.
                    // ProcessResultText and the timeout branch may set it again.
                    result.errored = false;
                    AddLog("Receiving data");

                    while (true)
                    {
                        if (sender.Available > 0)
                        {
                            byte[] bytes = new byte[sender.Available];
                            sender.Receive(bytes);
                            header.Append(Encoding.ASCII.GetString(bytes));
                            resultText = header.ToString();
                            
                            if (ProcessResultText(ref resultText) == true)
                                break;

                            start = Environment.TickCount;
                        }
                        else if (Environment.TickCount > start + mailman.settings.spamCheckSpamAssassinCheckTimeout) // check for the timeout
                        {
                            AddLog("Connection timed out");
                            result.errorText = "Connection timed out";
                            result.errored = true;
                            return;
                        }
                        else
                        {
                            // sleep so we don't take the whole processor
                            System.Threading.Thread.Sleep(20);
                        }
                    }

                    AddLog("Spam Assassin took: " + DateTime.UtcNow.Subtract(startTime).ToString());
                    result.resultText = resultText;
                }
                catch (Exception ex)
                {
                    try
                    {
                        List<EventArgument> eventargs201 = new List<EventArgument>();
                        eventargs201.Add(new EventArgumentString("spamassassinip", sav.SpamAssassinIP));
                        eventargs201.Add(new EventArgumentInt("spamassassinport", sav.SpamAssassinPort));
                        eventargs201.Add(new EventArgumentString("spamassassinname", sav.SpamAssassinServerName));
                        eventargs201.Add(new EventArgumentInt("consecutivefailures", sav.ConsecutiveFailures));
                        eventargs201.Add(new EventArgumentString("filename", filePath));
                        eventargs201.Add(new EventArgumentInt("filesize", (int)(info.Length/ 1024)));
                        Mailman.Get().eventManager.FireEvent(SpamAssassinErrorEventId, eventargs201);
                    }
                    catch
                    {
                    }
                    AddLog("Exception: " + ex);
                    sav.ConsecutiveFailures++;

                    // This is where the two paths differ: a local server's spamd process is ended
                    // and the failure count reset, while a remote server is disabled.
                    if (sav.ConsecutiveFailures >= mailman.settings.spamCheckSpamAssassinFailuresBeforeRestart)
                        RestartLocalSAServer(sav);

                    result.errored = true;
                    result.errorText = ex.ToString();
                    result.resultText = ex.Message + "\r\n" + ex.StackTrace;

                    Interlocked.Increment(ref totalSpamAssassinFailedConnections);
                    if (mailman.IsEnterprise)
                        PerfCounterHelper.IncrementCounter("SpamAssassin Failed Connections");
                }
                finally
                {
                    
                    // close the connection
                    try
                    {
                        AddLog("Closing Socket");
                        if (sender != null)
                        {
                            sender.Shutdown(SocketShutdown.Both);
                            sender.Close();
                        }
                        else
                            AddLog("Socket is null, can't close");
                    }
                    catch
                    {
                    }

                    if (created)
                        Interlocked.Decrement(ref activeSpamAssassinConnections);
                }
            }
        }

        /// <summary>
        /// Divides the entire resulttext up into lines, checks the result lines for the correct amount of rows, then 
        /// returns true if the resutls are finished, otherwise will return false.
        /// </summary>
        /// <param name="resultText"></param>
        /// <returns></returns>
        private bool ProcessResultText(ref string resultText)
        {
            // The method reparses the full accumulated response on each call. It returns false to
            // keep waiting, or true once result holds either a verdict or an error. Both check
            // methods break out of their receive loop on true.
            AddLog("Attempting to process result");
            // CRLF is folded to LF so that a single split on '\n' handles both line endings.
            string normalizedText = resultText.Replace("\r\n", "\n");
            string[] resultLines = normalizedText.Split('\n');
            char[] space = new char[1];
            space[0] = ' ';
            
            // If the result lines is not big enough, return false and wait for more data           
            if (resultLines.Length < 2)
            {
                // No newline yet, so the first line may be incomplete. One newline already gives
                // two elements, with an empty second line that the check further down waits on.
                AddLog("Result too short, waiting");
                return false;
            }

            // Make sure we have received a valid spamassassin result
            string responseLine = resultLines[0];
            string[] items = responseLine.Split(' ');
            // A first line such as "SPAMD/1.1 0 EX_OK" splits into three words with "0" second and
            // passes. Any other status code, or fewer than three words, fails.
            bool valid = items.Length > 2 && items[1] == "0";
            if (!valid)
            {
                AddLog("Invalid header: " + responseLine);
                result.errored = true;
                result.errorText = "Invalid header: " + responseLine;
                result.checkSucceeded = false;
                // Returning true here ends the receive loop with an error instead of waiting for
                // more data.
                return true;
            }

            // Get the actual result line and split it into an array
            string sResult = resultLines[1];
            // A second line such as "Spam: True ; 15.0 / 5.0" splits on single spaces into six
            // items. Doubled spaces would add empty items and shift the positions read below.
            items = sResult.Split(space);
            // Fewer than six items means the score line is still partial, so the caller keeps
            // reading.
            if (items.Length < 6)
            {
                AddLog("Result too short, waiting for more data"); 
                result.checkSucceeded = false;
                return false;
            }

            // Parse the 'score=N' and 'threshold=N' items of the result
            try
            {
                // Items 3 and 5 are parsed with the invariant culture, so "15.0" gives score 15
                // and "5.0" gives threshold 5, whatever the server's locale.
                result.score = float.Parse(items[3], CultureInfo.InvariantCulture);
                result.threshold = float.Parse(items[5], CultureInfo.InvariantCulture);
                AddLog("Parsed score. Score=" + result.score + ",Threshold=" + result.threshold);
            }
            catch (Exception ex)
            {
                // A malformed number is final: the method returns true so the loop stops rather
                // than waiting for data that won't fix it.
                AddLog("Exception: " + ex);
                result.errored = true;
                result.errorText = ex.ToString();
                result.checkSucceeded = false;
                return true;
            }

            // Finally, set isSpam and return true
            result.isSpam = result.score > result.threshold;
            // The isSpam test just above uses strict greater-than, so a score of 5.0 against a
            // threshold of 5.0 is not spam, while 15.0 against 5.0 is.
            result.checkSucceeded = true;
            AddLog("Result processing complete");
            // A true return with checkSucceeded set is what lets Check clear the server's failure
            // streak.
            return true;
        }
    }
}

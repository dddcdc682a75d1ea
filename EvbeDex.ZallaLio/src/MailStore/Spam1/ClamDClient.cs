/*
 * Sends a message file to a ClamD scanner over TCP and records the outcome in a ClamDResult.
 * CheckScan sends a SCAN command naming the file path, so the scanner reads the file itself.
 * CheckStream asks for a data port, uploads the file bytes there, then reads the verdict on the
 * first connection. Both poll the socket every 20 ms against a configured timeout and hand the
 * reply to a parser that fills result. Failures fire event 10013, and in CheckScan they also bump
 * a static counter that calls restartDelegate at a configured threshold.
 */
using System.IO;
using System;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using EvbeDex.Events;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    public class ClamDClient
    {
        /// <summary>
        /// Optional hook called by RestartLocalServer; when it is null, a restart only resets the
        /// failure counter.
        /// </summary>
        public static ClamDClient.RestartDelegate restartDelegate = null;
        public delegate void RestartDelegate();

        private static Mailman _mailman = null;
        /// <summary>
        /// Fetched from Mailman.Get() on first use and cached for all instances; every check reads
        /// the scanner address, port, timeout and restart threshold through it.
        /// </summary>
        private static Mailman mailman
        {
            get
            {
                if (_mailman == null)
                {
                    _mailman = Mailman.Get();
                }
                return _mailman;
            }
        }

        /// <summary>
        /// Outcome of the latest check, read by the caller afterwards; each path sets only the
        /// flags it reaches and leaves the rest at their defaults.
        /// </summary>
        public ClamDResult result = new ClamDResult();
        private string filePath;

        /// <summary>
        /// Static, so failures from every instance add up; it is reset to zero after a successful
        /// scan and after each restart.
        /// </summary>
        public static int consecutiveFailures = 0;

        public ClamDClient(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// The counter is zeroed even when no delegate is set, so the threshold must be reached
        /// again before the next restart attempt.
        /// </summary>
        private void RestartLocalServer()
        {
            if (restartDelegate != null)
            {
                restartDelegate();
            }
            consecutiveFailures = 0;
        }

        /// <summary>
        /// Parses a CheckStream reply, taking the verdict from offset 8, which is the length of
        /// "stream: ". "stream: OK" sets checkSucceeded true and virus false, while text matching
        /// neither form leaves result untouched. Every path returns true, and an exception is
        /// stored in result instead of being thrown.
        /// </summary>
        public bool ProcessStreamResultText(ref string resultText)
        {
            try
            {
                int index = resultText.IndexOf("stream: ");
                if (index == -1) return true;

                string checkResult = resultText.Substring(8).Trim();

                if (checkResult.ToUpperInvariant() == "OK")
                {
                    result.checkSucceeded = true;
                    result.virus = false;
                    return true;
                }

                if (checkResult.ToUpperInvariant().EndsWith(" FOUND"))
                {
                    result.checkSucceeded = true;
                    // Only the first space-separated word is kept: "Some.Virus FOUND" gives
                    // virusName "Some.Virus".
                    result.virusName = checkResult.Split(' ')[0];
                    result.virus = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                result.errored = true;
                result.errorText = ex.ToString();
            }

            return true;
        }

        /// <summary>
        /// Parses a CheckScan reply, where the verdict follows the scanned path and starts 6
        /// characters past ".eml: ". "/q/m1.eml: OK" sets checkSucceeded true and virus false.
        /// Every path returns true.
        /// </summary>
        public bool ProcessResultText(ref string resultText)
        {
            try
            {
                int index = resultText.IndexOf(".eml: ");
                if (index == -1) return true;

                string checkResult = resultText.Substring(index + 6).Trim();

                if (checkResult.ToUpperInvariant() == "OK")
                {
                    result.checkSucceeded = true;
                    result.virus = false;
                    return true;
                }

                if (checkResult.ToUpperInvariant().EndsWith(" FOUND"))
                {
                    result.checkSucceeded = true;
                    result.virusName = checkResult.Split(' ')[0];
                    result.virus = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                result.errored = true;
                result.errorText = ex.ToString();
            }

            return true;
        }

        /// <summary>
        /// Sends a newline-terminated ASCII SCAN line holding filePath, so the scanner process
        /// itself must be able to read that path.
        /// </summary>
        public void CheckScan()
        {
            string resultText = "";
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SCAN {0}\n", this.filePath);

            using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                try
                {
                    // IPAddress.Parse needs a literal address in settings; a host name throws and
                    // is handled in the catch as a failure.
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(mailman.settings.spamCheckClamDIP), mailman.settings.spamCheckClamDPort);

                    sock.Connect(endPoint);

                    // Counted as a failure like an exception, but result.errored stays false and
                    // only checkSucceeded is cleared.
                    if (!sock.Connected)
                    {
                        consecutiveFailures++;
                        if (consecutiveFailures >= mailman.settings.spamCheckClamDFailuresBeforeRestart)
                        {
                            RestartLocalServer();
                        }

                        result.checkSucceeded = false;
                        return;
                    }

                    sock.Send(System.Text.Encoding.ASCII.GetBytes(sb.ToString()));
                    sb = new StringBuilder();

                    // TickCount is in milliseconds, and start is reset after each received chunk,
                    // so the timeout limits idle time between reads rather than the whole
                    // exchange.
                    int start = Environment.TickCount;
                    while (sock.Connected)
                    {
                        if (sock.Available > 0)
                        {
                            byte[] ret = new byte[sock.Available];
                            sock.Receive(ret);
                            sb.Append(System.Text.Encoding.ASCII.GetString(ret));
                            resultText = sb.ToString();
                            // ProcessResultText always returns true, so the loop ends after the
                            // first chunk that arrives.
                            if (this.ProcessResultText(ref resultText) || (resultText.Length > 0))
                            {
                                break;
                            }
                            start = Environment.TickCount;
                        }
                        else
                        {
                            // With a 5000 ms timeout and start at 1000, the exception is thrown
                            // once TickCount passes 6000 with nothing available.
                            if (Environment.TickCount > (start + mailman.settings.spamCheckClamDTimeout))
                            {
                                throw new Exception("ClamD connection timed out");
                            }
                            Thread.Sleep(20);
                        }
                    }

                    sock.Close();
                    // Any completed exchange clears the shared failure streak, whatever the
                    // verdict.
                    consecutiveFailures = 0;
                }
                catch (Exception e)
                {
                    try
                    {
                        // Reporting sits in its own try so that a missing file or a failed event
                        // cannot replace the original error, which is still counted and recorded
                        // below.
                        FileInfo fi = new FileInfo(filePath);
                        List<EventArgument> e_args = new List<EventArgument>();
                        e_args.Add(new EvbeDex.Events.EventArgumentString("clamip", mailman.settings.spamCheckClamDIP));
                        e_args.Add(new EvbeDex.Events.EventArgumentInt("clamport", mailman.settings.spamCheckClamDPort));
                        e_args.Add(new EvbeDex.Events.EventArgumentInt("consecutivefailures", consecutiveFailures));
                        e_args.Add(new EvbeDex.Events.EventArgumentString("filename", filePath));
                        // Size in whole kilobytes by integer division: 2500 bytes reports 2.
                        e_args.Add(new EvbeDex.Events.EventArgumentInt("filesize", (int)(fi.Length / 1024)));
                        Mailman.Get().eventManager.FireEvent(10013, e_args);
                    }
                    catch { }

                    consecutiveFailures++;
                    if (consecutiveFailures >= mailman.settings.spamCheckClamDFailuresBeforeRestart)
                    {
                        RestartLocalServer();
                    }

                    result.errored = true;
                    result.errorText = e.ToString();
                }
                finally
                {
                    // Close errors are ignored; the using block disposes the socket again
                    // afterwards.
                    try { if (sock != null) { sock.Close(); } }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Sends the file's bytes rather than its path, so the scanner needs no access to the file.
        /// A STREAM command on the control port returns a data port, the file is sent there, and
        /// the verdict comes back on the control socket.
        /// </summary>
        public void CheckStream()
        {
            StringBuilder sb = new StringBuilder();

            // Set once here and not reset by the port loop, so the connect, the port reply and the
            // upload all count toward the deadline until the first verdict chunk arrives.
            int start = Environment.TickCount;

            using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                string resultText;
                int portNumber = 0;

                try
                {
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(mailman.settings.spamCheckClamDIP), mailman.settings.spamCheckClamDPort);

                    sock.Connect(endPoint);

                    sock.Send(System.Text.Encoding.ASCII.GetBytes("STREAM\n"));

                    while (true)
                    {
                        if (sock.Available > 0)
                        {
                            byte[] ret = new byte[sock.Available];
                            sock.Receive(ret);
                            sb.Append(System.Text.Encoding.ASCII.GetString(ret));
                            resultText = sb.ToString();
                            // Drops the first 5 characters and the last one: for a reply such as
                            // "PORT 1234\n" (10 chars), Substring(5, 4) gives "1234". A remainder
                            // that is not a number makes Int32.Parse throw into the catch.
                            resultText = resultText.Substring(5, resultText.Length - 6);
                            portNumber = Int32.Parse(resultText);
                            break;
                        }
                        else
                        {
                            if (Environment.TickCount > (start + mailman.settings.spamCheckClamDTimeout))
                            {
                                throw new Exception("ClamD connection timed out");
                            }
                            Thread.Sleep(20);
                        }
                    }

                    //Now on their specified port, send the stream
                    using (Socket sock1 = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                    {
                        try
                        {
                            // The data connection uses the same address as the control connection,
                            // with the port taken from the reply.
                            IPEndPoint endPoint1 = new IPEndPoint(IPAddress.Parse(mailman.settings.spamCheckClamDIP), portNumber);
                            sock1.Connect(endPoint1);

                            using (BinaryReader br = new BinaryReader(File.OpenRead(this.filePath)))
                            {
                                // The file goes out in 1024-byte chunks; ReadBytes returns an
                                // empty array at end of file, which ends the loop, and an empty
                                // file sends nothing.
                                byte[] bytesToSend = br.ReadBytes(1024);
                                while (bytesToSend.Length > 0)
                                {
                                    sock1.Send(bytesToSend);
                                    bytesToSend = br.ReadBytes(1024);
                                }
                                // Half-closing the send side marks the end of the data, so the
                                // scanner can finish and reply on the control socket.
                                sock1.Shutdown(SocketShutdown.Send);
                            }
                        }
                        catch { throw; }
                        finally { if (sock1 != null) { sock1.Close(); } }
                    }

                    // A fresh buffer keeps the port reply out of the verdict text.
                    sb = new StringBuilder();
                    while (true)
                    {
                        if (sock.Available > 0)
                        {
                            byte[] ret = new byte[sock.Available];
                            sock.Receive(ret);
                            sb.Append(System.Text.Encoding.ASCII.GetString(ret));
                            resultText = sb.ToString();
                            // ProcessStreamResultText always returns true, so the first received
                            // chunk ends the wait.
                            if (this.ProcessStreamResultText(ref resultText) || (resultText.Length > 0))
                            {
                                break;
                            }
                            start = Environment.TickCount;
                        }
                        else
                        {
                            if (Environment.TickCount > (start + mailman.settings.spamCheckClamDTimeout))
                            {
                                throw new Exception("ClamD connection timed out");
                            }
                            Thread.Sleep(20);
                        }
                    }

                    sock.Close();
                    consecutiveFailures = 0;
                }
                catch (Exception e)
                {
                    // Fires the same event as CheckScan, but this path neither changes
                    // consecutiveFailures nor calls RestartLocalServer.
                    try
                    {
                        FileInfo fi = new FileInfo(this.filePath);
                        List<EventArgument> e_args = new List<EventArgument>();
                        e_args.Add(new EvbeDex.Events.EventArgumentString("clamip", mailman.settings.spamCheckClamDIP));
                        e_args.Add(new EvbeDex.Events.EventArgumentInt("clamport", mailman.settings.spamCheckClamDPort));
                        e_args.Add(new EvbeDex.Events.EventArgumentInt("consecutivefailures", consecutiveFailures));
                        e_args.Add(new EvbeDex.Events.EventArgumentString("filename", filePath));
                        e_args.Add(new EvbeDex.Events.EventArgumentInt("filesize", (int)(fi.Length / 1024)));
                        Mailman.Get().eventManager.FireEvent(10013, e_args);
                    }
                    catch {}

                    result.errored = true;
                    result.errorText = e.ToString();
                }
                finally
                {
                    // Closing here, with the using block disposing again, releases the control
                    // socket on both the success and the failure path.
                    if (sock != null) { sock.Close(); }
                }
            }
        }
    }
}

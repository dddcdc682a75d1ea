/*
 * Runs one POP3 server connection: it greets the client with a challenge, parses each command
 * line, logs in with USER/PASS or APOP, and then serves one mailbox folder's messages by number
 * for listing, retrieval, deletion flags and unique ids. Commands arrive either through the
 * polling loop in StartProcessing, which calls ProcessCommand, or through ProcessAsyncData, which
 * splits a buffer into lines for ProcessAsyncCommand; both dispatch to the same per-command
 * methods. A successful login opens the mailbox through the Mailman singleton, and the message
 * list is then loaded lazily once, so message numbers stay fixed while DELE and RSET only toggle
 * flags and QUIT expunges. The quit flag, the bad-command counter and the two last-activity
 * timestamps are shared state that decide when the session ends, and both teardown paths release
 * the mailbox.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;

using EvbeDex.ZallaLio.Utilities;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.Common;
using TcpServerLib.POP;

namespace TcpServerLib
{
	/// <summary>
	/// Handles a POP session
	/// </summary>
	public class POPSession:TcpSession
	{
		internal POP.ValidateIPHandler validateIPAddressEvent = null;
		internal POP.AuthUserEventHandler authUserEvent = null;
		internal POP.GetMessagesInfoHandler getMessagesListEvent = null;
		internal POP.GetMessageHandler getMailEvent = null;
		internal POP.DeleteMessageHandler deleteMessageEvent = null;
		internal POP.GetTopLinesHandler getTopLinesEvent = null;

		/// <summary>
		/// Hand-off slots for RETRAsyncThread: RETRAsync fills both before starting the thread,
		/// which takes no parameters and reads them from here.
		/// </summary>
		MailMessage asyncTempMessage;
		int asyncMessageNumber;

		/// <summary>
		/// Last activity for the polling loop in StartProcessing; asyncLastCommandTime plays the
		/// same role for CheckAndPerformTimeOut. MessageFeeder refreshes both on every line sent,
		/// so a long transfer counts as activity.
		/// </summary>
		long lastCommandTime;
		int asyncLastCommandTime;

		/// <summary>
		/// Set by USER before PASS and by APOP on success; PASS clears it again after a failed
		/// login so a new USER is accepted.
		/// </summary>
		internal string userName = "";
		string password = "";
		/// <summary>
		/// Built once in the constructor as &lt;guid@host&gt; and sent in the greeting; APOP hashes
		/// this exact string with the stored password, so it must not change during the session.
		/// </summary>
		string md5Prefix = "";

		/// <summary>
		/// The default of 80 seconds is replaced in the constructor by the configured minutes; a
		/// value of zero or less turns the idle timeout off in both timeout checks.
		/// </summary>
		int commandIdleTimeOut = 80 * 1000;
		string sessionTimeoutStr = "-ERR Session timeout, OK POP Server signing off\r\n";

		/// <summary>
		/// Filled lazily by LoadMessageList through the MessageList and MessageListSize getters; a
		/// message's position in the list plus one is its POP message number.
		/// </summary>
		long messageListSize;
		ArrayList messageList;

		Mailman mailman;

		/// <summary>
		/// isAuthenticated gates every mailbox command; quit ends the session in both processing
		/// modes.
		/// </summary>
		bool isAuthenticated;
		bool quit;
		/// <summary>
		/// Records whether MessageFeeder has passed the blank line that ends the headers during the
		/// current transfer; RETR uses it to decide on a trailing CRLF.
		/// </summary>
		bool headerFinished;

		// Messages smaller than this many bytes are sent without starting a new thread
		const int RETR_ASYNC_THRESHOLD = 25600;

		int badCommandCount;	//number of invalid commands.  Used to disconnect a bad client.
		/// <summary>
		/// Per-session counters for bandwidth, bad commands and terminations; SetStatsUser points
		/// all three at the logged-in user and domain, and EndAsyncProcessing flushes them with
		/// DoFinalReport.
		/// </summary>
		public TcpSessionStat bandwidthStat = new TcpSessionStat(DomainStatType.POPIn, UserStatType.POPIn);
		public TcpSessionStat badCommandStat = new TcpSessionStat(DomainStatType.POPBadCommands, UserStatType.POPBadCommands);
		public TcpSessionStat terminationStat = new TcpSessionStat(DomainStatType.POPTerminatedConnections, UserStatType.POPTerminatedConnections);

		/// <summary>
		/// Called when the TcpSession has a chunk of data to report
		/// </summary>
		/// <param name="bandwidthUsage">The number of bytes that have been consumed</param>
		protected override void ReportBandwidth(int bandwidthUsage)
		{
			// Adds the bytes to the session stat and, only on enterprise installs, also to the
			// shared performance counter.
			bandwidthStat.UpdateStat(bandwidthUsage);
            if (mailman.IsEnterprise)
			    PerfCounterHelper.IncrementCounter("POP In Bandwidth", bandwidthUsage);
		}

		/// <summary>
		/// Called when the POP session has been terminated
		/// </summary>
		private void ReportTermination()
		{
			// Counts one termination; called on idle timeout in both modes and when the
			// bad-command limit is reached.
			terminationStat.UpdateStat(1);
		    if (mailman.IsEnterprise)
		        PerfCounterHelper.IncrementCounter("POP Terminated Connections");
		}

		/// <summary>
		/// Calling this method sets up this session to correctly track stats even when the username is passed on the commandline.
		/// </summary>
		/// <param name="user">username to use</param>
		public void SetStatsUser(string user)
		{
			// The domain comes from Parser.StripDomain and the same user and domain pair is
			// applied to all three stats, so they report to one place.
			string domain = Parser.StripDomain(user);

			bandwidthStat.SetUserAndDomainToReportTo(user, domain);
			badCommandStat.SetUserAndDomainToReportTo(user, domain);
			terminationStat.SetUserAndDomainToReportTo(user, domain);
		}

		/// <summary>
		/// The session id for this connection
		/// </summary>
		public string SessionID { get { return sessionID; } }

		/// <summary>
		/// The Username for this connection
		/// </summary>
		public string UserName { get { return userName; } }

		/// <summary>
		/// A list of non-deleted messages
		/// </summary>
		public ArrayList MessageList
		{
			// Loads on first read only; later DELE calls flag entries instead of removing them, so
			// the list keeps its length and message numbers stay stable for the session.
			get
			{
				if (messageList == null)
					LoadMessageList();
				return messageList;
			}
		}

		/// <summary>
		/// The size in bytes of all non-deleted messages
		/// </summary>
		public long MessageListSize
		{
			// Totals only messages that were not deleted when the list was loaded;
			// GetMessageListInfo instead rechecks the flags, so it also drops messages marked by
			// DELE in this session.
			get
			{
				if (messageList == null)
					LoadMessageList();
				return messageListSize;
			}
		}

		/// <summary>
		/// Create the POPSession
		/// </summary>
		/// <param name="sessionSettings">TcpSessionSettings</param>
		public POPSession(TcpSessionSettings sessionSettings) : base(sessionSettings)
		{
			// Mailman.Get supplies the shared settings and store used by every later command.
			mailman = Mailman.Get();

			// Minutes to milliseconds, e.g. a setting of 10 gives 10 * 60 * 1000 = 600000 ms.
			commandIdleTimeOut = mailman.settings.popCommandIdleTimeoutInMinutes * 60 * 1000;

			string helloMessage = "POP3 server ready";
			// An empty configured greeting falls back to the built-in text.
			if (mailman.settings.popHelloMessage.Length > 0)
				helloMessage = mailman.settings.popHelloMessage;

			// The challenge is a fresh lower-case GUID plus the host name for the local endpoint,
			// wrapped in angle brackets, so each connection gets a different APOP challenge.
			md5Prefix = "<" + Guid.NewGuid().ToString().ToLowerInvariant() + "@" + mailman.settings.GetHostName(sessionSettings.ClientSocket.LocalEndPoint) + ">";
			// The greeting is sent as soon as the session is constructed, before either processing
			// mode starts.
			SendData("+OK " + helloMessage + " " + md5Prefix + "\r\n");

            if (mailman.IsEnterprise)
                PerfCounterHelper.IncrementCounter("POP New Connections");
		}

		/// <summary>
		/// Replacement message sent when a stored message cannot be fed; {0} takes the user name
		/// and {1} an RFC 2822 date. Its blank line ends the headers, which is why callers set
		/// headerFinished after sending it.
		/// </summary>
		private static string missingMessageMessage = "From: System Administrator\r\nTo: <{0}>\r\nDate: {1}\r\nSubject: Message removed\r\n"
			+"\r\nA message has been removed from this mailbox by an entity other than this program, probably by a virus scanner.\r\nThis message is a replacement for the missing message.\r\n";

		#region Async

		/// <summary>
		/// This method signifies that the TcpSession should begin asynchronous processing
		/// </summary>
		public override void StartAsyncProcessing()
		{
			// Async mode only logs and seeds both activity timestamps here; data then arrives
			// through ProcessAsyncData and idleness is checked by CheckAndPerformTimeOut.
			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] connected at " + System.DateTime.Now.ToString(), LogLevels.All);

			lastCommandTime = Environment.TickCount;
			asyncLastCommandTime = Environment.TickCount;
		}

		/// <summary>
		/// This method signifies that the TcpSession should end when asynchronous processing is complete.
		/// </summary>
		public override void EndAsyncProcessing()
		{
			// Teardown for async mode, in the same order as the finally block of StartProcessing,
			// with the three stats flushed at the end.
			if (this.clientConnectionClosedEvent != null)
			{
				clientConnectionClosedEvent(this.SessionID.ToString());
			}

			clientSocket.Close();
			if (mailboxManager != null)
			{
				try
				{
					// Unsubscribing is wrapped so a failure here cannot stop Save, FreeMemory and
					// ReleaseAccess from running.
					mailboxManager.sessionPingEvent -= new SessionPingDelegate(MailboxPingHandler);
				}
				catch
				{ }
				// Save runs before ReleaseAccess, while this session still holds access to the
				// mailbox.
				mailboxManager.Save();
				mailboxManager.FreeMemory();
				mailboxManager.ReleaseAccess(sessionID);
			}
			// Saves the open folder's state even when the client never sent QUIT.
			if (mailbox != null)
				mailbox.SaveState(true);

			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] disconnected at " + System.DateTime.Now.ToString(), LogLevels.All);

			terminationStat.DoFinalReport();
			badCommandStat.DoFinalReport();
			bandwidthStat.DoFinalReport();
		}

		#endregion

		/// <summary>
		/// This method signifies that the TcpSession should begin processing
		/// </summary>
		public override void StartProcessing()
		{
			string readCommand = "";
			try
			{
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] connected at " + System.DateTime.Now.ToString(), LogLevels.All);

				lastCommandTime = Environment.TickCount;

				// Polling loop: read and process a line when bytes are waiting, otherwise check
				// the idle timeout and sleep 100 ms. It ends on QUIT, on the quit flag or on
				// timeout.
				while (true)
				{
					#region Check for data and process if data is available
					if (clientSocket.Available > 0)
					{
						//Get the data off the socket
						ReadLineFromSocket(commandIdleTimeOut, out readCommand);

						//Process the command
						ProcessCommand(readCommand);

						// Only completed commands reset the idle clock. ProcessCommand's return
						// value is not read; the loop checks quit instead, which BadCommand sets
						// at the limit.
						lastCommandTime = Environment.TickCount;
                        // The QUIT prefix test covers the QUIT command itself, since QUIT never
                        // sets quit; e.g. 'quit' upper-cases to 'QUIT' and ends the loop.
                        if (quit || readCommand.ToUpperInvariant().StartsWith("QUIT"))
                            break;
					}
					#endregion

					if (clientSocket.Available == 0)
					{
						#region Check for timeout... if timed out...
						// Times out when TickCount passes the last command time plus the timeout,
						// e.g. a last command at 1000 ms with a 600000 ms timeout ends the session
						// once TickCount exceeds 601000.
						if (commandIdleTimeOut > 0 && Environment.TickCount > (lastCommandTime + commandIdleTimeOut))
						{
							//Command timedout.  close up...
							SendData(sessionTimeoutStr);
							ReportTermination();
							if (log != null)
								log.Add("[" + connectedIP + "][" + sessionID + "] " + sessionTimeoutStr, LogLevels.Debug);
							break;
						}
						#endregion

						// Sleeps only when nothing is waiting, so back-to-back commands are
						// handled without delay.
						System.Threading.Thread.Sleep(100);
					}
				}
			}
			catch (System.Threading.ThreadInterruptedException)
			{
			}
			catch (Exception e)
			{
				// A dropped client is not treated as an error: listeners are told the connection
				// closed and nothing is logged.
				if (!clientSocket.Connected)
				{
					if (this.clientConnectionClosedEvent != null)
					{
						clientConnectionClosedEvent(this.SessionID.ToString());
					}
					return;
				}

				// Any other exception goes to errorEvent and to the log with its stack trace; the
				// finally block still tears down.
				if (errorEvent != null)
					errorEvent(e);

				if (log != null)
					log.Add("["+connectedIP+"]["+sessionID+"] Exception: "+e.Message+"\r\n"+e.StackTrace, LogLevels.None);
			}
			finally
			{
				// Teardown runs on every exit path, including a normal QUIT and a timeout.
				if (this.clientConnectionClosedEvent != null)
				{
					clientConnectionClosedEvent(this.SessionID.ToString());
				}

				clientSocket.Close();
				if (mailboxManager != null)
				{
					try
					{
						mailboxManager.sessionPingEvent -= new SessionPingDelegate(MailboxPingHandler);
					}
					catch
					{ }
					mailboxManager.Save();
					mailboxManager.FreeMemory();
					mailboxManager.ReleaseAccess(sessionID);
				}
				if (mailbox != null)
					mailbox.SaveState(true);

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] disconnected at " + System.DateTime.Now.ToString(), LogLevels.All);
			}
		}

		/// <summary>
		/// Processes asynchronous data
		/// </summary>
		/// <param name="memStream">The client data to process</param>
		/// <returns>true if done processing</returns>
		public override bool ProcessAsyncData(byte[] memStream)
		{
			// Any received data counts as activity for CheckAndPerformTimeOut, before the
			// blacklist check.
			asyncLastCommandTime = Environment.TickCount;

			// A blacklisted address gets no reply; returning true tells the caller processing is
			// done.
			if (mailman.settings.AccessManagers_Pop.IsBlackListedNoIncrement(connectedIP))
				return true;

			// Bytes decode with Encoding.Default; one trailing CRLF is dropped, then CRLF pairs
			// become CR and the text splits on CR, e.g. 'USER a\r\nPASS b\r\n' yields 'USER a' and
			// 'PASS b'.
			string test = System.Text.Encoding.Default.GetString(memStream);
			if (test.EndsWith("\r\n"))
				test = test.Substring(0, test.Length - 2);

			string test1 = test.Replace("\r\n", "\r");
			// Commands run in order, and the first one that ends the session stops the rest of the
			// buffer from being processed.
			foreach (string s in test1.Split('\r'))
			{
				if (ProcessAsyncCommand(s.Trim()))
					return true;
			}
			return false;
		}

		/// <summary>
		/// This function checks if this TcpSession has timedout and erforms any actions if so.
		/// </summary>
		/// <returns>true if the TcpSession should be disconnected</returns>
		public override bool CheckAndPerformTimeOut()
		{
			// Same idle rule as the polling loop, measured from asyncLastCommandTime; otherwise
			// the quit flag alone decides disconnection.
			if (commandIdleTimeOut > 0 && Environment.TickCount > asyncLastCommandTime + commandIdleTimeOut)
			{
				//Command timedout.  close up...
				SendData(sessionTimeoutStr);
				ReportTermination();
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] " + sessionTimeoutStr, LogLevels.Debug);
				return true;
			}
			return quit;
		}

		/// <summary>
		/// This method should be used when a bad command is received by the client
		/// </summary>
		/// <param name="OriginalError">The original reply to send to the client</param>
		private void BadCommand(string OriginalError)
		{
			// Every bad reply increments the counter and the stats, including errors such as an
			// invalid message number.
			badCommandCount++;
			badCommandStat.UpdateStat(1);
		    if (mailman.IsEnterprise)
		        PerfCounterHelper.IncrementCounter("POP Bad Commands");

			// At the limit the closing error replaces OriginalError, e.g. with a limit of 3 the
			// third bad command gets the closing line and sets quit. A limit of zero or less
			// closes on the first bad command.
			if (badCommandCount >= mailman.settings.popMaxBadCommands)
			{
				//disconnect the client.
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] Closing transmission channel: too many bad commands", LogLevels.Debug);

				SendData("-ERR Too many bad commands, closing transmission channel\r\n");
				// Setting quit ends the polling loop after this command and makes
				// ProcessAsyncCommand and CheckAndPerformTimeOut return true.
				quit = true;
				ReportTermination();
				return;
			}

			SendData(OriginalError);
		}

		/// <summary>
		/// This method processes a command received from the client
		/// </summary>
		/// <param name="popCommandText">The command text from the client</param>
		/// <returns></returns>
		private bool ProcessAsyncCommand(string popCommandText)
		{
			string commandText;
			string argsText;
			try
			{
				// Splits off the command word used for the dispatch below; handlers take their
				// arguments from GetArgsText on the raw line.
				ParsePOPCommandLine(popCommandText, out commandText, out argsText);

				if (log != null)
				{
					// Any line containing 'pass ' in any case is logged as 'PASS XXXX', so the
					// password text itself is not written.
					if (popCommandText.ToLowerInvariant().IndexOf("pass ") != -1)
						log.Add ("["+connectedIP+"]["+sessionID+"] PASS XXXX", LogLevels.Debug);
					else
						log.Add ("["+connectedIP+"]["+sessionID+"] "+popCommandText.Trim(), LogLevels.Debug);
				}

				// Listeners see the raw line with CRLF pairs shown as <CRLF>.
				if (clientCommandEvent != null)
					clientCommandEvent (SessionID, popCommandText.Replace("\r\n", "<CRLF>"));

				// Matching is case-insensitive through ToUpperInvariant and unknown words go to
				// BadCommand. This dispatch is the one that accepts STLS and sends RETR through
				// RETRAsync.
				switch (commandText.ToUpperInvariant())
				{
					case "CAPA":
					{
						CAPA();
						break;
					}
					case "USER":
					{
						USER(GetArgsText(popCommandText, "USER"));
						break;
					}
					case "PASS":
					{
						PASS(GetArgsText(popCommandText, "PASS"));
						break;
					}
					case "STAT":
					{
						STAT();
						break;
					}
					case "LAST":
					{
						LAST();
						break;
					}
					case "LIST":
					{
						LIST(GetArgsText(popCommandText, "LIST"));
						break;
					}
					case "RETR":
					{
						RETRAsync(GetArgsText(popCommandText, "RETR"));
						break;
					}
					case "DELE":
					{
						DELE(GetArgsText(popCommandText, "DELE"));
						break;
					}
					case "NOOP":
					{
						NOOP();
						break;
					}
					case "RSET":
					{
						RSET();
						break;
					}
					case "QUIT":
					{
						QUIT();
						// QUIT returns true at once so ProcessAsyncData stops and the caller ends
						// the session.
						return true;
					}
					case "UIDL":
					{
						UIDL(GetArgsText(popCommandText, "UIDL"));
						break;
					}
					case "APOP":
					{
						APOP(GetArgsText(popCommandText, "APOP"));
						break;
					}
					case "TOP":
					{
						TOP(GetArgsText(popCommandText, "TOP"));
						break;
					}
					case "STLS":
					{
						STLS();
						break;
					}
					default:
						BadCommand("-ERR Invalid command\r\n");
						break;
				}
			}
			catch (Exception e)
			{
				// A disconnected socket ends the session quietly; otherwise the client gets a
				// temporary error and the session goes on.
				if (!clientSocket.Connected)
					return true;
				SendData("-ERR Unknown temp error\r\n");

				if (errorEvent != null)
					errorEvent(e);

				if (log != null)
					log.Add ("["+connectedIP+"]["+sessionID+"]Exception: "+e.Message+"\r\n"+e.StackTrace, LogLevels.None);
			}
			// Returns quit, which BadCommand may have set, so reaching the bad-command limit also
			// ends async processing.
			return quit;
		}

		/// <summary>
		/// This method processes a command received from the client
		/// </summary>
		/// <param name="popCommandText">The command text from the client</param>
		/// <returns></returns>
		private bool ProcessCommand(string popCommandText)
		{
			string commandText;
			string argsText;
			try
			{
				// Same parsing and dispatch as ProcessAsyncCommand, for the polling loop; here
				// RETR always sends the body on the calling thread.
				ParsePOPCommandLine(popCommandText, out commandText, out argsText);
				
				if (log != null)
				{
					if (popCommandText.ToLowerInvariant().IndexOf("pass ") != -1)
						log.Add ("["+connectedIP+"]["+sessionID+"] PASS XXXX", LogLevels.Debug);
					else
						log.Add ("["+connectedIP+"]["+sessionID+"] "+popCommandText.Trim(), LogLevels.Debug);
				}

                if (clientCommandEvent != null)
                    clientCommandEvent(SessionID, popCommandText.Replace("\r\n", "<CRLF>"));

				switch (commandText.ToUpperInvariant())
				{
					case "CAPA":
						{
							CAPA();
							break;
						}
					case "USER":
						{
							USER(GetArgsText(popCommandText, "USER"));
							break;
						}
					case "PASS":
						{
							PASS(GetArgsText(popCommandText, "PASS"));
							break;
						}
					case "STAT":
						{
							STAT();
							break;
						}
					case "LAST":
						{
							LAST();
							break;
						}
					case "LIST":
						{
							LIST(GetArgsText(popCommandText, "LIST"));
							break;
						}
					case "RETR":
						{
							RETR(GetArgsText(popCommandText, "RETR"));
							break;
						}
					case "DELE":
						{
							DELE(GetArgsText(popCommandText, "DELE"));
							break;
						}
					case "NOOP":
						{
							NOOP();
							break;
						}
					case "RSET":
						{
							RSET();
							break;
						}
					case "QUIT":
						{
							QUIT();
							break;
						}
					case "UIDL":
						{
							UIDL(GetArgsText(popCommandText, "UIDL"));
							break;
						}
					case "APOP":
						{
							APOP(GetArgsText(popCommandText, "APOP"));
							break;
						}
					case "TOP":
						{
							TOP(GetArgsText(popCommandText, "TOP"));
							break;
						}
					default:
						BadCommand("-ERR Invalid command\r\n");
						break;
				}
			}
			catch (Exception e)
			{
				// Returns true only when the socket is gone.
				if (!clientSocket.Connected)
					return true;
				SendData("-ERR Unknown temp error\r\n");

				if (errorEvent != null)
					errorEvent(e);

				if (log != null)
					log.Add ("["+connectedIP+"]["+sessionID+"]Exception: "+e.Message+"\r\n"+e.StackTrace, LogLevels.None);
			}
			return false;
		}

		/// <summary>
		/// This method negotiates a TLS session
		/// </summary>
		private void STLS()
		{
			// STLS is refused after login and when TLS is already on; each refusal counts as a bad
			// command.
			if (isAuthenticated)
			{
				BadCommand("-ERR STLS must be done before authentication\r\n");
				return;
			}
			if (isSSL)
			{
				BadCommand("-ERR STLS is already active\r\n");
				return;
			}
			// The +OK goes out in clear text before the switch, and the client waits for it before
			// starting the handshake.
			SendData("+OK Start TLS negotiation\r\n");
			try
			{
				// isSSL is set only after convertToSSL returns; a failed negotiation is logged and
				// leaves the flag false, with no error sent to the client.
				convertToSSL(sslSetting);
				isSSL = true;
			}
			catch (System.Exception e)
			{
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] Exception negotiating TLS session: " + e.ToString(), LogLevels.None);
			}
		}

		/// <summary>
		/// Stores the username for this maildrop.
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void USER(string argsText)
		{
			// Split of an empty string still yields one empty element, so the Length check below
			// is what rejects a bare USER; 'USER a b' fails because it yields two parts.
			string[] args = argsText.Split(' ');
			if (isAuthenticated)
			{
				BadCommand("-ERR You are already authenticated\r\n");
				return;
			}

			// A second USER before PASS is rejected rather than replacing the stored name.
			if (userName.Length > 0)
			{
				BadCommand("-ERR username is already specified, please specify password\r\n");
				return;
			}

			if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{USER username}\r\n");
				return;
			}

			string UserName = args[0];
			this.userName = UserName;
			
			SendData("+OK User:'"+UserName+"' ok\r\n");
			
		}

		/// <summary>
		/// Authenticates the user.
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void PASS(string argsText)
		{
			// The whole remainder of the line is the password, so spaces inside it are kept.
			string Password = argsText;

			if (isAuthenticated)
			{
				BadCommand("-ERR You are already authenticated\r\n");
				return;
			}

			if (userName.Length == 0)
			{
				BadCommand("-ERR please specify username first\r\n");
				return;
			}

			if (Password.Length < 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{PASS userName}\r\n");
				return;
			}

			// ValidateUser also opens the mailbox; on failure the stored name is cleared so the
			// client must send USER again.
			if (!ValidateUser(userName, Password))
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] " + userName + " login failed", LogLevels.Normal);
				userName = "";

				return;
			}
			
			// Only after a full login is the session marked authenticated, the connection counted
			// and the stats pointed at the user.
			this.password = Password;
			isAuthenticated = true;
			ReportNewConnection();

			SetStatsUser(this.userName);

			SendData("+OK Password ok\r\n");

			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] " + userName + " logged in", LogLevels.Normal);
		}

		/// <summary>
		/// Capability check
		/// </summary>
		private void CAPA()
		{
			string stlsSupported = "";
			// STLS is advertised only on a plain connection whose SSL setting exists and is of
			// type TLS.
			if (!isSSL && sslSetting != null && sslSetting.Type == "TLS")
				stlsSupported = "STLS\r\n";

			// The list ends with the '.' terminator line of a multi-line POP3 reply.
			string returnStr = "+OK Capability list follows\r\nTOP\r\nUSER\r\nUIDL\r\n" + stlsSupported + "IMPLEMENTATION Evbedex_SmarterMail_1.5\r\n.\r\n";

			SendData(returnStr);
			if (serverResponseEvent != null)
				serverResponseEvent(this.sessionID, returnStr);
		}

		/// <summary>
		/// Returns the count and size of undeleted messages.
		/// </summary>
		private void STAT()
		{
			string returnStr;
			if (!isAuthenticated)
			{
				returnStr = "-ERR You must authenticate first.\r\n";
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] stat failed.  Not authenticated.", LogLevels.Debug);
			}
			else
			{
				int messageCount;
				int messageSize;
				// Count and size skip messages flagged by DELE in this session, e.g. messages of
				// 100, 200 and 300 bytes with the second deleted give '+OK 2 400'.
				GetMessageListInfo (out messageCount, out messageSize);
				returnStr = string.Format("+OK {0} {1}\r\n", messageCount, messageSize);
				if (log != null)
					log.Add ("["+connectedIP+"]["+sessionID+"] "+returnStr.Trim(), LogLevels.Debug);
			}

			SendData(returnStr);
			if (serverResponseEvent != null)
				serverResponseEvent(this.sessionID, returnStr);
		}

		/// <summary>
		/// Returns msg number of last message retrieved. 
		/// </summary>
		private void LAST()
		{
			string returnStr;
			if (!isAuthenticated)
			{
				returnStr = "-ERR You must authenticate first.\r\n";
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] last failed.  Not authenticated.", LogLevels.Debug);
			}
			else
			{
				// The number comes from GetMessageLast and is sent as is.
				uint lastMsgRetrieved = GetMessageLast();
				returnStr = string.Format("+OK {0}\r\n", lastMsgRetrieved);
				if (log != null)
					log.Add ("["+connectedIP+"]["+sessionID+"] "+returnStr.Trim(), LogLevels.Debug);
			}

			SendData(returnStr);
			if (serverResponseEvent != null)
				serverResponseEvent(this.sessionID, returnStr);
		}

		/// <summary>
		/// Returns the count and size of undeleted messages.
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void LIST(string argsText)
		{
			// An empty argument still splits into one element, so 'LIST' alone reaches the full
			// listing while 'LIST 1 2' is the syntax error.
			string[] args = argsText.Split(' ');
			
			int messageNr;
			MailMessage mailMessage=null;

			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] list failed.  Not authenticated.", LogLevels.Debug);
				return;
			}

			if (args.Length > 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{LIST [messageNr]}\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] list failed.  Syntax error.  Arguments: '" + argsText + "'", LogLevels.Debug);
				return;
			}

			if (argsText.Length == 0)
			{
				int messageCount;
				int messagesSize;
				// The header count excludes deleted messages, while each line keeps its list
				// position, so with message 2 deleted the lines are numbered 1 and 3.
				GetMessageListInfo (out messageCount, out messagesSize);
				SendData(string.Format("+OK {0} messages ({1} octets)\r\n", messageCount, messagesSize));

				for (int i=0; i<MessageList.Count; i++)
				{
					mailMessage = (MailMessage)MessageList[i];
					if (!mailMessage.Flags.isDeleted)
						SendData(string.Format("{0} {1}\r\n", i+1, mailMessage.Size));
				}

				SendData(".\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] list response given with " + messageCount + " messages. ", LogLevels.Debug);
			}
			else
			{
				try
				{
					// Non-numeric or overflowing text throws in Convert.ToInt32 and lands in the
					// catch below as an invalid number.
					messageNr = Convert.ToInt32(args[0]);

					// Valid numbers run from 1 to the list length; the list index is the number
					// minus one.
					if (messageNr <= 0 || messageNr > MessageList.Count)
					{
						BadCommand("-ERR message-number is invalid\r\n");

						if (log != null)
							log.Add("[" + connectedIP + "][" + sessionID + "] list for message " + messageNr + " failed. Message number is invalid.", LogLevels.Debug);
						return;
					}
					
					mailMessage = (MailMessage) MessageList[messageNr-1];
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");

					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] list for message failed. Bad message argument: '" + args[0] + "'.", LogLevels.Debug);
					return;
				}

				if (mailMessage == null)
				{
					BadCommand(string.Format("-ERR no such message, only {0} messages in maildrop\r\n", mailbox.MessageArr.Count));

					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] list for message " + messageNr + " failed. message does not exist.", LogLevels.Debug);
					return;
				}

				// A message flagged in this session keeps its number but is reported as deleted.
				if (mailMessage.Flags.isDeleted)
				{
					BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));

					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] list for message " + messageNr + " failed. message is deleted.", LogLevels.Debug);
					return;
				}

				SendData(string.Format("+OK {0} {1}\r\n", messageNr, mailMessage.Size));

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] list completed for message " + messageNr, LogLevels.Debug);
			}
		}

		/// <summary>
		/// Returns the message data requested by number.
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void RETR(string argsText)
		{
			MailMessage mailMessage = null;
			string[] args = argsText.Split(' ');
			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed.  Not authenticated.", LogLevels.Debug);
				return;
			}

			// Exactly one argument is required; the same split rule as USER applies.
			if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{RETR messageNr}\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed.  Syntax error.  Arguments: '" + argsText + "'", LogLevels.Debug);
				return;
			}

			int messageNr;	//the number of the message to retreive
			try
			{
				messageNr = Convert.ToInt32(args[0]);
				if (messageNr <= 0 || messageNr > MessageList.Count)
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] retr failed. Invalid message number given: " + messageNr, LogLevels.Debug);
					return;
				}
			
				mailMessage = (MailMessage)MessageList[messageNr-1];
			}
			catch
			{
				BadCommand("-ERR message-number is invalid\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed. Syntax error. Bad message number argument: " + args[0], LogLevels.Debug);
				return;
			}

			// Deleted messages cannot be retrieved even though their number is still in range.
			if (mailMessage.Flags.isDeleted)
			{
				BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed.  message " + messageNr + " is deleted.", LogLevels.Debug);
				return;
			}

			// The size in the +OK line is the stored Size, sent before any body line.
			SendData(string.Format("+OK {0} octets\r\n", mailMessage.Size));
			// Reset before feeding so MessageFeeder can detect the blank line ending the headers
			// of this message.
			headerFinished = false;
			try
			{
				// FeedMessage hands each line to MessageFeeder, which dot-stuffs and sends it; if
				// feeding throws, the replacement notice is sent and headerFinished is set because
				// that notice contains its own header break.
				mailMessage.FeedMessage(new MessageLineFeederDelegate(MessageFeeder));
			}
			catch
			{
				SendData(string.Format(missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));	
				this.headerFinished = true;
			}
			// A message whose lines never included a blank line gets one extra CRLF before the
			// terminator.
			if(!this.headerFinished) 
				SendData("\r\n");
			SendData(".\r\n");
			// The seen flag is set after the reply, including when the replacement notice was
			// sent; LAST reads this flag.
			mailMessage.Flags.isSeen=true;
			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] retr completed for message " + messageNr, LogLevels.Debug);
		}

		/// <summary>
		/// Returns the message data requested by number, starting a new thread for a message that is large
		/// </summary>
		private void RETRAsync(string argsText)
		{
			// Same validation as RETR; only how the body is sent differs.
			MailMessage mailMessage = null;
			string[] args = argsText.Split(' ');
			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed.  Not authenticated.", LogLevels.Debug);
				return;
			}

			if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{RETR messageNr}\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed.  Syntax error.  Arguments: '" + argsText + "'", LogLevels.Debug);
				return;
			}

			int messageNr;	//the number of the message to retreive
			try
			{
				messageNr = Convert.ToInt32(args[0]);
				if (messageNr <= 0 || messageNr > MessageList.Count)
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] retr failed. Invalid message number given: " + messageNr, LogLevels.Debug);
					return;
				}
			
				mailMessage = (MailMessage)MessageList[messageNr-1];
			}
			catch
			{
				BadCommand("-ERR message-number is invalid\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed. Syntax error. Bad message number argument: " + args[0], LogLevels.Debug);
				return;
			}

			if (mailMessage.Flags.isDeleted)
			{
				BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr failed.  message " + messageNr + " is deleted.", LogLevels.Debug);
				return;
			}

			// The +OK line is sent on the calling thread in both branches.
			SendData(string.Format("+OK {0} octets\r\n", mailMessage.Size));

			// Anything less than 25 kb is done in one thread, otherwise use a new thread
			if(mailMessage.Size < RETR_ASYNC_THRESHOLD)
			{

				// Below 25600 bytes the body is fed inline exactly as in RETR; e.g. a 20000-byte
				// message stays on this thread while a 30000-byte one goes to RETRAsyncThread.
				headerFinished = false;
				try
				{
					mailMessage.FeedMessage(new MessageLineFeederDelegate(MessageFeeder));
				}
				catch
				{
					SendData(string.Format(missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));	
					this.headerFinished = true;
				}
				if(!this.headerFinished) 
					SendData("\r\n");
				SendData(".\r\n");
				mailMessage.Flags.isSeen=true;
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr completed for message " + messageNr, LogLevels.Debug);
			}
			else
			{
				// pass off the info to the new thread
				asyncTempMessage = mailMessage;
				// Both fields are written before Start, so the new thread sees this message and
				// its number.
				asyncMessageNumber = messageNr;

				// create and start the new thread
				System.Threading.Thread newThread = new System.Threading.Thread(RETRAsyncThread);
				// The call returns at once, so this command finishes while the body is still being
				// sent and ProcessAsyncData can move on to the next line in the buffer.
				newThread.Start();
			}
		}

		/// <summary>
		/// Called from RETRAsync when the new thread is started to handle a large message
		/// </summary>
		private void RETRAsyncThread()
		{
			// Runs the same feed-and-terminate sequence as RETR on its own thread, reading the
			// message from asyncTempMessage.
			try
			{
				headerFinished = false;
				try
				{
					asyncTempMessage.FeedMessage(new MessageLineFeederDelegate(MessageFeeder));
				}
				catch
				{
					SendData(string.Format(missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));	
					this.headerFinished = true;
				}
				if(!this.headerFinished) 
					SendData("\r\n");
				SendData(".\r\n");
				asyncTempMessage.Flags.isSeen = true;
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] retr completed for message " + asyncMessageNumber, LogLevels.Debug);
			}
			catch
			{
				// If even the error reply cannot be sent, quit is set so CheckAndPerformTimeOut
				// ends the session.
				try
				{
					SendData("-ERR Temporary error retreiving mail\r\n");
				}
				catch
				{
					quit = true;
				}
			}
		}

		/// <summary>
		/// Called when a message is available to feed to the client
		/// </summary>
		/// <param name="line">reference to the line string</param>
		private void MessageFeeder(ref string line)
		{
			// The first empty or whitespace-only line marks the end of the headers; later lines
			// leave the flag as it is.
			if(!this.headerFinished) 
			{
				if(line.Trim().Length == 0)
					this.headerFinished = true;
			}
			// Dot-stuffing: a line starting with '.' gets another '.', so '.x' goes out as '..x'
			// and cannot be read as the terminator. CRLF is appended to every line.
			if(line.StartsWith(".")) line = "." + line + "\r\n";
			else line = line + "\r\n";
			SendData(line);
			// Both activity timestamps are refreshed per line so neither timeout fires during a
			// long transfer.
			this.asyncLastCommandTime = Environment.TickCount;
			this.lastCommandTime = Environment.TickCount;
		}

		/// <summary>
		/// Deletes a message by number.
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void DELE(string argsText)
		{
			string[] args = argsText.Split(' ');
			MailMessage mailMessage=null;

			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] dele failed.  Not authenticated.", LogLevels.Debug);
				return;
			}

			// Exactly one argument is required; a bare DELE splits into one empty element and is
			// caught by the length test.
			if (argsText.Length == 0 || args.Length != 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{DELE messageNr}\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] dele failed.  Syntax error.  Arguments: '" + argsText + "'", LogLevels.Debug);
				return;
			}

			int messageNr;
			try
			{
				messageNr = Convert.ToInt32(args[0]);

				if (messageNr <= 0 || messageNr > MessageList.Count)
				{
					BadCommand("-ERR message-number is invalid\r\n");

					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] dele failed. Invalid message number given: " + messageNr, LogLevels.Debug);
					return;
				}
			
				mailMessage = (MailMessage)MessageList[messageNr-1];
			}
			catch
			{
				BadCommand("-ERR message-number is invalid\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] dele failed. Bad message number give: " + args[0], LogLevels.Debug);
				return;
			}

			// Deletion only sets the flag; the message stays in the list until QUIT expunges, and
			// RSET can clear it. A message already flagged is flagged again and still answered
			// +OK.
			mailMessage.Flags.isDeleted = true;
			SendData(string.Format("+OK message {0} deleted\r\n", messageNr));

			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] message " + messageNr + " marked for deletion.", LogLevels.Debug);
		}

		/// <summary>
		/// Responds with a positive response.
		/// </summary>
		private void NOOP()
		{
			// NOOP requires a login and counts as a bad command otherwise.
			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first\r\n");
				return;
			}

			SendData("+OK\r\n");
		}

		/// <summary>
		/// Removes the delete marker from messages previously marked for deletion.
		/// </summary>
		private void RSET()
		{
			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				return;
			}

			// Reset clears the flags and saves state before the +OK is sent.
			Reset();
			SendData("+OK\r\n");
		}

		/// <summary>
		/// Saves any chanes made to message up to this point.
		/// </summary>
		private void QUIT()
		{
			// Update expunges only for an authenticated session with a mailbox; the farewell is
			// sent either way, and both callers end the session afterwards.
			Update();
			SendData("+OK POP3 server signing off\r\n");
		}

		/// <summary>
		/// Handles the Top Command
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void TOP(string argsText)
		{
			string[] args = argsText.Split(' ');

			int messageNr;	//the number of the message to retreive
			int numLines;

			MailMessage mailMessage = null;

			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] top failed.  Not authenticated.", LogLevels.Debug);
				return;
			}

			// TOP needs exactly two arguments, a message number and a line count.
			if (argsText.Length == 0 || args.Length != 2)
			{
				BadCommand("-ERR Syntax error. Syntax:{TOP messageNr nrLines}\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] top failed.  Syntax error.  Arguments: '" + argsText + "'", LogLevels.Debug);
				return;
			}

			try
			{
				messageNr = Convert.ToInt32(args[0]);
				// The line count is parsed before the range check, so a non-numeric count also
				// lands in the catch below.
				numLines = Convert.ToInt32(args[1]);
				if (messageNr <= 0 || messageNr > MessageList.Count)
				{
					BadCommand("-ERR message-number is invalid\r\n");
					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] top for message " + messageNr + " failed. message number is invalid.", LogLevels.Debug);
					return;
				}
			
				mailMessage = (MailMessage)MessageList[messageNr-1];
			}
			catch
			{
				BadCommand("-ERR message-number or number of lines is invalid\r\n");
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] top syntax error. arguments: '" + argsText + "'.", LogLevels.Debug);
				return;
			}

			if (mailMessage.Flags.isDeleted)
			{
				BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] top for message " + messageNr + " failed. message is deleted.", LogLevels.Debug);
				return;
			}

			// Unlike RETR, no size is given in the +OK line and no extra CRLF is added when the
			// headers never end.
			SendData("+OK\r\n");
			try
			{
				// FeedMessageHeaderAndLines receives the requested count and sends through
				// MessageFeeder, so lines are dot-stuffed the same way as in RETR.
				mailMessage.FeedMessageHeaderAndLines(numLines, new MessageLineFeederDelegate(MessageFeeder));
			}
			catch
			{
				SendData(string.Format(missingMessageMessage, this.userName, RFC2822Formatter.FormatDate(System.DateTime.Now)));
			}
			SendData(".\r\n");

			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] top completed for message " + messageNr, LogLevels.Debug);
		}

		/// <summary>
		/// Report a new connection for this user and domain
		/// </summary>
		private void ReportNewConnection()
		{
			// The flag keeps the connection stats to one count per session.
			if (newDomainAndUserConnectionReported)
				return;
			newDomainAndUserConnectionReported = true;

			// The domain stat and the user stat each get one new connection.
			string domain = Parser.StripDomain(userName);
			mailman.AddDomainStat(domain, DomainStatType.POPConnections, 1);
			mailman.AddUserStat(userName, UserStatType.POPConnections, 1);
		}

		/// <summary>
		/// Both are set by a successful login: the manager holds the session's access to the
		/// mailbox, and mailbox is the folder served, the inbox or a plus-addressed folder.
		/// Teardown releases them.
		/// </summary>
		private MailboxManager mailboxManager = null;
		private Mailbox mailbox = null;

		#region Validate User

		bool newDomainAndUserConnectionReported = false;

		/// <summary>
		/// Encapsulated result of a POP User Auth.
		/// </summary>
		public User User
		{
			get
			{
				// Fetched once and cached; '/' and '%' in the login name are read as '@', e.g.
				// 'ann%site' is looked up as 'ann@site'. ValidateUser and APOP fill this field by
				// reference during login.
				if (user == null)
				{
					mailman.GetUser(userName.Replace("/", "@").Replace("%", "@"), ref user);
				}
				return user;
			}
		}

		/// <summary>
		/// Returns a formatted UIDL
		/// </summary>
		/// <param name="uid">The uid of the message</param>
		/// <returns>The formatted uid</returns>
		private string GetUIDL(uint uid)
		{
			// The id is 'sm_', the uid as eight upper-case hex digits, '_' and the user's Guid;
			// e.g. uid 255 gives 'sm_000000FF_' followed by the Guid.
			return string.Format("sm_{0:X8}_{1}", uid, User.Guid);
		}

		User user;

		/// <summary>
		/// This method gets a list of messages and their unique ids
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void UIDL(string argsText)
		{
			string[] args = argsText.Split(' ');
			if (!isAuthenticated)
			{
				BadCommand("-ERR You must authenticate first.\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] uidl failed.  Not authenticated.", LogLevels.Debug);
				return ;
			}

			if (args.Length > 1)
			{
				BadCommand("-ERR Syntax error. Syntax:{UIDL [messageNr]}\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] uidl failed.  Syntax error.  Arguments: '" + argsText + "'", LogLevels.Debug);
				return ;
			}

			// Same shape as LIST: no argument lists every undeleted message by position, one
			// argument answers for that message only.
			if (argsText.Length == 0)
			{
				int messageCount;
				int messagesSize;
				GetMessageListInfo(out messageCount, out messagesSize);
				// The header line repeats the count and size from GetMessageListInfo before the id
				// lines.
				SendData(string.Format("+OK {0} messages ({1} octets)\r\n", messageCount, messagesSize));

				MailMessage mailMessage=null;
				for (int i=0; i<this.MessageList.Count; i++)
				{
					mailMessage = (MailMessage)MessageList[i];
					if (!mailMessage.Flags.isDeleted)
						SendData(string.Format("{0} {1}\r\n", i+1, GetUIDL(mailMessage.Uid)));
				}
				SendData(".\r\n");

				if (log != null)
					log.Add("[" + connectedIP + "][" + sessionID + "] uidl list given for " + messageCount + " messages", LogLevels.Debug);
			}
			else
			{
				try
				{
					int messageNr = Convert.ToInt32(args[0]);
					// Out-of-range numbers get 'no such message', while non-numeric ones fall to
					// the catch below.
					if (messageNr <= 0 || messageNr > this.MessageList.Count)
					{
						BadCommand("-ERR no such message\r\n");
						if (log != null)
							log.Add("[" + connectedIP + "][" + sessionID + "] uidl for message " + messageNr + " failed.  Message does not exist.", LogLevels.Debug);
						return ;
					}

					MailMessage mailMessage=(MailMessage)MessageList[messageNr-1];
					if (mailMessage.Flags.isDeleted)
					{
						BadCommand(string.Format("-ERR message {0} deleted\r\n", messageNr));
						if (log != null)
							log.Add("[" + connectedIP + "][" + sessionID + "] uidl for message " + messageNr + " failed.  Message is deleted.", LogLevels.Debug);
						return ;
					}

					SendData(string.Format("+OK {0} {1}\r\n", messageNr, GetUIDL(mailMessage.Uid)));

					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] uidl for message " + messageNr + " given", LogLevels.Debug);
				}
				catch
				{
					BadCommand("-ERR message-number is invalid\r\n");

					if (log != null)
						log.Add("[" + connectedIP + "][" + sessionID + "] uidl failed.  Bad message argument: '" + args[0] + "'.", LogLevels.Debug);
				}
			}
		}

		/// <summary>
		/// Used when an APOP is requested by a client, will authenticate the user with an md5 hashed value
		/// </summary>
		/// <param name="argsText">The POP command</param>
		private void APOP(string argsText)
		{
			// The client sends the name and the hex MD5 of the greeting challenge followed by its
			// password; exactly two words are accepted.
			string[] args = argsText.Split(' ');
			if (isAuthenticated)
			{
				BadCommand("-ERR You are already authenticated\r\n");
				return;
			}

			if (args.Length != 2)
			{
				BadCommand("-ERR syntax error. Syntax:{APOP userName md5HexHash}\r\n");
				return ;
			}

			string userName = args[0];
			string hash = args[1];

			Domain domain = null;
			// A known domain that is disabled fails with the same reply as a wrong password; an
			// unknown domain goes on to the user lookup.
			if (mailman.GetDomain(Parser.StripDomain(userName), out domain) && !domain.settings.isEnabled)
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}

			// GetUser fills the user field used below and by the User property.
			if (!mailman.GetUser(userName, ref user))
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return ;	
			}

			if (!user.Settings.isEnabled)
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}

			// The stored password, not anything the client sent, is hashed with md5Prefix and
			// compared with the client's hash.
			if(!ValidateUser(userName, user.Password, this.md5Prefix, hash))
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}
			
			// The manager from GetMailboxManager is replaced by the one RequestMailbox returns; a
			// mailbox that cannot be granted gets its own error.
			if (!mailman.GetMailboxManager(userName, out mailboxManager))
			{
				BadCommand("-ERR UserName or Password is incorrect\r\n");
				return;
			}
			
			if (mailman.RequestMailbox(userName, sessionID, true, out mailboxManager) != MailboxAccessReplyType.Success)
			{
				BadCommand("-ERR Mailbox is locked\r\n");
				return;
			}
			// The ping handler is attached only after access is granted, and teardown detaches it.
			mailboxManager.sessionPingEvent += new SessionPingDelegate(MailboxPingHandler);

			// APOP serves the inbox and uses the name as given, without the '/', '%' and
			// plus-address handling of the PASS path.
			mailbox = mailboxManager.Inbox;
			this.userName = userName;
			mailman.LastLoginTimes.UpdateUser(userName);
			isAuthenticated = true;
			ReportNewConnection();

			SetStatsUser(this.userName);

			if (log != null)
				log.Add("[" + connectedIP + "][" + sessionID + "] " + userName + " logged in", LogLevels.Normal);

			SendData("+OK authentication was successful\r\n");
		}

		/// <summary>
		/// Called when a mailbox "pings" us to check if we are active
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void MailboxPingHandler(System.Object sender, SessionPingEventArgs args)
		{
			// Answers a ping from the manager by checking this session in under its session id.
			mailboxManager.SessionCheckIn(sessionID);
		}
		
		/// <summary>
		/// Returns if the hash is valid
		/// </summary>
		/// <param name="userName">The current user name being validate</param>
		/// <param name="password">The current password</param>
		/// <param name="md5Prefix">The md5Prefix seed</param>
		/// <param name="md5Hash">The md5 hash value</param>
		/// <returns></returns>
		private bool ValidateUser(string userName, string password, string md5Prefix, string md5Hash)
		{
			//md5 everything
			byte[] prefixPassword = Encoding.Default.GetBytes(md5Prefix+password);
			// MD5 over the Encoding.Default bytes of prefix plus password, e.g. '<id@host>secret'
			// is hashed as one string.
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] hashedPrefixPassword = md5.ComputeHash(prefixPassword);

			// BitConverter gives dash-separated hex pairs; lower-casing and dropping dashes yields
			// 32 hex digits. The comparison is exact, so a client hash in upper case does not
			// match.
			string hashedHex = BitConverter.ToString(hashedPrefixPassword).ToLowerInvariant().Replace("-", "");
			if (hashedHex == md5Hash)
				return true;
			return false;
		}

		/// <summary>
		/// Sends the arraylist complete of data to the client
		/// </summary>
		/// <param name="dataLines">The lines to send</param>
		private void SendData(ArrayList dataLines)
		{
			// Each line goes through SendData(string), so every line also raises
			// serverResponseEvent.
			foreach (string line in dataLines)
			{
				SendData(line);
			}
		}

		/// <summary>
		/// Sends data to the client
		/// </summary>
		/// <param name="dataStr">The string of data to send</param>
		private void SendData(string dataStr)
		{
			// Every reply in this class goes through here, so serverResponseEvent sees each piece
			// after the base class sends it.
			base.SendData(dataStr);
			if (serverResponseEvent != null)
			{
				serverResponseEvent(this.sessionID, dataStr);
			}
		}

		/// <summary>
		/// This method sees if a user is a valid user
		/// </summary>
		/// <param name="userName">The current user name being validate</param>
		/// <param name="password">The current password</param>
		/// <returns>Returns if the user exists</returns>
		private bool ValidateUser(string userName, string password)
		{
			// Defaults to the inbox; only a plus-addressed login can select another folder.
			string folder = "inbox";
			// '/' and '%' become '@', so 'ann/site' is checked as 'ann@site'.
			userName = userName.Replace("/", "@").Replace("%", "@");

			Domain domain=null;
			// A known but disabled domain fails at once. A name with no '@' and no known domain
			// gets the domain bound to the local IP appended, and fails if there is none.
			if (mailman.GetDomain (Parser.StripDomain (userName), out domain))
			{
				if (!domain.settings.isEnabled)
					return false;
			}
			else if (userName.IndexOf("@") == -1)
			{
			    Domain domainByIp = mailman.GetDomainByIP(localIP);
			    if (domainByIp != null)
			        userName = string.Format("{0}@{1}", userName, domainByIp.name);
			    else
			        return false;
			}

		    // An exact user match must be enabled; the plus-address search runs only when the
		    // exact name is unknown and contains '+'.
		    if (mailman.GetUser(userName, ref user))
			{
				if (!user.Settings.isEnabled)
					return false;
			}
			else if (userName.IndexOf("+") > -1)
			{
				string origUserName = userName;

				string[] pts = userName.Split('@');
				if (pts.Length < 2)
					return false;
				string addressPart = pts[0];

				pts = addressPart.Split('+');
				bool foundUser = false;

				// Tries the longest user part first: for 'a+b+c@d' it tries user 'a+b@d' with
				// folder 'c', then 'a@d' with folder 'b+c'. Underscores in the folder become
				// spaces, e.g. 'My_Mail' opens 'My Mail'.
				for (int i = pts.Length - 1; i > 0; i--)
				{
					userName = string.Join("+", pts, 0, i) + "@" + Parser.StripDomain(origUserName);
					folder = string.Join("+", pts, i, pts.Length - i).Replace("_", " ");

					if (mailman.GetUser(userName, ref user))
					{
						if (!user.Settings.isEnabled)
							return false;

						// A found user that is disabled ends the login; one without plus
						// addressing enabled does not stop the search, which moves on to a shorter
						// name.
						if (user.Settings.plusAddressingEnabled)
                        {
							foundUser = true;
							break;
						}
					}
				}

				// With no match the original name and the inbox are restored, so Login below
				// checks the name as typed.
				if (!foundUser)
				{
					userName = origUserName;
					folder = "inbox";
				}
			}

			// Password check first, then access through RequestMailbox; a mailbox that cannot be
			// granted fails the login like a bad password.
			if (!mailman.Login(userName, password))
				return false;
			
			if (mailman.RequestMailbox(userName, sessionID, true, out mailboxManager) != MailboxAccessReplyType.Success)
				return false;
			mailboxManager.sessionPingEvent += new SessionPingDelegate(MailboxPingHandler);

			// An unknown folder name gives a null mailbox and the login fails; the manager and
			// ping handler stay set and are released at teardown.
			if (folder == "inbox")
				mailbox = mailboxManager.Inbox;
			else
				mailbox = mailboxManager.GetMailbox(folder);

			if (mailbox == null)
				return false;

			// The last-login time is updated only after the folder has opened.
			mailman.LastLoginTimes.UpdateUser(userName);

			return true;
		}

		#endregion

		#region Private Class Methods

		/// <summary>
		/// This method expunges the messages marked for deletion from the users mailbox.
		/// </summary>
		private void Update()
		{
			// Passes an empty ArrayList to Expunge; nothing happens before login or without an
			// open mailbox.
			if (isAuthenticated && mailbox != null)
				mailbox.Expunge(new ArrayList());
		}

		/// <summary>
		/// Resets all messages.  Removes delete markers
		/// </summary>
		private void Reset()
		{
            // Only the entries in MessageList are cleared, so messages already flagged deleted
            // when the list was loaded stay deleted.
            if (mailbox == null)
                return;

			MailMessage mailMessage = null;
			for (int i=0; i<MessageList.Count; i++)
			{
				mailMessage = (MailMessage)MessageList[i];
				mailMessage.Flags.isDeleted = false;
			}

			// State is saved right away, so the cleared flags persist even without QUIT.
			mailbox.SaveState(true);
		}

		/// <summary>
		/// This method loads all messages that are not marked as deleted.
		/// It reports the total number of bytes.
		/// </summary>
		private void LoadMessageList()
		{
			// Rebuilt from a copy of mailbox.MessageArr, keeping its order and leaving out
			// messages already flagged deleted; with no mailbox the list stays empty and the size
			// zero.
			messageList = new ArrayList();
			messageListSize = 0;
            
            if (mailbox == null)
                return;

			MailMessage mailMessage=null;
			
			var allMessages = new System.Collections.Generic.List<MailMessage>(mailbox.MessageArr);
			for (int i = 0; i < allMessages.Count; i++)
			{
				mailMessage = allMessages[i];

				if (!mailMessage.Flags.isDeleted)
				{
					messageList.Add(mailMessage);
					messageListSize += mailMessage.Size;
				}
			}
		}

		/// <summary>
		/// Returns the zero-based index of the first message that has not been seen.
		///
		/// If all messages are seen 0 is returned.
		/// </summary>
		private uint GetMessageLast()
		{
			// Scans every message of the folder, deleted ones included, and returns the zero-based
			// index of the first unseen one; e.g. seen, seen, unseen gives 2. If every message is
			// seen, or the first is unseen, the result is 0.
			MailMessage mailMessage = null;
			var allMessages = new System.Collections.Generic.List<MailMessage>(mailbox.MessageArr);
			
			for (int i = 0; i < allMessages.Count; i++)
			{
				mailMessage = allMessages[i];

				if (!mailMessage.Flags.isSeen)
					return (uint)i;
			}
			
			return 0;
		}

		/// <summary>
		/// Returns the message count and size of messages that are not marked as deleted
		/// </summary>
		/// <param name="messageCount"></param>
		/// <param name="messagesSize"></param>
		private void GetMessageListInfo (out int messageCount, out int messagesSize)
		{
			// Rechecks the flag on each list entry, so DELE in this session lowers both totals;
			// the sizes sum in an int.
			messageCount = 0;
			messagesSize = 0;
	
			MailMessage mailMessage = null;
			for (int i = 0; i < MessageList.Count; i++)
			{
				mailMessage = (MailMessage)MessageList[i];
				if (!mailMessage.Flags.isDeleted)
				{
					messageCount++;
					messagesSize+=mailMessage.Size;
				}
			}
	
		}

		/// <summary>
		/// This method parses the command line into its command and argument components.
		/// </summary>
		/// <param name="commandLine">The full command and argument string.</param>
		/// <param name="command">The command parsed from the command line.</param>
		/// <param name="argsText">The arguments portion of the command line.</param>
		private void ParsePOPCommandLine(string commandLine, out string command, out string argsText)
		{
			command = "";
			argsText = "";
			// Trims and collapses runs of spaces, e.g. '  LIST   3 ' becomes 'LIST 3', giving
			// command 'LIST' and arguments '3'. A line with no space is all command with empty
			// arguments.
			commandLine = commandLine.Trim();
			while (commandLine.IndexOf("  ") != -1)
				commandLine = commandLine.Replace("  ", " ");
					     
			int spaceIndex = commandLine.IndexOf(' ');
			if (spaceIndex == -1)
			{
				command = commandLine;
			}
			else
			{
				command = commandLine.Substring(0,spaceIndex).Trim();
				argsText = commandLine.Substring(spaceIndex, commandLine.Length-spaceIndex).Trim();
			} 
		}

		/// <summary>
		/// This function removes the commandTextToRemove from the input.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="commandTextToRemove"></param>
		/// <returns></returns>
		public static string GetArgsText(string input, string commandTextToRemove)
		{
			// Drops as many leading characters as the command name has, whatever their case, then
			// trims; e.g. 'retr   5' gives '5'. Input shorter than the name comes back trimmed
			// only.
			string returnStr = input.Trim();
			if (returnStr.Length >= commandTextToRemove.Length)
				returnStr = returnStr.Substring(commandTextToRemove.Length).Trim();
			return returnStr;
		}

		/// <summary>
		/// Parses the IP out of the connection
		/// </summary>
		/// <param name="endpoint">String value in the form of {IP}:{Port Number}</param>
		/// <returns></returns>
		public static string ParseIPFromEndPoint( string endpoint ) 
		{
			int sepIndex = endpoint.IndexOf(":");
			if(sepIndex <= 1)
				return endpoint;

			return endpoint.Substring(0, sepIndex);
		}

		#endregion
	}
}

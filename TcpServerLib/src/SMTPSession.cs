/*
 * Runs one inbound SMTP conversation, from the greeting through envelope commands to spooling the
 * message body, and replies to every command through SendData. There are two ways to drive it. In
 * blocking mode, StartProcessing polls the socket and hands each line to ProcessCommand. In async
 * mode, the base class passes buffers to ProcessAsyncData between StartAsyncProcessing and
 * EndAsyncProcessing, and CheckAndPerformTimeOut is polled from outside. The handlers share the
 * envelope state (reversePath, forwardPath, the commandValidator flags, authentication) that
 * ResetState clears after each transaction, and any handler can set quit to end the session. DATA
 * writes a .hdr status file and a message file, filtering the body through a byte state machine
 * that finds the terminating dot line, removes stuffed dots and counts Received headers.
 */
using System;
using System.Data;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.IO;

using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.MailStore.Spam1;
using EvbeDex.ZallaLio.Utilities;
using TcpServerLib.SMTP;

namespace TcpServerLib
{
	/// <summary>
	/// Summary description for SMTPSession.
	/// </summary>
	public class SMTPSession : TcpSession
	{

		#region Delegates
		/// <summary>
		/// Event signature for domain size limit exceeded events
		/// </summary>
		public DomainSizeLimitExceededDelegate domainSizeLimitExceededEvent;

		/// <summary>
		/// Event signature for user size limit exceeded events
		/// </summary>
		public UserSizeLimitExceededDelegate userSizeLimitExceededEvent;

		/// <summary>
		/// Event signature for SpamBlock events
		/// </summary>
		public SpamBlockHandler spamBlockEvent;

		/// <summary>
		/// Event signature for greylist block event
		/// </summary>
		public SpamBlockHandler greyListBlockEvent;

		/// <summary>
		/// Event signature for greylist passed event
		/// </summary>
		public SpamBlockHandler greyListAllowEvent;

		/// <summary>
		/// Event signature for MessageReceived events
		/// </summary>
		public MessageReceivedDelegate messageReceivedEvent;

		/// <summary>
		/// Event signature for whitelisted events
		/// </summary>
		public WhiteListedIpDelegate whiteListedIpEvent;
		#endregion

		#region State Identifier
		/// <summary>
		/// The shared mail system, fetched in the constructor; every settings lookup, user or
		/// domain query and stat update goes through it.
		/// </summary>
		private Mailman mailman;

		/// <summary>
		/// Recipients accepted for the current transaction, keyed and valued by the address string
		/// shown to the client, so a repeated RCPT for the same address stores nothing new. It is
		/// cleared by ResetState and joined with commas into the spool header at DATA.
		/// </summary>
		private Hashtable forwardPath = new Hashtable();
		/// <summary>
		/// isAuthenticated is set by AUTH or by the auth-bypass check at session start.
		/// isSenderLocal and isAuthenticationRequired are set by MAIL from the sender's domain, and
		/// RCPT reads them to demand authentication before relaying.
		/// </summary>
		private bool isAuthenticated = false, isSenderLocal = false, isAuthenticationRequired = false;

		/// <summary>
		/// Session-wide total of bad commands; BadCommand ends the session when it reaches
		/// smtpMaxBadCommands. ResetState does not touch it, so RSET does not clear it.
		/// </summary>
		private int badCommandCount = 0;
		/// <summary>
		/// Number of NOOPs received so far; NOOP sleeps 500 ms times this value.
		/// </summary>
		private int noopCount = 0;

		/// <summary>
		/// true if session is allowed to time out
		/// </summary>
		public bool sessionTimeOutEnabled = true;

		/// <summary>
		/// Records which commands the sequence currently allows (HeloOK, MailFromOK, RcptToOK and
		/// the MayHandle checks). ResetState resets it but immediately sets HeloOK back to true.
		/// </summary>
		private SMTPCommandValidator commandValidator = new SMTPCommandValidator();
		/// <summary>
		/// Set by QUIT, fatal rejections and timeouts; the polling loop, the async path and the
		/// body reader all stop once it is true.
		/// </summary>
		private bool quit = false;
		/// <summary>
		/// Becomes true after the first accepted message and never goes back to false. Together
		/// with a non-empty reversePath, it decides whether the disconnect path runs the
		/// email-harvesting check.
		/// </summary>
		private bool messageReceived = false;
		/// <summary>
		/// Number of Received header lines seen in the message being transferred; it is compared
		/// with smtpMaxHopCount at the start of each received chunk.
		/// </summary>
		private int hopCount = 0;
		/// <summary>
		/// True when MAIL FROM or RCPT TO was written with a space after the colon. It is written
		/// into the spool header as the cmdspc line and cleared by ResetState.
		/// </summary>
		private bool cmdSpace = false;

		/// <summary>
		/// Holds the running count of consecutive refused recipients.
		/// CountBadConsecutiveRecipient_HasExceededLimit increments it, and it returns to zero
		/// whenever a recipient is accepted.
		/// </summary>
		private int _MaxBadConsecutiveRecipients = 0;

		/// <summary>
		/// Each chunk's byte count goes to the bandwidth stat, and on enterprise installs also to a
		/// performance counter.
		/// </summary>
		protected override void ReportBandwidth(int bandwidthUsage)
		{
			bandwidthStat.UpdateStat(bandwidthUsage);
			if (mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("SMTP In Bandwidth", bandwidthUsage);
		}

		/// <summary>
		/// Called on every forced close (timeouts, too many bad commands or recipients, spam or
		/// kill-list rejection, size or hop overflow), adding one per event to the termination
		/// stat.
		/// </summary>
		private void ReportTermination()
		{
			terminationStat.UpdateStat(1);
			if (mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("SMTP In Terminated Connections");
		}

		/// <summary>
		/// Sets what user and domain stats should be reported to (useful for whitelisted sessions)
		/// </summary>
		/// <param name="user"></param>
		public void SetStatsUser(string user)
		{
			// The domain is the part after the '@'. All three session stats are pointed at this
			// user and domain, so the later DoFinalReport calls attribute bandwidth, bad commands
			// and terminations to them.
			string domain = EvbeDex.Common.Parser.StripDomain(user);
			this.bandwidthStat.SetUserAndDomainToReportTo(user, domain);
			this.badCommandStat.SetUserAndDomainToReportTo(user, domain);
			this.terminationStat.SetUserAndDomainToReportTo(user, domain);
		}
		#endregion //State Identifier

		#region Helper Properties

		/// <summary>
		/// The ID assigned to this SMTP session
		/// </summary>
		public string SessionID { get { return this.sessionID; } }

		/// <summary>
		/// Reverse DNS name of the client, looked up when DATA starts and written into the Received
		/// header line.
		/// </summary>
		private string connectedHostName = "";
		/// <summary>
		/// Sender from the accepted MAIL command, lowercased by ParseEmailFromPath. It is empty
		/// before MAIL, after ResetState and for a null sender.
		/// </summary>
		private string reversePath = "";
		/// <summary>
		/// Login name after a successful AUTH, or "bypass" for an auth-bypassed IP; it is written
		/// to the spool header and used to attribute data-sent stats.
		/// </summary>
		private string authenticatedUsername = "";
		/// <summary>
		/// Starts at int.MaxValue, so there is no practical cap until MAIL from a local sender
		/// copies the domain's maxRecipients; RCPT applies the cap only when it is positive.
		/// </summary>
		private int maxRecipients = 2147483647;
		/// <summary>
		/// 
		/// </summary>
		public int commandIdleTimeOut = 80000;
		/// <summary>
		/// 
		/// </summary>
		public int sessionTimeOut = 300000;

		/// <summary>
		/// UTC offset text computed at session start; GetRFC822Date computes its own offset each
		/// time instead of reading this field.
		/// </summary>
		private string gmtOffsetStr = "";
		/// <summary>
		/// Results of the last sender spam check; DATA writes each one as a spamcheck line in the
		/// spool header.
		/// </summary>
		private SpamCheckResult[] spamCheckResults = new SpamCheckResult[0]; // need default value in case of exception
		/// <summary>
		/// Supplies a spool directory through NextPath when the proc folder is not in use.
		/// </summary>
		private SpoolManager spoolManager = new SpoolManager();
		/// <summary>
		/// Argument of the latest HELO or EHLO; it goes into the spool header when non-empty.
		/// </summary>
		private string heloText = "";
		/// <summary>
		/// Tick count at session start; the whole-session timeout is measured from it.
		/// </summary>
		private int startTickCount = 0;
		/// <summary>
		/// True when MAIL FROM carried an empty address; RCPT then applies the per-domain bounce
		/// throttle to that transaction.
		/// </summary>
		private bool isNullSender = false;
		/// <summary>
		/// While true, incoming buffers are message body rather than commands: ProcessAsyncData
		/// routes them to the spool writer and WaitForCRLF stops the base class from waiting for
		/// line ends.
		/// </summary>
		private bool asyncDataMode = false;

		/// <summary>
		/// File paths set by DATAAsync. Together with the fields below, they hold the async
		/// transfer state that must survive from one buffer to the next until DATAAsyncComplete.
		/// </summary>
		private string asyncSpoolFileName = null;
		private string asyncSpoolHeaderFilePath = null;
		private string asyncSpoolEmlFilePath = null;
		/// <summary>
		/// Tick of the last buffer received, refreshed by every ProcessAsyncData call;
		/// CheckAndPerformTimeOut measures idle time from it.
		/// </summary>
		private int asyncLastCommandTime = 0;
		/// <summary>
		/// Running body size across buffers, compared with maxMessageSizeInBytes and later reported
		/// as data sent.
		/// </summary>
		private int asyncTotalBytesReceived = 0;
		/// <summary>
		/// Once set, body bytes are still scanned for the terminator but no longer written, and
		/// DATAAsyncComplete reports failure.
		/// </summary>
		private bool asyncSessionFailed = false;
		/// <summary>
		/// Number of bytes recorded so far for the current header line in asyncLinePartBytes.
		/// </summary>
		private int asyncLinePartIndex = 0;
		/// <summary>
		/// Kept between buffers so that a terminator split across two chunks is still recognised.
		/// </summary>
		private SmtpDataState asyncDataState = SmtpDataState.LineStart;
		/// <summary>
		/// The first (up to 11) ordinary bytes of the current header line, enough to compare
		/// against "Received:".
		/// </summary>
		private byte[] asyncLinePartBytes = new byte[11];
		/// <summary>
		/// True until a blank line ends the header block; Received lines are counted only while it
		/// is true.
		/// </summary>
		private bool asyncProcessingHeader = true;
		/// <summary>
		/// Set when the size limit is exceeded during a transfer; DATAAsyncComplete sends it in
		/// preference to the errorText it is given.
		/// </summary>
		private string asyncErrorText = "";
		/// <summary>
		/// Writer on the open message file; it stays open across buffers and is closed and nulled
		/// by DATAAsyncComplete.
		/// </summary>
		private BinaryWriter asyncBw = null;

		/// <summary>
		/// Cache flag for IsConnectedIPWhiteListed, so the permanent-whitelist lookup runs at most
		/// once per session.
		/// </summary>
		private bool isConnectedIPWhiteListedSet = false;
		private bool isConnectedIPWhiteListed = false;
		/// <summary>
		/// The result is fixed for the whole connection, so a whitelist change only affects new
		/// connections.
		/// </summary>
		private bool IsConnectedIPWhiteListed
		{
			get
			{
				// Only do this check when the object is first created, then just remember it for the rest of the object
				//  lifetime.  The IsPermanentlyWhiteListed check is expensive and causes db hits so we'll avoid it if
				//  we can.
				if (!this.isConnectedIPWhiteListedSet)
				{
					this.isConnectedIPWhiteListed = this.mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(this.connectedIP);
					this.isConnectedIPWhiteListedSet = true;
					// The whitelisted event fires on the first evaluation whatever the result, not
					// only when the IP is actually whitelisted.
					if (this.whiteListedIpEvent != null) this.whiteListedIpEvent();
				}
				return this.isConnectedIPWhiteListed;
			}
		}

		/// <summary>
		/// Backing value for IsAuthBypassed. MAILAsync reads this field directly, which works
		/// because StartAsyncProcessing has already evaluated the property and filled it.
		/// </summary>
		private bool isAuthBypassed;
		private bool isAuthBypassedSet = false;

		private bool IsAuthBypassed
		{
			get
			{
				// Only do this check when the object is first created, then just remember it for the rest of the object
				//  lifetime.  Keep in mind this means the connection needs to be broken and re-created if a change is
				//  made, but that should be similar to how the permanent whitelist works.
				if (!this.isAuthBypassedSet)
				{
					// The client IP is checked once against the auth-bypass manager; a bypassed
					// session is treated as authenticated from the start.
					this.isAuthBypassed = this.mailman.settings.smtpAuthBypassManager.Check(this.connectedIP);
					this.isAuthBypassedSet = true;
				}
				return this.isAuthBypassed;
			}
		}

		/// <summary>
		/// Stats for bandwidth used
		/// </summary>
		public TcpSessionStat bandwidthStat = new TcpSessionStat(DomainStatType.SmtpInboundBandwidth, UserStatType.SmtpInboundBandwidth);
		/// <summary>
		/// Stats of bad commands
		/// </summary>
		public TcpSessionStat badCommandStat = new TcpSessionStat(DomainStatType.SmtpInboundBadCommands, UserStatType.SmtpInboundBadCommands);
		/// <summary>
		/// Stats of terminated connections
		/// </summary>
		public TcpSessionStat terminationStat = new TcpSessionStat(DomainStatType.SmtpInboundTerminatedConnections, UserStatType.SmtpInboundTerminatedConnections);

		/// <summary>
		/// Value indicate the current state of the SMTP session.
		/// </summary>
		public enum SmtpDataState
		{
			/// <summary>
			/// Normal state.
			/// </summary>
			None = 0,
			/// <summary>
			/// Prev char is CR char.
			/// </summary>
			LineStart = 1,
			/// <summary>
			/// Current line starts with "." char.
			/// </summary>
			FirstDot = 2
		};
		#endregion

		#region Public Functions

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sessionSettings"></param>
		public SMTPSession(TcpSessionSettings sessionSettings) : base(sessionSettings)
		{
			// Sends the 220 greeting straight from the constructor, so it is on the wire before
			// any processing starts, then converts the timeout settings into milliseconds.
			this.mailman = Mailman.Get();

			// Send greeting to client.
			SendData(string.Format("220 {0} {1}\r\n", this.mailman.settings.GetHostName(sessionSettings.ClientSocket.LocalEndPoint), this.mailman.settings.smtpHelloMessage));

			// Settings are in minutes and seconds: a 5-minute session timeout becomes 300000 ms,
			// and an 80-second idle timeout becomes 80000 ms.
			this.sessionTimeOut = this.mailman.settings.smtpSessionTimeout * 60 * 1000;
			this.sessionTimeOutEnabled = this.mailman.settings.smtpSessionTimeoutEnabled;
			this.commandIdleTimeOut = this.mailman.settings.smtpCommandIdleTimeout * 1000;

			if (this.mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("SMTP In New Connections");
		}

		/// <summary>
		/// Culls timed out sessions
		/// </summary>
		/// <returns>true if session timed out</returns>
		public override bool CheckAndPerformTimeOut()
		{
			// Idle check: with commandIdleTimeOut 80000 and the last buffer at tick 1000000, the
			// session times out once TickCount passes 1080000; a value of zero or less disables
			// it. Each branch sends 421 and returns true so the caller drops the session.
			if ((commandIdleTimeOut > 0 && Environment.TickCount > this.asyncLastCommandTime + commandIdleTimeOut))
			{
				SendData("421 Command timeout, closing transmission channel\r\n");
				ReportTermination();
				return true;
			}
			// The session timeout counts from StartAsyncProcessing, so it fires even on a busy
			// connection.
			if (sessionTimeOutEnabled && Environment.TickCount > this.startTickCount + this.sessionTimeOut)
			{
				SendData("421 Session timeout, closing transmission channel\r\n");
				ReportTermination();
				return true;
			}

			return false;
		}
		/// <summary>
		/// Processing asynchronously data that is comming from client
		/// </summary>
		/// <param name="memStream">Comming data</param>
		/// <returns>True if session should be terminated</returns>
		public override bool ProcessAsyncData(byte[] memStream)
		{
			// Every buffer, including message-body chunks, restarts the idle timer.
			this.asyncLastCommandTime = Environment.TickCount;

			// Is IP black listed and it is not a subport?
			if ((this.clientSocket.LocalEndPoint.ToString() != this.mailman.settings.SubPortIP + ":" + this.mailman.settings.SubPort.ToString() ||
				!this.mailman.settings.SubEnabled) &&
				(this.mailman.settings.AccessManagers_Smtp.IsBlackListedNoIncrement(this.connectedIP)))
			{
				// The blacklist is checked on every buffer except on the submission endpoint
				// (SubPortIP:SubPort) while submission is enabled. A blacklisted IP is dropped
				// with no reply.
				return true;
			}
			if (this.asyncDataMode)
			{
				string errorText = "";
				// In data mode the buffer is message body. When the writer reports the transfer
				// finished (terminator seen or fatal error), DATAAsyncComplete sends the final
				// reply, and the session continues unless quit was set.
				if (WriteSocketDataToSpoolAsync(memStream, ref errorText))
				{
					DATAAsyncComplete(!asyncSessionFailed, errorText);
					return this.quit;
				}
				else return false;
			}
			else
			{
				// In command mode one buffer may carry several pipelined commands. A single
				// trailing CRLF is removed and the rest is split on CRLF or bare CR, so "EHLO
				// a\r\nMAIL FROM:<x@y>\r\n" gives "EHLO a" and "MAIL FROM:<x@y>". Processing stops
				// at the first command that returns true.
				string smtpCommandText = Encoding.Default.GetString(memStream);
				if (smtpCommandText.EndsWith("\r\n")) smtpCommandText = smtpCommandText.Substring(0, smtpCommandText.Length - 2); // Fix value
				string[] smtpCommandTexts = smtpCommandText.Replace("\r\n", "\r").Split('\r');
				foreach (string atomSmtpCommandText in smtpCommandTexts)
				{
					if (ProcessAsyncCommand(atomSmtpCommandText.Trim()))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Processing one SMTP command as it was received as async data
		/// </summary>
		/// <param name="smtpCommandText"></param>
		/// <returns></returns>
		public bool ProcessAsyncCommand(string smtpCommandText)
		{
			string[] smtpCommands;
			string smtpCommand;
			string lowerCommandText;

			try
			{
				// Async dispatcher: the first space-separated word, uppercased, selects the
				// handler, and GetArgsText supplies the rest as its argument. Unlike
				// ProcessCommand, it uses MAILAsync and DATAAsync, handles STARTTLS, and returns
				// quit so any handler can end the session.
				lowerCommandText = smtpCommandText.ToLowerInvariant();
				// Only the form with a space after the colon sets cmdSpace; "MAIL FROM:<a@b>"
				// leaves it unchanged.
				if (lowerCommandText.StartsWith("mail from: ") || lowerCommandText.StartsWith("rcpt to: "))
					this.cmdSpace = true;

				smtpCommands = smtpCommandText.TrimStart().Split(' ');

				smtpCommand = smtpCommands[0].ToUpperInvariant();

				// Notify SMTP server of a new command sent by this client
				if (clientCommandEvent != null) clientCommandEvent(SessionID, smtpCommandText);

				// Every command is logged at verbose level with the client IP and session ID
				// before it runs.
				if (log != null) log.Add(String.Format("[{0}][{1}] cmd: {2}", this.connectedIP, this.sessionID, smtpCommandText), LogLevels.verbose);

				switch (smtpCommand)
				{
					case "HELO":
						HELO(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "EHLO":
						EHLO(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "AUTH":
						AUTH(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "MAIL":
						MAILAsync(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "RCPT":
						RCPT(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "DATA":
						DATAAsync(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "RSET":
						RSET(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "VRFY":
						VRFY(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "EXPN":
						EXPN(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "HELP":
						HELP();
						break;
					case "NOOP":
						NOOP();
						break;
					case "STARTTLS":
						STARTTLS();
						break;
					case "QUIT":
						QUIT(GetArgsText(smtpCommandText, smtpCommand));
						// QUIT always ends async command processing here, even when its arguments
						// were refused with 500.
						return true;
					default:
						// Unrecognised commands count toward the bad-command limit.
						BadCommand("500 command unrecognized\r\n");
						break;
				}
			}
			catch (Exception ex)
			{
				// A handler exception on a dropped connection ends the session quietly. Otherwise
				// the client gets 451, the error event and log are fed, and the session continues.
				if (!this.clientSocket.Connected)
				{
					return true;
				}
				SendData("451 Requested action aborted: error in processing\r\n");

				if (this.errorEvent != null) this.errorEvent(ex);

				LogException(ex);
			}
			return this.quit;
		}

		/// <summary>
		/// End processing of async data
		/// </summary>
		public override void EndAsyncProcessing()
		{
			// Runs when the async session ends. A transfer still in progress is completed as
			// failed, which marks the header "Failed  " and still renames a proc-folder message
			// file.
			if (this.asyncDataMode)
				DATAAsyncComplete(false, "");

			// A sender was accepted after the last reset but no message ever arrived. The
			// email-harvesting manager's IsBlackListed is called for this IP and its result is
			// discarded.
			if (!this.messageReceived && this.reversePath.Length > 0)
			{
				this.mailman.settings.AccessManagers_EmailHarvesting.IsBlackListed(this.connectedIP);
			}

			if (this.clientConnectionClosedEvent != null) this.clientConnectionClosedEvent(SessionID);

			// The stats flush their totals only after the socket closes, using the user and domain
			// last set by SetStatsUser.
			this.clientSocket.Close();
			this.bandwidthStat.DoFinalReport();
			this.terminationStat.DoFinalReport();
			this.badCommandStat.DoFinalReport();
			if (this.log != null) this.log.Add(string.Format("[{0}][{1}] disconnected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.normal);
		}

		/// <summary>
		/// Start processing of async data
		/// </summary>
		public override void StartAsyncProcessing()
		{
			// Both timers start here, and CheckAndPerformTimeOut compares against them from then
			// on.
			this.startTickCount = Environment.TickCount;
			this.asyncLastCommandTime = Environment.TickCount;

			try
			{
				// An inactive installation is raised as an exception so it shares the catch path
				// below. That path maps known messages to fixed log text, then sends 421 and
				// closes the socket.
				if (!this.mailman.IsActivated)
				{
					throw new Exception("smarter mail not activated");
				}
				if (log != null) log.Add(String.Format("[{0}][{1}] connected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.normal);
				System.TimeSpan ts = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
				// Minutes use the absolute value, so an offset of -3:30 gives "-0330" rather than
				// "-03-30".
				this.gmtOffsetStr = string.Format("{0:d2}{1:d2}", ts.Hours, Math.Abs(ts.Minutes));

				// A bypassed IP is treated as authenticated under the fixed name "bypass", which
				// also exempts it from spam blocking, greylisting and the submission-port rule.
				if (IsAuthBypassed)
				{
					this.isAuthenticated = true;
					this.authenticatedUsername = "bypass";
				}
			}
			catch (Exception e)
			{
				if (e.Message == "smarter mail not activated")
				{
					LogException(new Exception("SmarterMail not activated"));
				}
				else if (e.Message.StartsWith("IP is blocked:"))
				{
					LogException(new Exception("IP rejected"));
				}
				else LogException(e);
				try
				{
					// If the socket is already gone, the closed event is raised instead of
					// replying; any failure while doing this is swallowed.
					if (clientSocket.Connected)
					{
						SendData("421 Service not available, closing transmission channel\r\n");
						this.clientSocket.Close();
						return;
					}
					else
					{
						if (this.clientConnectionClosedEvent != null) this.clientConnectionClosedEvent(SessionID);
						this.clientSocket.Close();
						return;
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Processing of session without async
		/// </summary>
		public override void StartProcessing()
		{
			// Blocking mode: this thread polls the socket, reads one line at a time and dispatches
			// it through ProcessCommand. It stops when quit is set, a timeout fires or an
			// exception escapes, and the finally block always raises the closed event and closes
			// the socket.
			int lastCommandTick;
			string cmd = "";

			this.startTickCount = Environment.TickCount;

			try
			{
				if (!this.mailman.IsActivated)
				{
					throw new Exception("smarter mail not activated");
				}
				System.TimeSpan ts = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
				this.gmtOffsetStr = string.Format("{0:d2}{1:d2}", ts.Hours, ts.Minutes);

				// Same bypass handling as StartAsyncProcessing: the session starts out
				// authenticated as "bypass".
				if (IsAuthBypassed)
				{
					this.isAuthenticated = true;
					this.authenticatedUsername = "bypass";
				}

				// Get ticks for SMTP session idle timeout
				lastCommandTick = Environment.TickCount;

				// When nothing is buffered the loop sleeps 100 ms, so timeout checks run at
				// roughly that interval.
				do
				{
					// Any data in socket?
					if (clientSocket.Available > 0)
					{
						// Reads one line, waiting up to the idle timeout; a null result means no
						// usable line and nothing is dispatched.
						ReadLineFromSocket(commandIdleTimeOut, out cmd);

						if (cmd != null)
						{
							if (cmd.EndsWith("\r\n")) cmd = cmd.Substring(0, cmd.Length - 2); // Fix value
							string[] cmds = cmd.Replace("\r\n", "\r").Split('\r');
							foreach (string command in cmds)
							{
								// The loop stops on the quit flag, not on ProcessCommand's return
								// value, so a NOOP returning true does not end the session.
								ProcessCommand(command.Trim());
								if (this.quit) break;
							}
						}
						// Set last command tick.
						lastCommandTick = Environment.TickCount;
					}
					// Idle time is measured from the last line read; a timeout of zero or less
					// never fires.
					if (clientSocket.Available == 0)
					{
						// Is the SMTP session idle timeout expired?
						if (commandIdleTimeOut > 0 && Environment.TickCount > lastCommandTick + commandIdleTimeOut)
						{
							SendData("421 Command timeout, closing transmission channel\r\n");
							ReportTermination();
							break;
						}
						System.Threading.Thread.Sleep(100);
					}
					// The session timeout is measured from startTickCount and checked on every
					// pass, whether or not data arrived.
					if (sessionTimeOutEnabled && Environment.TickCount > this.startTickCount + this.sessionTimeOut)
					{
						SendData("421 Session timeout, closing transmission channel\r\n");
						ReportTermination();
						break;
					}
				} while (!this.quit);
				// Same email-harvesting check as EndAsyncProcessing, made when the loop ends
				// normally.
				if (!messageReceived && reversePath.Length > 0)
				{
					this.mailman.settings.AccessManagers_EmailHarvesting.IsBlackListed(this.connectedIP);
				}
			}
			catch (ThreadInterruptedException)
			{
				// DO NOTHING -- THREAD WAS EXPLICITLY CLOSED
			}
			catch (Exception e)
			{
				if (log != null)
				{
					if (e.Message == "smarter mail not activated") LogException(new Exception("SmarterMail not activated"));
					else if (e.Message.StartsWith("IP is blocked:")) LogException(new Exception("IP rejected"));
					else LogException(e);
				}
				try
				{
					if (clientSocket.Connected)
					{
						SendData("421 Service not available, closing transmission channel\r\n");
						return;
					}
					else
					{
						if (clientConnectionClosedEvent != null) clientConnectionClosedEvent(SessionID);
						return;
					}
				}
				catch { }
			}
			finally
			{
				///////////////////////////////////////////////////
				// Close connection									  
				///////////////////////////////////////////////////
				if (clientConnectionClosedEvent != null) clientConnectionClosedEvent(SessionID);
				clientSocket.Close();

				if (log != null) log.Add(String.Format("[{0}][{1}] disconnected at {2}", this.connectedIP, this.sessionID, DateTime.Now), LogLevels.normal);
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public override bool WaitForCRLF()
		{
			// do not wait for CRLF if already in data mode
			return !this.asyncDataMode;
		}
		/// <summary>
		/// Processing of one SMTP command
		/// </summary>
		/// <param name="smtpCommandText">SMTP command text</param>
		/// <returns>TRUE after QUIT, NOOP or a lost connection, otherwise FALSE.</returns>
		public bool ProcessCommand(string smtpCommandText)
		{
			// Blocking dispatcher. Like ProcessAsyncCommand, but MAIL and DATA read from the
			// socket themselves, and there is no STARTTLS case, so STARTTLS gets 500 as an unknown
			// command.
			string[] smtpCommands;
			string smtpCommand;
			string lowerCommandText;

			try
			{
				lowerCommandText = smtpCommandText.ToLowerInvariant();
				if (lowerCommandText.StartsWith("mail from: ") || lowerCommandText.StartsWith("rcpt to: "))
					this.cmdSpace = true;

				smtpCommands = smtpCommandText.TrimStart().Split(' ');

				smtpCommand = smtpCommands[0].ToUpperInvariant();

				// Notify SMTP server of a new command sent by this client
				if (clientCommandEvent != null) clientCommandEvent(SessionID, smtpCommandText);

				if (log != null) log.Add(String.Format("[{0}][{1}] cmd: {2}", this.connectedIP, this.sessionID, smtpCommandText), LogLevels.verbose);

				switch (smtpCommand)
				{
					case "HELO":
						HELO(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "EHLO":
						EHLO(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "AUTH":
						AUTH(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "MAIL":
						MAIL(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "RCPT":
						RCPT(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "DATA":
						DATA(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "RSET":
						RSET(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "VRFY":
						VRFY(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "EXPN":
						EXPN(GetArgsText(smtpCommandText, smtpCommand));
						break;
					case "HELP":
						HELP();
						break;
					case "NOOP":
						NOOP();
						// NOOP and QUIT return true and every other command returns false; the
						// polling loop ignores this value and checks quit instead.
						return true;
					case "QUIT":
						QUIT(GetArgsText(smtpCommandText, smtpCommand));
						return true;
					default:
						BadCommand("500 command unrecognized\r\n");
						break;
				}
			}
			catch (Exception ex)
			{
				// A disconnected socket returns true without replying; otherwise the client gets
				// 451 and the error is logged.
				if (!clientSocket.Connected)
				{
					return true;
				}
				SendData("451 Requested action aborted: error in processing\r\n");

				if (this.errorEvent != null) this.errorEvent(ex);

				LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Handler for STARTTLS command
		/// </summary>
		private void STARTTLS()
		{
			// STARTTLS is allowed only before TLS is active and when the listener's SSL setting is
			// of type TLS. The 220 goes out in plain text before the handshake. A failed handshake
			// is only logged and leaves isSSL false. Either way, ResetState discards the envelope
			// while keeping HeloOK.
			if (!isSSL && sslSetting != null && sslSetting.Type == "TLS")
			{
				SendData("220 Start TLS negotiation\r\n");
				try
				{
					this.convertToSSL(sslSetting);
					isSSL = true;
				}
				catch (Exception e)
				{
					if (log != null) log.Add(string.Format("[{0}][{1}] Exception negotiating TLS session: {2}", this.connectedIP, this.sessionID, e.ToString()), LogLevels.error);
				}
				ResetState();
			}
			else
			{
				SendData("503 TLS is not allowed\r\n");
			}
		}

		/// <summary>
		/// Handler for HELO command
		/// </summary>
		/// <param name="text">command text</param>
		private void HELO(string argsText)
		{
			// A second HELO or EHLO still gets its 250 line, but through BadCommand, so it counts
			// as a bad command and is replaced by 421 once the limit is reached.
			this.heloText = argsText.Trim();
			if (commandValidator.HeloOK)
			{
				BadCommand(string.Format("250 {0} Hello [{1}]\r\n", this.mailman.settings.GetHostName(this.clientSocket.LocalEndPoint), this.connectedIP));
			}
			else
			{
				SendData(string.Format("250 {0} Hello [{1}]\r\n", this.mailman.settings.GetHostName(this.clientSocket.LocalEndPoint), this.connectedIP));
			}
			commandValidator.HeloOK = true;
		}

		/// <summary>
		/// Handler for EHLO command
		/// </summary>
		/// <param name="text">command text</param>
		private void EHLO(string argsText)
		{
			// Builds a multi-line reply. For host H, client IP A, a 10485760-byte limit and TLS
			// available, it reads "250-H Hello [A]", "250-SIZE 10485760", "250-AUTH LOGIN
			// CRAM-MD5", "250-STARTTLS", "250 OK".
			this.heloText = argsText.Trim();
			string msgSize = "";
			// With no size limit (0 MB), the SIZE line carries no number.
			if (mailman.settings.maxMessageSizeInMB > 0)
			{
				msgSize = string.Format(" {0}", mailman.settings.maxMessageSizeInBytes);
			}
			string message;
			string authLoginText = "250-AUTH LOGIN CRAM-MD5";
			string startTLSText = "";

			// smtpNoAuthLogin drops LOGIN from the advertised list, and AUTH then refuses LOGIN
			// with 504.
			if (mailman.settings.smtpNoAuthLogin)
				authLoginText = "250-AUTH CRAM-MD5";

			// STARTTLS is advertised under the same condition that the STARTTLS handler checks.
			if (!this.isSSL && this.sslSetting != null && this.sslSetting.Type == "TLS")
				startTLSText = "250-STARTTLS\r\n";

			message = string.Format("250-{0} Hello [{1}]\r\n250-SIZE{2}\r\n{3}\r\n{4}250 OK\r\n", this.mailman.settings.GetHostName(this.clientSocket.LocalEndPoint), this.connectedIP, msgSize, authLoginText, startTLSText);


			if (commandValidator.HeloOK)
			{
				BadCommand(message);
			}
			else
			{
				SendData(message);
			}
			commandValidator.HeloOK = true;
		}

		/// <summary>
		/// MAIL FROM async
		/// </summary>
		/// <param name="message"></param>
		private void MAILAsync(string message)
		{
			string errMsg;
			// Async MAIL handler. It checks sequence and submission-port authentication, parses
			// FROM: and SIZE=, and applies the size limit, the kill list and the local domain's
			// auth rule. It then either runs spam checks on a worker thread or goes straight to
			// MAILAsyncEnd, which sends the reply and records the sender.
			if (!commandValidator.MayHandleMAIL)
			{
				// When MAIL is not allowed at this point, the 503 text says whether a sender is
				// already set.
				if (commandValidator.MailFromOK)
				{
					errMsg = "503 Sender already specified\r\n";
				}
				else
				{
					errMsg = "503 Bad sequence of commands\r\n";
				}
				BadCommand(errMsg);
				return;
			}

			// Submission port and user is not authenticated?
			if (this.mailman.settings.SubPort == this.localPort &&
				this.mailman.settings.SubPortIP == this.localIP &&
				!this.isAuthenticated)
			{
				// On the submission endpoint an unauthenticated client is refused; this reply is
				// sent directly and does not count as a bad command.
				SendData("550 This is a submission only port. You must authenticate before sending mail\r\n");
				return;
			}

			string senderAddressLine = "";
			string senderEmailAddress = "";
			long size = 0;
			bool fromFound = false;

			Domain senderDomain = null;

			// mail from:<example@domain.com>
			foreach (Parameter param in ParameterParser.Parse(message, new string[] { "FROM:", "SIZE=" }, new string[] { ":", "=" }))
			{
				// Parameters are matched by name including their separator; the last FROM: wins
				// and also sets isSenderLocal.
				switch (param.Name.ToUpperInvariant())
				{
					case "FROM:":
						senderAddressLine = param.ValueStr;
						senderEmailAddress = ParseEmailFromPath(senderAddressLine);
						isSenderLocal = this.mailman.ValidateSender(senderEmailAddress);
						fromFound = true;
						break;
					case "SIZE=":
						try
						{
							// A SIZE that is not a whole number is reported through BadCommand as
							// a syntax error.
							size = Convert.ToInt64(param.ValueStr);
						}
						catch
						{
							BadCommand("501 Size parameter isn't specified. Syntax:{MAIL FROM:<address> [SIZE=msgSize]}\r\n");
							return;
						}
						break;
				}
			}
			// The size check runs before the FROM: check and only when maxMessageSizeInMB is
			// non-zero. With a 10485760-byte limit, "SIZE=20000000" gets 552 even if FROM: is
			// missing.
			if ((this.mailman.settings.maxMessageSizeInMB != 0) && (size > this.mailman.settings.maxMessageSizeInBytes))
			{
				SendData(string.Format("552 Message size exceeds maximum allowed size of {0}\r\n", this.mailman.settings.maxMessageSizeInBytes));
				return;
			}

			if (!fromFound)
			{
				BadCommand("501 Required param FROM: is missing. Syntax{MAIL FROM:<address> [SIZE=msgSize]}\r\n");
				return;
			}
			senderEmailAddress = ParseEmailFromPath(senderAddressLine);

			// A kill-listed sender gets 550 and the session ends.
			if (this.mailman.settings.killListManager.IsBlocked(senderEmailAddress))
			{
				SendData("550 Sender is not allowed.\r\n");
				this.quit = true;
				ReportTermination();
				return;
			}

			// For a sender in a local domain, this records whether SMTP auth is required and the
			// recipient cap. With EnforceSMTPAuth on, an unauthenticated sender is refused here at
			// MAIL time.
			if (isSenderLocal && this.mailman.GetDomain(StripDomain(senderEmailAddress), out senderDomain))
			{
				this.isAuthenticationRequired = senderDomain.settings.isSmtpAuthRequired;
				this.maxRecipients = senderDomain.settings.maxRecipients;
				if (isAuthenticationRequired && !isAuthenticated && !isAuthBypassed && this.mailman.settings.EnforceSMTPAuth)
				{
					SendData("550 Authentication is required for relay\r\n");
					return;
				}
			}
			// Cleared so that the spool header reflects only checks run for this sender.
			spamCheckResults = new SpamCheckResult[0];
			if (this.mailman.settings.spamSmtpBlockingEnabled && !this.isAuthenticated && !this.IsConnectedIPWhiteListed
				&& !IsAuthBypassed)
			{
				// The checks run on a new thread named after the sender, which is how
				// IsSenderASpammerAsync gets the address. Join blocks until both the checks and
				// MAILAsyncEnd have finished, so the reply is sent before this method returns.
				ThreadStart threadDelegate = new ThreadStart(this.IsSenderASpammerAsync);
				Thread worker = new Thread(threadDelegate);
				worker.Name = senderEmailAddress;
				worker.Start();
				worker.Join();
			}
			else
			{
				// Authenticated, whitelisted or bypassed clients skip spam checks and go on with
				// an empty result set.
				MAILAsyncEnd(senderEmailAddress, new SpamCheckResult[0]);
			}
		}
		/// <summary>
		/// Checking sender name for spam. This is async methods.
		/// The sender name for checking is taken from the name of the current thread.
		/// </summary>
		private void IsSenderASpammerAsync()
		{
			// Builds the list of enabled checks (reverse DNS, "_SPF", each SMTP-enabled IP4r
			// lookup), runs them for this sender and the client IP, and keeps the results in
			// spamCheckResults for the spool header. Any failure leaves an empty result set, and
			// the sender is then judged on that.
			string sender;
			sender = Thread.CurrentThread.Name;
			spamCheckResults = new SpamCheckResult[0];
			try
			{
				ArrayList methodNamesList = new ArrayList();

				if (mailman.settings.spamCheckReverseDnsSmtpEnabled)
				{
					methodNamesList.Add("REVERSE DNS LOOKUP");
				}
				if (mailman.settings.spfSettings.smtpEnabled)
					methodNamesList.Add("_SPF");

				foreach (Ip4rLookup lookup in this.mailman.settings.spamIp4rLookups)
				{
					if (lookup.smtpEnabled) methodNamesList.Add(lookup.name);
				}

				string[] methods = (string[])methodNamesList.ToArray(typeof(string));

				SpamCheckArgs args = new SpamCheckArgs();
				args.sender = sender;
				args.sendersIp = this.connectedIP;

				spamCheckResults = SpamChecks.RunChecks(methods, args);

			}
			catch
			{
				spamCheckResults = new SpamCheckResult[0];
			}
			try
			{
				// The verdict is reached on this worker thread; exceptions are logged here because
				// nothing further up the thread would see them.
				MAILAsyncEnd(sender, spamCheckResults);
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		/// <summary>
		/// The MAIL async end
		/// </summary>
		/// <param name="sendersEmail">Senders e-mail</param>
		/// <param name="results">Results of spam checks</param>
		private void MAILAsyncEnd(string sendersEmail, SpamCheckResult[] results)
		{
			// Collects failed check names for the log, and an SPF failure also shows its result.
			// Failed reverse DNS and SPF with result R give "REVERSE DNS LOOKUP, _SPF (R)" once
			// the trailing ", " is trimmed.
			string failedChecks = "";
			foreach (SpamCheckResult result in results)
			{
				if (SpamChecks.DidSpamCheckFail(result))
				{
					if (result.name.ToUpperInvariant() == "_SPF")
						failedChecks += result.name + " (" + result.result + "), ";
					else failedChecks += result.name + ", ";
				}
			}
			failedChecks = failedChecks.Trim(',', ' ');
			int spamWeight = SpamChecks.GetGlobalSpamWeight(results);
			// A combined weight at or above spamSmtpBlockThreshold rejects the sender with 554 and
			// ends the session; the spam block event carries the session ID.
			if (spamWeight >= this.mailman.settings.spamSmtpBlockThreshold)
			{
				SendData("554 Sending address not accepted due to spam filter\r\n");
				try
				{
					if (this.log != null) this.log.Add(string.Format("[{0}][{1}] Mail rejected due to SMTP Spam Blocking: {2}", this.connectedIP, this.sessionID, failedChecks), LogLevels.forensic);
				}
				catch
				{
				}
				this.quit = true;
				ReportTermination();
				if (this.spamBlockEvent != null) this.spamBlockEvent(this.sessionID);
				return;
			}
			// ResetState must run first, because it clears reversePath and the validator, which
			// are then set for the new transaction.
			ResetState();
			commandValidator.MailFromOK = true;
			reversePath = sendersEmail;

			// An empty address (MAIL FROM:<>) marks a null sender, which RCPT uses for bounce
			// throttling and which is never greylisted.
			this.isNullSender = sendersEmail.Trim().Length == 0;
			SendData("250 OK <" + sendersEmail + "> Sender ok\r\n");

			// Only update stats if this is a local sender
			if (sendersEmail.Length > 0 && mailman.IsLocalAddress(sendersEmail))
			{
				// Connection stats count only once per session and only for a non-empty local
				// sender, who also becomes the stats owner.
				ReportNewConnection(sendersEmail);
				this.SetStatsUser(sendersEmail);
			}
		}
		/// <summary>
		/// Handler for MAIL command
		/// </summary>
		/// <param name="message">command text</param>
		private void MAIL(string message)
		{
			// Blocking MAIL handler with the same steps as MAILAsync, with two differences: the
			// local domain's auth requirement is only recorded here and enforced later in RCPT,
			// and spam checks run inline through IsSenderASpammer.
			if (!commandValidator.MayHandleMAIL)
			{
				string errMsg;
				if (commandValidator.MailFromOK)
				{
					errMsg = "503 Sender already specified\r\n";
				}
				else
				{
					errMsg = "503 Bad sequence of commands\r\n";
				}
				BadCommand(errMsg);
				return;
			}

			// Submission port and user is not authenticated?
			if (this.mailman.settings.SubPort == this.localPort && this.mailman.settings.SubPortIP == this.localIP &&
				!this.isAuthenticated)
			{
				SendData("550 This is a submission only port. You must authenticate before sending mail\r\n");
				return;
			}

			string senderAddressLine = "";
			string senderEmailAddress = "";
			long size = 0;
			bool fromFound = false;

			Domain senderDomain = null;

			// mail from:<example@domain.com>
			foreach (Parameter param in ParameterParser.Parse(message, new string[] { "FROM:", "SIZE=" }, new string[] { ":", "=" }))
			{
				switch (param.Name.ToUpperInvariant())
				{
					case "FROM:":
						senderAddressLine = param.ValueStr;
						senderEmailAddress = ParseEmailFromPath(senderAddressLine);
						isSenderLocal = this.mailman.ValidateSender(senderEmailAddress);
						fromFound = true;
						break;
					case "SIZE=":
						try
						{
							size = Convert.ToInt64(param.ValueStr);
						}
						catch
						{
							BadCommand("501 Size parameter isn't specified. Syntax:{MAIL FROM:<address> [SIZE=msgSize]}\r\n");
							return;
						}
						break;
				}
			}
			if ((this.mailman.settings.maxMessageSizeInMB != 0) && (size > this.mailman.settings.maxMessageSizeInBytes))
			{
				SendData(string.Format("552 Message size exceeds maximum allowed size of {0}\r\n", this.mailman.settings.maxMessageSizeInBytes));
				return;
			}

			if (!fromFound)
			{
				BadCommand("501 Required param FROM: is missing. Syntax{MAIL FROM:<address> [SIZE=msgSize]}\r\n");
				return;
			}
			senderEmailAddress = ParseEmailFromPath(senderAddressLine);

			if (this.mailman.settings.killListManager.IsBlocked(senderEmailAddress))
			{
				SendData("550 Sender is not allowed.\r\n");
				this.quit = true;
				ReportTermination();
				return;
			}

			if (isSenderLocal && this.mailman.GetDomain(StripDomain(senderEmailAddress), out senderDomain))
			{
				this.isAuthenticationRequired = senderDomain.settings.isSmtpAuthRequired;
				this.maxRecipients = senderDomain.settings.maxRecipients;
			}
			spamCheckResults = new SpamCheckResult[0]; // init to avoid possible exceptions later
			string failedChecks;
			if (this.mailman.settings.spamSmtpBlockingEnabled && !isAuthenticated && !IsConnectedIPWhiteListed
				&& !IsAuthBypassed)
			{
				// A sender at or above the spam threshold gets 554, the failed checks are logged
				// at forensic level, and the session ends.
				if (IsSenderASpammer(senderEmailAddress, out failedChecks))
				{
					SendData("554 Sending address not accepted due to spam filter\r\n");
					try
					{
						if (log != null) log.Add(String.Format("[{0}][{1}] Mail rejected due to SMTP Spam Blocking: {2}", this.connectedIP, this.sessionID, failedChecks), LogLevels.forensic);
					}
					catch { }
					this.quit = true;
					ReportTermination();
					if (this.spamBlockEvent != null) this.spamBlockEvent(this.sessionID);
					return;
				}
			}
			// The envelope is reset before the new sender is recorded, as in MAILAsyncEnd.
			ResetState();
			SendData("250 OK <" + senderEmailAddress + "> Sender ok\r\n");
			reversePath = senderEmailAddress;
			commandValidator.MailFromOK = true;

			// Unlike MAILAsyncEnd, stats here follow isSenderLocal from the FROM: parse.
			if (isSenderLocal)
			{
				ReportNewConnection(senderEmailAddress);
				this.SetStatsUser(senderEmailAddress);
			}
		}

		/// <summary>
		/// Handler of RCPT command
		/// </summary>
		/// <param name="argsText">Command text</param>
		private void RCPT(string argsText)
		{
			// RCPT is refused with 503 unless the validator allows it, that is, after an accepted
			// MAIL.
			if (!commandValidator.MayHandleRCPT)
			{
				BadCommand("503 Bad sequence of commands\r\n");
				return;
			}
			// The count already accepted is compared with maxRecipients before this one is parsed;
			// a cap of zero or less is ignored.
			if (maxRecipients > 0)
			{
				if (forwardPath.Count > maxRecipients)
				{
					BadCommand("452 Too many recipients\r\n");
					return;
				}
			}
			string to = "";
			string recipientEmailAddress = "";
			long size = 0;
			bool toFound = false;

			// The destination may be relayed when an authenticated client is allowed to relay by
			// setting or the sender is allowed to relay, and also, just below, when the client IP
			// is permanently whitelisted.
			bool isDestinationRelayable = (isAuthenticated && this.mailman.settings.smtpAuthBypassRelay) || this.mailman.IsRelayAllowed(reversePath);
			MailboxManager mailboxManager = null;

			// If remote IP is whitelisted, then don't perfrom relay connection test
			if (!isDestinationRelayable && this.IsConnectedIPWhiteListed)
				isDestinationRelayable = true;

			Parameter[] parameters;
			// ParseRecipientArguments produces the parameters used below; their names carry no
			// separator ("TO", "SIZE"), unlike those in MAIL.
			if (!ParameterParser.ParseRecipientArguments(argsText, out parameters))
			{
				BadCommand("501 Syntax error. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
				return;
			}

			ParameterParser.Parse(argsText, new string[] { "TO:", "SIZE=" }, new string[] { ":", "=" });
			foreach (Parameter param in parameters)
			{
				switch (param.Name.ToUpperInvariant())
				{
					case "TO":
						// An empty TO or SIZE value, or a SIZE that is not a whole number, is a
						// syntax error counted through BadCommand.
						if (param.ValueStr.Length == 0)
						{
							BadCommand("501 Recipient address isn't specified. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
							return;
						}
						else
						{
							to = param.ValueStr;
							toFound = true;
						}
						break;
					case "SIZE":
						if (param.ValueStr.Length == 0)
						{
							BadCommand("501 Size parameter isn't specified. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
							return;
						}
						else
						{
							try
							{
								size = Convert.ToInt64(param.ValueStr);
							}
							catch
							{
								BadCommand("501 Size parameter isn't specified. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
								return;
							}
						}
						break;
				}
			}

			if (!toFound)
			{
				BadCommand("501 Required param TO: is missing. Syntax:{RCPT TO:<address> [SIZE=msgSize]}\r\n");
				return;
			}
			// Single quotes around the address are dropped before the address is extracted.
			// tempRecipient keeps this extracted form; it is what replies show and what
			// forwardPath stores.
			string tempTo = to.Trim(new char[] { '\'' });
			recipientEmailAddress = ParseEmailFromPath(tempTo);

			// webAddress is the recipient's domain part, used to rebuild plus-address candidates
			// and to look up forwarding and MX records.
			string webAddress = StripDomain(recipientEmailAddress), tempRecipient = recipientEmailAddress;
			bool plusAddressingEnabled = false;

			Domain recipientDomain = null;
			User recipientUser = null;

			// strip off anything after a '+' sign if the user exists, so recipientEmailAddress exists stays correct when looking up the user early on
			while (mailman.IsLocalAddress(recipientEmailAddress))
			{
				// if the user exists, break out of this while loop
				if (mailman.GetUser(recipientEmailAddress, ref recipientUser))
					break;

				// otherwise continue checking for possible plus addresses
				if (recipientEmailAddress.IndexOf("+") == -1) // no more to this address, break out of while loop.
					break;
				// Plus-address search for a local address that is not an existing user. For
				// "ann+news+x@D", it tries "ann+news@D", then "ann@D", and stops at the first user
				// that exists and has plus addressing enabled. A user found without that setting
				// does not stop the inner loop; the outer check then finds the user and exits, and
				// the original address is restored below.
				string[] arr = recipientEmailAddress.Split('@');
				if (arr.Length < 1)
					break; // problem with the email address, just continue with it as is.

				string mailboxName;
				mailboxName = arr[0];
				arr = mailboxName.Split('+');
				for (int n = arr.Length - 1; n > 0; n--)
				{
					// combine the first arr.Length - 1 subparts, to check for a user (the 0th subpart
					//  would be the entire string before any plus sign, up to arr.Length - 2 would be
					//  one short of the entire string, to exclude the last plus sign part.
					string superstring = String.Join("+", arr, 0, n);
					recipientEmailAddress = superstring + "@" + webAddress;
					// check for the existence of the current recipientEmailAddress as a local user, when we find a
					//  match and we know plus addressing is enabled for that user, we can break out of this loop
					//  and of the outer loop (to make sure we don't find a sub-user), using what we have.  If we
					//  don't have a qualifying user found, we'll just not set the above break flag, which should
					//  continue the looping and send us out the bottom where we just revert to the tempRecipient
					//  value we got from the protocol.
					if (mailman.GetUser(recipientEmailAddress, ref recipientUser) && recipientUser.Settings.plusAddressingEnabled)
					{
						plusAddressingEnabled = true;
						break;
					}
				}
			} // end while


			/////////////////////////////////////////////////////
			// LOCAL DOMAIN RECIPIENT
			// Check local recipients.
			/////////////////////////////////////////////////////
			if (!plusAddressingEnabled) // revert to old recipientEmailAddress if a proper match for subaddresing was not found.
				recipientEmailAddress = tempRecipient;

			// Local recipient: existence, account state and quota checks. The first failure
			// replies and returns without adding the recipient.
			if (mailman.IsLocalAddress(recipientEmailAddress))
			{
				//Check mailbox size,account active status,account isEmailEnabled status
				mailman.GetDomain(StripDomain(recipientEmailAddress), out recipientDomain);
				mailman.GetUser(recipientEmailAddress, ref recipientUser);
				mailman.GetMailboxManager(recipientEmailAddress, out mailboxManager);

				bool pofound = false;

				// pofound is true when the domain's catch-all accepts any user and the catch-all
				// mailbox exists, so unknown local parts are then accepted.
				if (recipientDomain.settings.caRestrictionLevel == CatchAllRestrictionLevel.AnyUserWithinThisDomain && recipientDomain != null)
				{
					pofound = mailman.Exists(string.Format("{0}@{1}", recipientDomain.settings.catchAll, recipientDomain.name));
				}

				// An unknown recipient is refused unless it starts with postmaster@ or a catch-all
				// applies; each refusal counts toward the consecutive bad-recipient limit.
				if (!mailman.Exists(recipientEmailAddress) && recipientDomain != null && !recipientEmailAddress.StartsWith("postmaster@") && !pofound)
				{
					SendData("550 <" + tempRecipient + "> No such user here\r\n");
					if (CountBadConsecutiveRecipient_HasExceededLimit())
						SignalEndSession_MaxBadRecipients();
					return;
					// do not fall through, nothing left to do with this recipient.
				}
				if (mailboxManager != null)
				{
					if (recipientUser != null)
					{
						// A disabled user is refused only when the destination is not relayable
						// and no catch-all applies.
						if (!recipientUser.Settings.isEnabled && (!isDestinationRelayable && !pofound)) //if1.1
						{
							SendData("550 <" + tempRecipient + "> No such user here\r\n");
							if (CountBadConsecutiveRecipient_HasExceededLimit())
								SignalEndSession_MaxBadRecipients();
							return;
							// do not fall through, nothing left to do with this recipient.
						}
						// Mailbox size in bytes is converted to whole megabytes: 52428800 bytes is
						// 50, so with a limit of 50 the recipient is refused with the configured
						// response code, while 52000000 bytes counts as 49.
						if (recipientUser.maxMailboxSize > 0 && (mailboxManager.Size / 1048576) >= recipientUser.maxMailboxSize) // if 1.2
						{
							SendData(string.Format("{0} <{1}> Mailbox size limit exceeded\r\n", mailman.settings.smtpResponseCode_mailboxSizeExceeded, tempRecipient));
							if (this.userSizeLimitExceededEvent != null) this.userSizeLimitExceededEvent(recipientEmailAddress);
							return;
							// do not fall through, nothing left to do with this recipient.
						}
					}
					if (recipientDomain != null)
					{
						if (!recipientDomain.settings.isEnabled && !isDestinationRelayable) // if2.1
						{
							SendData("550 <" + tempRecipient + "> No such user here\r\n");
							if (CountBadConsecutiveRecipient_HasExceededLimit())
								SignalEndSession_MaxBadRecipients();
							return;
							// do not fall through, nothing left to do with this recipient.
						}
						// Domain size divided by 1024 must exceed maxSize for a 452 refusal; the
						// size-limit event gets the domain name.
						if (recipientDomain.settings.maxSize > 0 && ((recipientDomain.Size / 1024) > recipientDomain.settings.maxSize)) // if2.2
						{
							SendData(string.Format("452 <{0}> Domain size limit exceeded\r\n", tempRecipient));
							if (this.domainSizeLimitExceededEvent != null) this.domainSizeLimitExceededEvent(recipientDomain.name);
							return;
							// do not fall through, nothing left to do with this recipient.
						}
						// The SIZE parameter divided by 1024 is compared with the domain's
						// maxMessageSize. Without a SIZE parameter the size is 0 and this never
						// refuses.
						if ((size / 1024) > recipientDomain.settings.maxMessageSize) // if2.3
						{
							SendData("552 Message exceeds allowed size\r\n");
							return;
							// do not fall through, nothing left to do with this recipient.
						}
					}
				}

				bool bypassGreylisting = false;
				Alias alias = null;

				// An alias marked to bypass the greylist exempts this recipient from greylisting.
				if (mailman.GetAlias(recipientEmailAddress, out alias))
				{
					bypassGreylisting = alias.BypassGreylist;
				}

				// Bounces (null sender) to a domain with an hourly bounce limit are throttled:
				// once throttled, 552; otherwise each accepted bounce recipient reports one toward
				// the limit. Authenticated and whitelisted clients are exempt.
				if (this.isNullSender && recipientDomain != null && recipientDomain.settings.maxBouncesReceivedPerHourEnabled && !isAuthenticated && !IsConnectedIPWhiteListed)
				{
					if (ThrottleHelper.CheckIsThrottled(recipientDomain))
					{
						SendData("552 Domain has received too many bounces\r\n");
						return;
					}
					ThrottleHelper.ReportThrottleValue(recipientDomain, 1);
				}

				////////////////////////////////////////////////////////////////////////////////////
				//Check greylisting
				////////////////////////////////////////////////////////////////////////////////////
				bool shouldGreylist = mailman.settings.greyList_Enabled && !recipientDomain.settings.bypassGreyListing;
				// Greylisting applies when it is enabled globally and the recipient's domain does
				// not bypass it.
				bool disableGreylisting = false;
				bool isRecipientEmailWhitelisted = false;
				bool greyListIPWhiteListed = false;
				if (shouldGreylist)
				{
					if (recipientDomain != null)
					{
						// The sender is checked against the domain's whitelist first, then the
						// user's. The user's own greylist opt-out counts only when user overrides
						// are enabled.
						isRecipientEmailWhitelisted = recipientDomain.settings.emailWhitelist.IsWhitelisted(reversePath);
					}
					if (!isRecipientEmailWhitelisted && recipientUser != null)
					{
						isRecipientEmailWhitelisted = recipientUser.Settings.emailWhitelist.IsWhitelisted(this.reversePath);

						if (mailman.settings.greyList_UserOverrideEnabled)
						{
							disableGreylisting = recipientUser.Settings.disableGreylisting;
						}
					}

					try
					{
						greyListIPWhiteListed = mailman.greyListBypassManager.Check(this.connectedIP);

						foreach (IPAccess lst in mailman.settings.GreyList_IPAccessList)
						{
							if (greyListIPWhiteListed)
								break;
							var arr = lst.ip.Trim(' ', '-').Split('-');
							if (arr.Length == 2)
							{
								var range = new IPRange(arr[0], arr[1]);
								if (range.CheckIP(this.connectedIP))
								{
									greyListIPWhiteListed = true;
									break;
								}
							}
							else if ((this.connectedIP == lst.ip.Trim()))
							{
								greyListIPWhiteListed = true;
								break;
							}
						}
					}
					catch
					{
					}
				}

				// The greylist store is consulted only when nothing exempts the client and the
				// sender is non-empty, so null senders are never greylisted.
				if (!bypassGreylisting && shouldGreylist && !IsConnectedIPWhiteListed && !IsAuthBypassed && !isAuthenticated
					&& !greyListIPWhiteListed && !disableGreylisting
					&& !isRecipientEmailWhitelisted && reversePath.Trim().Length > 0)
				{
					TimeSpan gldelay = TimeSpan.Zero;
					// A blocked triple of IP, sender and recipient gets 451 with the remaining
					// delay rounded to whole seconds (299.6 becomes 300). A passing triple is
					// recorded as accepted.
					if (mailman.greyListManager.IsBlocked(this.connectedIP, this.reversePath, recipientEmailAddress, out gldelay))
					{
						SendData("451 Greylisted, please try again in " + Math.Round(gldelay.TotalSeconds) + " seconds\r\n");
						ReportGreyListingResult(recipientEmailAddress, false);
						return;
					}
					else
					{
						ReportGreyListingResult(recipientEmailAddress, true);
						mailman.greyListManager.MessageAccepted(this.connectedIP, this.reversePath, recipientEmailAddress);
					}
				}
			}
			else
			{
				////////////////////////////////////////////////////////////////////////////////////
				// DOMAIN FORWARDING RECIPIENT
				// Check for a domain forwarding.
				////////////////////////////////////////////////////////////////////////////////////

				string forwardTarget = null;
				bool isOptional = false;

				// A non-local domain with a forwarding target is accepted without the relay check,
				// and optional forwards skip greylisting. The exemptions otherwise match the local
				// branch, but with no sender whitelist or user opt-out.
				if (mailman.settings.domainForwarding.GetTargetAddressWithGreylisting(webAddress, ref forwardTarget, ref isOptional))
				{
					bool localShouldGreylist = mailman.settings.greyList_Enabled;
					bool localIsRecipientEmailWhiteListed = false;
					bool localGreyListIPWhiteListed = false;

					if (localShouldGreylist)
					{
						try
						{
							localGreyListIPWhiteListed = mailman.greyListBypassManager.Check(this.connectedIP);

							foreach (IPAccess lst in mailman.settings.GreyList_IPAccessList)
							{
								if (localGreyListIPWhiteListed)
									break;
								var arr = lst.ip.Trim(' ', '-').Split('-');
								if (arr.Length == 2)
								{
									var range = new IPRange(arr[0], arr[1]);
									if (range.CheckIP(this.connectedIP))
									{
										localGreyListIPWhiteListed = true;
										break;
									}
								}
								else if ((this.connectedIP == lst.ip.Trim()))
								{
									localGreyListIPWhiteListed = true;
									break;
								}
							}
						}
						catch
						{
						}
					}
					if (!isOptional && localShouldGreylist && !IsConnectedIPWhiteListed && !IsAuthBypassed && !isAuthenticated
						&& !localGreyListIPWhiteListed && !localIsRecipientEmailWhiteListed && reversePath.Trim().Length > 0)
					{
						TimeSpan gldelay = TimeSpan.Zero;
						if (mailman.greyListManager.IsBlocked(this.connectedIP, this.reversePath, recipientEmailAddress, out gldelay))
						{
							SendData("451 Greylisted, please try again in " + Math.Round(gldelay.TotalSeconds) + " seconds\r\n");
							ReportGreyListingResult(recipientEmailAddress, false);
							return;
						}
						else
						{
							ReportGreyListingResult(recipientEmailAddress, true);
							mailman.greyListManager.MessageAccepted(this.connectedIP, this.reversePath, recipientEmailAddress);
						}
					}
				}
				else
				{
					////////////////////////////////////////////////////////////////////////////////////
					// NON-LOCAL DOMAIN RECIPIENT
					// Check local relay.
					////////////////////////////////////////////////////////////////////////////////////

					// Smarthost relay
					bool isRemote = false;
					// A non-local, non-forwarded destination that is not otherwise relayable is
					// accepted when smarthost mode is on and one of the domain's MX hosts has an
					// IP the smarthost settings accept; such recipients are marked remote.
					if (!isDestinationRelayable && this.mailman.settings.smarthost.Enabled)
					{
						if (AcceptRemoteDomain(webAddress))
						{
							isDestinationRelayable = true;
							isRemote = true;
						}
					}

					// A refused relay counts toward the consecutive bad-recipient limit.
					if (!isDestinationRelayable)
					{
						// Do not allow relaying.
						SendData("550 <" + tempRecipient + "> No such user here\r\n");
						if (CountBadConsecutiveRecipient_HasExceededLimit())
							SignalEndSession_MaxBadRecipients();
						return;
					}
					// isAuthenticationRequired was set by MAIL from a local sender's domain, so
					// that sender must authenticate before relaying.
					if (isAuthenticationRequired && !isAuthenticated)
					{
						// SMTP authentication is required to relay into this domain.
						SendData("550 Authentication is required for relay\r\n");
						return;
					}

					bool doGreylisting = mailman.settings.greyList_Enabled;
					bool disableGreylisting = false;
					bool isRecipientEmailWhitelisted = false;
					bool greyListIPWhiteListed = false;
					if (doGreylisting)
					{
						try
						{
							greyListIPWhiteListed = mailman.greyListBypassManager.Check(this.connectedIP);

							foreach (IPAccess lst in mailman.settings.GreyList_IPAccessList)
							{
								if (greyListIPWhiteListed)
									break;
								var arr = lst.ip.Trim(' ', '-').Split('-');
								if (arr.Length == 2)
								{
									var range = new IPRange(arr[0], arr[1]);
									if (range.CheckIP(this.connectedIP))
									{
										greyListIPWhiteListed = true;
										break;
									}
								}
								else if ((this.connectedIP == lst.ip.Trim()))
								{
									greyListIPWhiteListed = true;
									break;
								}
							}
						}
						catch
						{
						}
					}
					// In this branch greylisting applies only to smarthost recipients, and only
					// when greyList_Smarthost is on.
					if (isRemote && mailman.settings.greyList_Smarthost)
					{
						if (doGreylisting && !IsConnectedIPWhiteListed && !IsAuthBypassed && !isAuthenticated
							&& !greyListIPWhiteListed && !disableGreylisting
							&& !isRecipientEmailWhitelisted && reversePath.Trim().Length > 0)
						{
							TimeSpan gldelay = TimeSpan.Zero;
							if (mailman.greyListManager.IsBlocked(this.connectedIP, this.reversePath, recipientEmailAddress, out gldelay))
							{
								SendData("451 Greylisted, please try again in " + Math.Round(gldelay.TotalSeconds) + " seconds\r\n");
								ReportGreyListingResult(recipientEmailAddress, false);
								return;
							}
							else
							{
								ReportGreyListingResult(recipientEmailAddress, true);
								mailman.greyListManager.MessageAccepted(this.connectedIP, this.reversePath, recipientEmailAddress);
							}
						}
					}
				}
			}

			/////////////////////////////
			// OK, this is a valid recipient!
			////////////////////////////
			ResetBadConsecutiveRecepientCount();
			// An accepted recipient clears the consecutive bad counter. It is stored under
			// tempRecipient, not the plus-stripped address, so a repeated RCPT still gets 250 but
			// is kept once.
			if (!forwardPath.Contains(tempRecipient)) forwardPath.Add(tempRecipient, tempRecipient);
			SendData("250 OK <" + tempRecipient + "> Recipient ok\r\n");
			// Setting RcptToOK lets the validator accept DATA.
			commandValidator.RcptToOK = true;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="recipientAddress"></param>
		/// <param name="passed"></param>
		private void ReportGreyListingResult(string recipientAddress, bool passed)
		{
			// Counts every greylisting decision. The allowed and blocked performance counters only
			// move when the matching event has a subscriber, and domain and user stats are only
			// written when the recipient's domain is local.
			if (this.mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("GreyListing Total Connections");
			if (passed && greyListAllowEvent != null)
			{
				greyListAllowEvent(sessionID);
				if (this.mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("GreyListing Allowed Connections");
			}
			else if (!passed && greyListBlockEvent != null)
			{
				greyListBlockEvent(sessionID);
				if (this.mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("GreyListing Blocked Connections");
			}

			string domainName = StripDomain(recipientAddress);
			Domain recipientDomain = null;
			if (this.mailman.GetDomain(domainName, out recipientDomain))
			{
				DomainStatType stype = passed ? DomainStatType.GreyListing_Passed : DomainStatType.GreyListing_Blocked;
				UserStatType utype = passed ? UserStatType.GreyListing_Passed : UserStatType.GreyListing_Blocked;
				mailman.AddDomainStat(recipientDomain.name, stype, 1);
				mailman.AddUserStat(recipientAddress, utype, 1);
				mailman.AddDomainStat(recipientDomain.name, DomainStatType.GreyListing_Total, 1);
				mailman.AddUserStat(recipientAddress, UserStatType.GreyListing_Total, 1);
			}
		}

		/// <summary>
		/// Incoming DATA async
		/// </summary>
		/// <param name="argsText">Parameters</param>
		private void DATAAsync(string argsText)
		{
			try
			{
				// Checks that DATA has no arguments, comes in sequence and has recipients, then
				// creates the header (.hdr) and message files and switches the session into data
				// mode. No body is read here; later buffers go through
				// WriteSocketDataToSpoolAsync.
				if (argsText.Length > 0)
				{
					BadCommand("500 Syntax error. Syntax:{DATA}\r\n");
					return;
				}
				if (!commandValidator.MayHandleDATA)
				{
					BadCommand("503 Bad sequence of commands\r\n");
					return;
				}
				if (forwardPath.Count == 0)
				{
					BadCommand("554 no valid recipients given\r\n");
					return;
				}
				string recipients = "";
				this.asyncSpoolFileName = this.mailman.GetUniqueSpoolFileName();

				string spoolPath = this.mailman.settings.spoolPath;
				// When spamCheckDecludeEnabled or useProcFolder is set, files go to a proc
				// subfolder (created if missing) and the message file uses .em_ until
				// DATAAsyncComplete renames it to .eml. Otherwise the spool manager chooses the
				// folder and the file is .eml from the start.
				if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
				{
					// Write files to proc (process) folder
					spoolPath = Path.Combine(spoolPath, "proc");
					if (!System.IO.Directory.Exists(spoolPath))
						System.IO.Directory.CreateDirectory(spoolPath);
				}
				else
				{
					spoolPath = this.spoolManager.NextPath;
				}
				string asyncString = Path.Combine(spoolPath, this.asyncSpoolFileName);

				this.asyncSpoolHeaderFilePath = String.Format("{0}.hdr", asyncString);
				if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
					this.asyncSpoolEmlFilePath = String.Format("{0}.em_", asyncString);
				else
					this.asyncSpoolEmlFilePath = String.Format("{0}.eml", asyncString);

				// Recipients are joined with commas in Hashtable order: a and b give "a,b".
				foreach (string emlString in forwardPath.Values)
				{
					recipients += (recipients.Length == 0 ? emlString : "," + emlString);
				}
				StreamWriter writer = null;
				try
				{
					Stream fileStream;
					try
					{
						// CreateNew fails if the header file already exists. That failure, or any
						// other write error, is logged and answered with 500, and data mode stays
						// off.
						fileStream = new BufferedStream(new FileStream(this.asyncSpoolHeaderFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read));
						using (writer = new StreamWriter(fileStream, System.Text.Encoding.Default))
						{
							// Log the message writing step
							writer.WriteLine("Writing ");
							// The status line above is 8 characters, the same as "Written " and
							// "Failed  ", which DATAAsyncComplete writes over it at offset 0, so
							// the lines after it stay intact. Next come the sender, the
							// recipients, an optional auth line, cmdspc, the spamcheck lines and
							// an optional helo line.
							writer.WriteLine(this.reversePath);
							writer.WriteLine(recipients);
							if (isAuthenticated) writer.WriteLine("auth: {0}", authenticatedUsername);
							writer.WriteLine("cmdspc: {0}", cmdSpace ? "true" : "false");
							foreach (SpamCheckResult result in spamCheckResults)
							{
								writer.WriteLine("spamcheck: {0}={1}", result.name, result.result);
							}
							if (heloText.Length > 0) writer.WriteLine("helo: {0}", heloText);
						}
					}
					catch (Exception e)
					{
						LogException(e);
						SendData("500 temporary server error");
						return;
					}
					finally
					{
					}

					// PTR lookup of the client IP; "UnknownHost" on failure.
					this.connectedHostName = GetHostName(this.connectedIP);

					// Per-message parse state starts here. The dot state begins at LineStart, so a
					// body whose first line is "." ends the message at once.
					this.asyncDataState = SmtpDataState.LineStart;
					this.asyncTotalBytesReceived = 0;
					this.asyncSessionFailed = false;
					this.hopCount = 0;
					this.asyncProcessingHeader = true;
					this.asyncLinePartIndex = 0;

					// Return-Path and Received lines are written at the top of the message file
					// before any client data.
					string receivedFrom = String.Format("Return-Path: <{0}>\r\n", reversePath);
					{
						const string asyncReceivedFromFormat = "Received: from {0} [{1}] by {2} with SMTP;\r\n   {3}\r\n";
						string asyncWriteString = String.Format(asyncReceivedFromFormat, connectedHostName, connectedIP, mailman.settings.GetHostName(clientSocket.LocalEndPoint), GetRFC822Date());
						// The message file stays open in asyncBw across buffers until
						// DATAAsyncComplete closes it.
						Stream s = new BufferedStream(File.Open(this.asyncSpoolEmlFilePath, FileMode.Create, FileAccess.Write, FileShare.None));
						this.asyncBw = new BinaryWriter(s);
						this.asyncBw.Write(Encoding.Default.GetBytes(receivedFrom)); 
						this.asyncBw.Write(Encoding.Default.GetBytes(asyncWriteString));
						SendData("354 Start mail input; end with <CRLF>.<CRLF>\r\n");
						// Data mode is switched on only after the 354 has been sent; from now on,
						// buffers are treated as body.
						this.asyncDataMode = true;
					}
				}
				finally
				{
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}
		/// <summary>
		/// DATA processing async completed
		/// </summary>
		/// <param name="success">True if success.</param>
		/// <param name="errorText">Error text if any.</param>
		private void DATAAsyncComplete(bool success, string errorText)
		{
			try
			{
				// Data mode ends and the message file is flushed and closed first, so the file is
				// complete before the 250 or any rename.
				this.asyncDataMode = false;
				if (this.asyncBw != null)
				{
					this.asyncBw.Flush();
					this.asyncBw.Close();
					this.asyncBw = null;
				}
				// On success: 250, messageReceived set, the received event raised, and the header
				// status rewritten to "Written ".
				if (success)
				{
					SendData("250 OK\r\n");
					messageReceived = true;

					if (messageReceivedEvent != null) messageReceivedEvent();

					try
					{
						try
						{
							// Report message protocol logging
							using (Stream fileStream = new BufferedStream(new FileStream(this.asyncSpoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read)))
							{
								using (StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.Default))
								{
									writer.BaseStream.Seek(0, SeekOrigin.Begin);
									writer.WriteLine("Written ");
								}
							}
							if (this.log != null) this.log.Add(String.Format("[{0}][{1}] Data transfer succeeded, writing mail to {2}", connectedIP, this.sessionID, this.asyncSpoolFileName + ".eml"), LogLevels.forensic);
							// Data-sent stats are reported here, before ResetState below clears
							// forwardPath, because they multiply by the recipient count.
							this.ReportDataSent(this.asyncTotalBytesReceived);
						}
						catch (Exception e)
						{
							LogException(e);
						}
					}
					finally
					{
						// The proc-folder file is renamed from .em_ to .eml whether or not the
						// header rewrite succeeded.
						if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
						{
							if (File.Exists(this.asyncSpoolEmlFilePath)) File.Move(this.asyncSpoolEmlFilePath, this.asyncSpoolEmlFilePath.Replace(".em_", ".eml"));
						}
					}
				}
				else
				{
					// On failure the header becomes "Failed  " and a proc-folder file is still
					// renamed. The reply prefers asyncErrorText (size limit) over errorText; when
					// both are empty, as when EndAsyncProcessing ends an interrupted transfer,
					// nothing is sent.
					try
					{
						try
						{
							// Report message protocol logging
							using (Stream fileStream = new BufferedStream(new FileStream(this.asyncSpoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read)))
							{
								using (StreamWriter writer = new StreamWriter(fileStream, System.Text.Encoding.Default))
								{
									writer.BaseStream.Seek(0, SeekOrigin.Begin);
									writer.WriteLine("Failed  ");
								}
							}
							if (this.log != null) this.log.Add(String.Format("[{0}][{1}] data transfer failed. {2}", this.connectedIP, this.sessionID, errorText), LogLevels.forensic);
						}
						catch (Exception e)
						{
							LogException(e);
						}
					}
					finally
					{
						if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
						{
							if (File.Exists(this.asyncSpoolEmlFilePath)) File.Move(this.asyncSpoolEmlFilePath, this.asyncSpoolEmlFilePath.Replace(".em_", ".eml"));
						}
					}
					if (this.asyncErrorText.Length > 0)
						SendData(this.asyncErrorText + "\r\n");
					else if (errorText.Length > 0)
						SendData(errorText + "\r\n");
				}
				// The envelope is cleared in every outcome, so the next message needs a new MAIL.
				ResetState();
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}
		/// <summary>
		/// Reports data sent stats
		/// </summary>
		/// <param name="messageSize">Message size</param>
		private void ReportDataSent(int messageSize)
		{
			try
			{
				// Bytes are counted once per recipient: 20000 bytes to 3 recipients is 60000. They
				// are credited to the authenticated user, otherwise to a local sender; with
				// neither, nothing is recorded, and errors are swallowed.
				int numRecipients = forwardPath.Count;
				int totalBytesSent = messageSize * numRecipients;
				string dataSentUser = "";

				if (isAuthenticated && authenticatedUsername.Length > 0)
					dataSentUser = this.authenticatedUsername;
				else if (mailman.IsLocalAddress(this.reversePath))
					dataSentUser = this.reversePath;

				if (dataSentUser.Length > 0)
				{
					mailman.AddMessageDataSentStat(totalBytesSent);
					string domainName = EvbeDex.Common.Parser.StripDomain(dataSentUser);
					mailman.AddDomainStat(domainName, DomainStatType.SmtpDataSent, totalBytesSent);
					mailman.AddUserStat(dataSentUser, UserStatType.SmtpDataSent, totalBytesSent);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Incoming DATA 
		/// </summary>
		/// <param name="argsText">Parameters</param>
		private void DATA(string argsText)
		{
			// Blocking DATA: same checks and spool layout as DATAAsync, but it reads the whole
			// body itself through WriteSocketDataToSpool before replying.
			if (argsText.Length > 0)
			{
				BadCommand("500 Syntax error. Syntax:{DATA}\r\n");
				return;
			}
			if (!commandValidator.MayHandleDATA)
			{
				BadCommand("503 Bad sequence of commands\r\n");
				return;
			}
			if (forwardPath.Count == 0)
			{
				BadCommand("554 no valid recipients given\r\n");
				return;
			}
			string spoolFileName, spoolHeaderFilePath, spoolEmlFilePath;
			string recipients = "";
			StreamWriter writer = null;
			spoolFileName = this.mailman.GetUniqueSpoolFileName();
			string spoolPath = this.mailman.settings.spoolPath;
			if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
			{
				spoolPath = Path.Combine(spoolPath, "proc");
				if (!System.IO.Directory.Exists(spoolPath))
					System.IO.Directory.CreateDirectory(spoolPath);
			}
			else
			{
				spoolPath = this.spoolManager.NextPath;
			}
			string asyncString = Path.Combine(spoolPath, spoolFileName);
			spoolHeaderFilePath = String.Format("{0}.hdr", asyncString);

			if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)

				spoolEmlFilePath = String.Format("{0}.em_", asyncString);
			else
				spoolEmlFilePath = String.Format("{0}.eml", asyncString);



			foreach (string emlString in forwardPath.Values)
			{
				recipients += (recipients.Length == 0 ? emlString : "," + emlString);
			}
			try
			{
				// Report message protocol logging
				Stream fileStream;
				try
				{
					// Same header layout as DATAAsync, beginning with the 8-character "Writing "
					// status line that is later overwritten in place.
					fileStream = new BufferedStream(new FileStream(spoolHeaderFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read));
					writer = new StreamWriter(fileStream, System.Text.Encoding.Default);

					// Log the message writing step
					writer.WriteLine("Writing ");
					writer.WriteLine(this.reversePath);
					writer.WriteLine(recipients);
					if (isAuthenticated) writer.WriteLine("auth: {0}", authenticatedUsername);
					writer.WriteLine("cmdspc: {0}", cmdSpace ? "true" : "false");
					foreach (SpamCheckResult result in spamCheckResults)
					{
						writer.WriteLine("spamcheck: {0}={1}", result.name, result.result);
					}
					if (heloText.Length > 0) writer.WriteLine("helo: {0}", heloText);
				}
				catch (Exception e)
				{
					LogException(e);
					SendData("500 temporary server error");
					return;
				}
				finally
				{
					if (writer != null) writer.Close();
				}

				// The client's PTR name is looked up for the Received line written by
				// WriteSocketDataToSpool.
				connectedHostName = GetHostName(connectedIP);

				// Status: 354
				SendData("354 Start mail input; end with <CRLF>.<CRLF>\r\n");

				// Default reply if the body reader fails without setting its own text.
				string errorText = "500 Error mail not terminated with '.'";
				// On success the client gets 250 and the header becomes "Written "; on failure the
				// header becomes "Failed  " and errorText is sent. The proc-folder rename happens
				// in both cases.
				if (WriteSocketDataToSpool(spoolEmlFilePath, ref errorText))
				{
					SendData("250 OK\r\n");
					messageReceived = true;

					if (messageReceivedEvent != null) messageReceivedEvent();

					try
					{
						// Report message protocol logging
						Stream headerStream = new BufferedStream(new FileStream(spoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read));
						writer = new StreamWriter(headerStream, System.Text.Encoding.Default);
						writer.BaseStream.Seek(0, SeekOrigin.Begin);
						writer.WriteLine("Written ");
						if (log != null) log.Add(String.Format("[{0}][{1}] Data transfer succeeded, writing mail to {2}", connectedIP, this.sessionID, spoolFileName + ".eml"), LogLevels.forensic);
					}
					catch (Exception e)
					{
						LogException(e);
					}
					finally
					{
						if (writer != null) writer.Close();

						if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
						{
							if (File.Exists(spoolEmlFilePath)) File.Move(spoolEmlFilePath, spoolEmlFilePath.Replace(".em_", ".eml"));
						}
					}
				}
				else
				{
					try
					{
						// Report message protocol logging
						Stream headerStream = new BufferedStream(new FileStream(spoolHeaderFilePath, FileMode.Open, FileAccess.Write, FileShare.Read));
						writer = new StreamWriter(headerStream, System.Text.Encoding.Default);
						writer.BaseStream.Seek(0, SeekOrigin.Begin);
						writer.WriteLine("Failed  ");
						if (log != null) log.Add(String.Format("[{0}][{1}] data transfer failed. {2}", connectedIP, this.sessionID, errorText), LogLevels.forensic);
					}
					catch (Exception e)
					{
						LogException(e);
					}
					finally
					{
						if (writer != null) writer.Close();

						if (this.mailman.settings.spamCheckDecludeEnabled || this.mailman.settings.useProcFolder)
						{
							if (File.Exists(spoolEmlFilePath)) File.Move(spoolEmlFilePath, spoolEmlFilePath.Replace(".em_", ".eml"));
						}
					}
					SendData(errorText + "\r\n");
				}
				// The envelope is cleared after either outcome.
				ResetState();
			}
			finally
			{
			}
		}

		/// <summary>
		/// Handler for RSET command
		/// </summary>
		/// <param name="argsText">command text</param>
		private void RSET(string argsText)
		{
			// RSET with arguments gets 500, sent directly rather than counted as a bad command.
			if (argsText.Length > 0)
			{
				SendData("500 Syntax error. Syntax:{RSET}\r\n");
				return;
			}

			// ensure this IP is added to the EH blacklist if it has sent a MAIL FROM command but not received any valid messages
			if (!this.messageReceived && this.reversePath.Length > 0 && this.mailman.settings.AccessManagers_EmailHarvesting.IsBlackListed(this.connectedIP)
				&& !this.mailman.settings.AccessManagers_Smtp.IsPermanentlyWhiteListed(connectedIP))
			{
				// If a sender was accepted but no message has arrived, the harvesting manager is
				// consulted. When it reports the IP blacklisted and the IP is not permanently
				// whitelisted, the session ends with 421.
				SendData("421 Too many bad commands, closing transmission channel\r\n");
				ReportTermination();
				this.quit = true;
				return;
			}
			// Otherwise the envelope is cleared, keeping HELO state, authentication and counters.
			ResetState();
			SendData("250 OK\r\n");
		}

		/// <summary>
		/// Handler for VRFY command
		/// </summary>
		/// <param name="argsText">command text</param>
		private void VRFY(string argsText)
		{
			// With VRFY disabled, the 252 reply goes through BadCommand and counts as a bad
			// command.
			if (!this.mailman.settings.smtpEnableVrfy)
			{
				BadCommand("252 Cannot VRFY user, but will accept message and attempt delivery\r\n");
				return;
			}

			string address = argsText.Trim();
			// Only full addresses are looked up; a bare name gets 553.
			if (address.IndexOf('@') == -1)
			{
				BadCommand("553 User ambiguous\r\n");
				return;
			}
			if (mailman.IsMailbox(address))
			{
				SendData(string.Format("250 <{0}>\r\n", address));
				return;
			}
			BadCommand(string.Format("551 <{0}> not a valid mailbox address\r\n", address));
		}

		/// <summary>
		/// Handler for EXPN command
		/// </summary>
		/// <param name="argsText">command text</param>
		private void EXPN(string argsText)
		{
			if (!this.mailman.settings.smtpEnableExpn)
			{
				BadCommand("252 Cannot EXPN list\r\n");
				return;
			}

			string address = argsText;
			Alias alias = null;
			List list = null;
			// Aliases are tried before mailing lists. Each target or subscriber gets its own line
			// with "250-" on all but the last, so targets a, b, c give "250-<a>", "250-<b>", "250
			// <c>". An empty alias or list, or an unknown name, gets 551.
			if (this.mailman.GetAlias(address, out alias))
			{
				if (alias.AliasTargetList.Length > 0)
				{
					for (int x = 0; x < alias.AliasTargetList.Length; x++)
					{
						if (x == alias.AliasTargetList.Length - 1)
						{
							SendData(string.Format("250 <{0}>\r\n", alias.AliasTargetList[x]));
						}
						else
						{
							SendData(string.Format("250-<{0}>\r\n", alias.AliasTargetList[x]));
						}
					}
					return;
				}
				else
				{
					BadCommand(string.Format("551 <{0}> not a valid list address\r\n", address));
					return;
				}
			}
			else if (mailman.GetList(address, out list))
			{
				string[] subscribers = list.GetSubscribers();
				if (subscribers.Length > 0)
				{
					for (int x = 0; x < subscribers.Length; x++)
					{
						if (x == subscribers.Length - 1)
						{
							SendData(string.Format("250 <{0}>\r\n", subscribers[x]));
						}
						else
						{
							SendData(string.Format("250-<{0}>\r\n", subscribers[x]));
						}
					}
					return;
				}
				else
				{
					BadCommand(string.Format("551 {0} not a valid list address\r\n", address));
					return;
				}
			}
			BadCommand(string.Format("551 <{0}> not a valid list address\r\n", address));
		}

		/// <summary>
		/// Handler for HELP command
		/// </summary>
		private void HELP()
		{
			// HELP always answers 502 and is not counted as a bad command.
			SendData("502 Command not implemented\r\n");
		}

		/// <summary>
		/// Handler for QUIT command
		/// </summary>
		/// <param name="argsText">command text</param>
		private void QUIT(string argsText)
		{
			// With arguments, QUIT replies 500 and leaves quit unset. ProcessAsyncCommand still
			// ends the session after it, while the polling loop continues because it only checks
			// quit.
			if (argsText.Length > 0)
			{
				SendData("500 Syntax error. Syntax:{QUIT}\r\n");
				return;
			}
			SendData("221 Service closing transmission channel\r\n");
			quit = true;
		}
		#endregion

		#region Private Functions

		/// <summary>
		/// Handler for NOOP command
		/// </summary>
		private void NOOP()
		{
			// The delay grows with each NOOP: the first waits 500 ms and the third 1500 ms,
			// holding the thread that handles this session.
			noopCount++;

			// Prevent DoS attacks.
			Thread.Sleep(500 * noopCount);
			SendData("250 OK\r\n");
		}

		/// <summary>
		/// Handler for AUTH command
		/// </summary>
		/// <param name="commandText">command text</param>
		private void AUTH(string commandText)
		{
			// The first word of the arguments selects the mechanism; any other mechanism gets 504.
			string[] parts = commandText.Split(' ');

			// login auth
			string username = "", password = "";
			User user = null;
			switch (parts[0].ToUpperInvariant())
			{
				case "LOGIN":
					// LOGIN is refused when smtpNoAuthLogin is set, matching what EHLO advertises.
					if (this.mailman.settings.smtpNoAuthLogin)
					{
						BadCommand("504 Unrecognized authentication type.\r\n");
						return;
					}
					// username
					string encodedUsername;
					// The username may arrive as an initial response on the AUTH line. Otherwise a
					// 334 prompt is sent and the next line is read from the socket directly,
					// outside the command dispatcher.
					if (parts.Length > 1)
					{
						encodedUsername = parts[1].Trim();
					}
					else
					{
						// authenticatin type is specified. Send request for username string.
						SendData("334 VXNlcm5hbWU6\r\n");
						ReadLineFromSocket(commandIdleTimeOut, out encodedUsername); // encoded username
					}
					if (encodedUsername != null)
					{
						// Username and password are base64-decoded and trimmed; a missing password
						// line is a syntax error.
						username = ConvertHelper.FromBase64(encodedUsername);
						username = username.Trim();

						// send request to send password string.
						SendData("334 UGFzc3dvcmQ6\r\n");
						string encodedPassword;
						ReadLineFromSocket(this.commandIdleTimeOut, out encodedPassword);
						if (encodedPassword != null)
						{
							password = ConvertHelper.FromBase64(encodedPassword);
							password = password.Trim();
						}
						else
						{
							BadCommand("500 Syntax error, command unrecognized\r\n");
							return;
						}
					}
					else
					{
						BadCommand("500 Syntax error, command unrecognized\r\n");
						return;
					}
					// '/' and '%' are accepted in place of '@', so "ann%site" becomes "ann@site".
					// A name with no '@' gets the domain bound to the local IP appended, if there
					// is one.
					username = username.Replace("/", "@").Replace("%", "@");
					if (username.IndexOf("@") == -1)
					{
						Domain guessedDomain = mailman.GetDomainByIP(this.localIP);
						if (guessedDomain != null)
						{
							username = string.Format("{0}@{1}", username, guessedDomain.name);
						}
					}
					// Success marks the session authenticated, updates the last-login time and
					// points stats at the user; failure counts as a bad command.
					if (this.mailman.Login(username, password, ref user))
					{
						SendData("235 Authentication successful\r\n");
						isAuthenticated = true;
						this.mailman.LastLoginTimes.UpdateUser(username);
						authenticatedUsername = username;
						ReportNewConnection(this.authenticatedUsername);
						this.SetStatsUser(this.authenticatedUsername);
						if (log != null) log.Add(String.Format("[{0}][{1}] Authenticated as {2}", this.connectedIP, this.sessionID, username), LogLevels.forensic);
					}
					else BadCommand("535 Authentication failed\r\n");

					break;
				case "CRAM-MD5":
					// The CRAM-MD5 challenge is angle-bracketed text built from a hash code, the
					// current tick count and the host name, sent base64-encoded.
					string md5Text = String.Format("<{0}.{1}@{2}>", password.GetHashCode(), DateTime.Now.Ticks.ToString(), this.mailman.settings.GetHostName(clientSocket.LocalEndPoint));
					try
					{
						// send message to client.
						SendData(String.Format("334 {0}\r\n", ConvertHelper.ToBase64(md5Text)));

						// Read client response in base64 string format.
						string clientResponse;
						ReadLineFromSocket(this.commandIdleTimeOut, out clientResponse);

						// Client response which is in base64 string format should be converted to normal string.
						clientResponse = ConvertHelper.FromBase64(clientResponse);
						// The decoded reply must be exactly two space-separated parts, the
						// username and the digest; anything else fails with 535.
						string[] responseValues = clientResponse.Split(' ');
						if (responseValues.Length != 2)
						{
							BadCommand("535 Authentication failed\r\n");
							return;
						}
						// The username gets the same '/', '%' and default-domain handling as
						// LOGIN. The user must exist and the digest must pass CramMD5Validation.
						username = responseValues[0].Trim();
						username = username.Replace("/", "@").Replace("%", "@");

						// If username is not a type of email address, then domain part should be added to username.
						if (username.IndexOf("@") == -1)
						{
							Domain guessedDomain = mailman.GetDomainByIP(this.localIP);
							if (guessedDomain != null)
							{
								username = string.Format("{0}@{1}", username, guessedDomain.name);
							}
						}

						// Get user account info.
						if (!mailman.GetUser(username, ref user))
						{
							BadCommand("535 Authentication failed\r\n");
							return;
						}

						// User validation
						if (!CramMD5Validation(user, md5Text, responseValues[1]))
						{
							// Validation failed.
							BadCommand("535 Authentication failed\r\n");
							return;
						}


						// Validation successfully done.
						SendData("235 Authentication successful\r\n");
						this.mailman.LastLoginTimes.UpdateUser(username);
						isAuthenticated = true;
						authenticatedUsername = username;
						ReportNewConnection(this.authenticatedUsername);
						this.SetStatsUser(this.authenticatedUsername);
						if (log != null) log.Add(String.Format("[{0}][{1}] Authenticated as {2}", this.connectedIP, this.sessionID, username), LogLevels.forensic);
					}
					catch (Exception ex)
					{
						// Any exception, including a reply that is not valid base64, ends as 535
						// through BadCommand.
						LogException(ex);
						BadCommand("535 Authentication failed\r\n");
					}
					break;
				default:
					BadCommand("504 Unrecognized authentication type.\r\n");
					break;
			}
		}

		/// <summary>
		/// Makes sure connection stats are counted once per session, whether the first report comes
		/// from MAIL or from AUTH.
		/// </summary>
		private bool newDomainAndUserConnectionReported = false;

		/// <summary>
		/// Reports new connection stats
		/// </summary>
		/// <param name="userName">The user name</param>
		private void ReportNewConnection(string userName)
		{
			// Only the first call records anything, one connection for the user and the user's
			// domain; errors are swallowed.
			try
			{
				if (newDomainAndUserConnectionReported)
					return;
				newDomainAndUserConnectionReported = true;
				string domainName = EvbeDex.Common.Parser.StripDomain(userName);
				mailman.AddDomainStat(domainName, DomainStatType.SmtpConnections, 1);
				mailman.AddUserStat(userName, UserStatType.SmtpConnections, 1);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Validation of user authentication with CRAM-MD5
		/// </summary>
		/// <param name="user">Information of specified user</param>
		/// <param name="digest">original data that is generated by computer</param>
		/// <param name="md5Hash">MD5 value that client generated</param>
		/// <returns></returns>
		private bool CramMD5Validation(User user, string digest, string md5Hash)
		{
			// HMAC-MD5 is keyed with the stored password and computed over the challenge, then
			// formatted as lowercase hex without dashes. The client's digest must match exactly,
			// so an uppercase hex digest fails.
			HMACMD5 hmacMd5 = new HMACMD5(Encoding.Default.GetBytes(user.Password));
			byte[] textBytes = Encoding.Default.GetBytes(digest);
			byte[] validationBytes = hmacMd5.ComputeHash(textBytes);
			string validationText = BitConverter.ToString(validationBytes).Replace("-", "").ToLowerInvariant();
			return (validationText == md5Hash);
		}

		/// <summary>
		/// A Command error exists.
		/// </summary>
		/// <param name="OriginalError">error text</param>
		private void BadCommand(string OriginalError)
		{
			// Every bad command updates the count, the stat and the enterprise counter. With
			// smtpMaxBadCommands at 5, the first four get their own reply and the fifth gets 421
			// instead and ends the session.
			badCommandCount++;
			badCommandStat.UpdateStat(1); // report to different writer
			if (this.mailman.IsEnterprise) PerfCounterHelper.IncrementCounter("SMTP In Bad Commands");

			// Too much error commands?
			if (badCommandCount >= this.mailman.settings.smtpMaxBadCommands)
			{
				if (log != null) log.Add(String.Format("[{0}][{1}] Closing transmission channel: too many bad commands", this.connectedIP, this.sessionID), LogLevels.forensic);
				SendData("421 Too many bad commands, closing transmission channel\r\n");
				ReportTermination();
				quit = true;
				return;
			}
			SendData(OriginalError);
		}

		/// <summary>
		/// Reset a state of SMTP session.
		/// </summary>
		private void ResetState()
		{
			// Clears the transaction: data mode, recipients, sender, validator and cmdSpace.
			// HeloOK is set again so the client need not greet again. Authentication, counters,
			// spam results and stats owner are kept.
			asyncDataMode = false;
			forwardPath.Clear();
			reversePath = "";
			commandValidator.Reset();
			commandValidator.HeloOK = true;
			cmdSpace = false;
		}
		/// <summary>
		/// Get RFC822 formatted date string.
		/// </summary>
		/// <returns></returns>
		private string GetRFC822Date()
		{
			// The offset is a sign plus hhmm. -5:00 formats as "-05" and "00", kept as "-0500";
			// +1:00 gives "0100", which gets a "+" to become "+0100"; -3:30 gives "-0330" because
			// minutes use the absolute value.
			TimeSpan ts = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			string gmtOffsetString = string.Format("{0:d2}{1:d2}", ts.Hours, Math.Abs(ts.Minutes));
			if (!gmtOffsetString.StartsWith("-")) gmtOffsetString = "+" + gmtOffsetString;
			return string.Format("{0} {1}", GetEnglishDate(DateTime.Now), gmtOffsetString);
		}


		/// <summary>
		/// Retrives English day format string from specified date.
		/// </summary>
		/// <param name="date">specified date</param>
		/// <returns></returns>
		private string GetEnglishDay(DateTime date)
		{
			// Day names are fixed English abbreviations whatever the current culture; the trailing
			// "Mon" is reached only for a value outside DayOfWeek.
			switch (date.DayOfWeek)
			{
				case DayOfWeek.Monday:
					return "Mon";
				case DayOfWeek.Tuesday:
					return "Tue";
				case DayOfWeek.Wednesday:
					return "Wed";
				case DayOfWeek.Thursday:
					return "Thu";
				case DayOfWeek.Friday:
					return "Fri";
				case DayOfWeek.Saturday:
					return "Sat";
				case DayOfWeek.Sunday:
					return "Sun";
			}
			return "Mon";
		}

		/// <summary>
		/// Retrives English month format string from specified date.
		/// </summary>
		/// <param name="date">specified date</param>
		/// <returns></returns>
		private string GetEnglishMonth(DateTime date)
		{
			// Month names are fixed English abbreviations; the trailing "Jan" is reached only for
			// a month outside 1 to 12.
			switch (date.Month)
			{
				case 1:
					return "Jan";
				case 2:
					return "Feb";
				case 3:
					return "Mar";
				case 4:
					return "Apr";
				case 5:
					return "May";
				case 6:
					return "Jun";
				case 7:
					return "Jul";
				case 8:
					return "Aug";
				case 9:
					return "Sep";
				case 10:
					return "Oct";
				case 11:
					return "Nov";
				case 12:
					return "Dec";
			}
			return "Jan";
		}

		/// <summary>
		/// Retrives English formatted date string of a given DateTime.
		/// </summary>
		/// <param name="date">Date</param>
		/// <returns></returns>
		public string GetEnglishDate(DateTime date)
		{
			// Produces "Ddd, d Mmm yyyy HH:mm:ss". The day of the month is not zero-padded, and
			// the time part uses the invariant culture with escaped colons, so the separator is
			// always ':'.
			string format = "{0}, {1} {2} {3}";

			return string.Format(format, GetEnglishDay(date), date.Day, GetEnglishMonth(date), date.ToString("yyyy HH\\:mm\\:ss", System.Globalization.CultureInfo.InvariantCulture));
		}


		/// <summary>
		/// Writes data to a file that sent by client.
		/// </summary>
		/// <param name="buffer">data buffer that sent by client.</param>
		/// <param name="errorText">error description that occur while this method writes client data to file.</param>
		/// <returns>True if the message transfer is finished or has to be ended.</returns>
		private bool WriteSocketDataToSpoolAsync(byte[] buffer, ref string errorText)
		{
			try
			{
				// Processes one body buffer, writing complete lines to asyncBw and keeping parse
				// state in fields between calls. It returns true when the terminating dot line is
				// seen or a fatal error occurs, and false while more body is expected.
				int bytesReceived = buffer.Length;
				int maxMessageSize = this.mailman.settings.maxMessageSizeInBytes;
				int hopCountLimit = this.mailman.settings.smtpMaxHopCount;
				bool msgTransferFinished = false;

				// Report bandwidth usage
				this.ReportBandwidth(bytesReceived);
				this.asyncTotalBytesReceived += bytesReceived;

				// The size limit applies only when it is above 1024 bytes. Once exceeded, the
				// transfer is marked failed and writing stops, but bytes are still scanned until
				// the terminator so the 552 held in asyncErrorText goes out after the client
				// finishes.
				if (!this.asyncSessionFailed && maxMessageSize > 1024 && this.asyncTotalBytesReceived > maxMessageSize)
				{
					this.asyncErrorText = String.Format("552 Message size exceeds maximum allowed size of {0}. Closing transmission channel.", this.mailman.settings.maxMessageSizeInBytes);
					this.asyncSessionFailed = true;
					ReportTermination();
				}
				// A hop count from earlier buffers above the limit ends the transfer at once and
				// sets quit; the 554 is passed back through errorText.
				if (!this.asyncSessionFailed && this.hopCount > hopCountLimit)
				{
					errorText = String.Format("554 Maximum hop count exceeded. Possible loop.", this.mailman.settings.maxMessageSizeInBytes);
					this.asyncSessionFailed = true;
					this.quit = true;
					ReportTermination();
					return true;
				}

				int lineStart = 0;
				int i;
				for (i = 0; i < bytesReceived; i++)
				{
					// Byte state machine: LF leads to LineStart, and '.' at LineStart gives
					// FirstDot. CR keeps FirstDot, so both ".\r\n" and ".\n" after a line end
					// finish the message; any other byte gives None.
					switch (buffer[i])
					{
						case (byte)'.':
							if (this.asyncDataState == SmtpDataState.FirstDot)
							{
								// A second leading dot drops the first from the output by moving
								// lineStart past it, so "..x" is written as ".x". This happens
								// only when the line began inside this buffer.
								if (lineStart > 0) lineStart++;
								this.asyncDataState = SmtpDataState.None;
							}
							else if (this.asyncDataState == SmtpDataState.LineStart)
							{
								this.asyncDataState = SmtpDataState.FirstDot;
							}
							else this.asyncDataState = SmtpDataState.None;
							break;
						case (byte)'\r':
							if (this.asyncDataState != SmtpDataState.FirstDot)
							{
								this.asyncDataState = SmtpDataState.None;
							}
							break;
						case (byte)'\n':
							if ((this.asyncDataState == SmtpDataState.FirstDot))
							{
								msgTransferFinished = true;
							}
							else
							{
								if (!this.asyncSessionFailed)
								{
									// Each complete line is written from lineStart through its LF,
									// line ending included, unless the transfer has failed.
									this.asyncBw.Write(buffer, lineStart, i - lineStart + 1);
								}
								this.asyncDataState = SmtpDataState.LineStart;
								lineStart = i + 1;
								if (this.asyncProcessingHeader)
								{
									// More than 8 recorded bytes means positions 0 to 8 all come
									// from this line, so IsReceivedLine can test for "Received:".
									// A line with no recorded bytes is the blank line that ends
									// the header block.
									if (this.asyncLinePartIndex > 8)
									{
										if (IsReceivedLine(this.asyncLinePartBytes))
										{
											hopCount++;
										}
									}
									else if (this.asyncLinePartIndex == 0)
									{
										this.asyncProcessingHeader = false;
									}
									this.asyncLinePartIndex = 0;
								}
							}
							break;
						case (byte)0:
							// NUL bytes are replaced with '?' in the buffer before the line is
							// written.
							buffer[i] = (byte)'?';
							break;
						default:
							this.asyncDataState = SmtpDataState.None;
							// Only ordinary bytes are recorded, up to 11 per line; dots, CR, LF
							// and NUL are left out.
							if (this.asyncProcessingHeader && this.asyncLinePartIndex < 11)
							{
								this.asyncLinePartBytes[this.asyncLinePartIndex] = buffer[i];
								this.asyncLinePartIndex++;
							}
							break;
					}
					if (msgTransferFinished) break;
				}
				// The unfinished tail of the buffer is written now. It is skipped in the FirstDot
				// state, so the terminator line's dot never reaches the file.
				if (!this.asyncSessionFailed && lineStart < bytesReceived && this.asyncDataState != SmtpDataState.FirstDot)
				{
					this.asyncBw.Write(buffer, lineStart, bytesReceived - lineStart);
				}
				return msgTransferFinished;
			}
			catch (Exception e)
			{
				// Any exception fails the transfer, sets quit and passes a 550 back through
				// errorText.
				LogException(e);
				errorText = "550 unknown error occurred during data transfer. closing transmission channel.";
				this.quit = true;
				this.asyncSessionFailed = true;
				ReportTermination();
				return true;
			}
		}

		/// <summary>
		/// Writes data to a file that sent by client.
		/// </summary>
		/// <param name="filePath">file path name to write client data.</param>
		/// <param name="errorText">error description that occur while this method writes client data to file.</param>
		/// <returns>True if data successfully written.</returns>
		private bool WriteSocketDataToSpool(string filePath, ref string errorText)
		{
			// Blocking counterpart of WriteSocketDataToSpoolAsync: it reads the socket itself,
			// polling every 30 ms when idle, and parses with the same state machine held in
			// locals. It returns true only when the terminator arrived and nothing failed.
			SmtpDataState dataState = SmtpDataState.LineStart;
			int countTimeInLastTransfer;
			int bytesReceived;
			int totalBytesReceived = 0;
			int lineStart;
			int maxMessageSize = this.mailman.settings.maxMessageSizeInBytes;
			int hopCountLimit = this.mailman.settings.smtpMaxHopCount;
			bool msgTransferFinished = false;
			bool transferFailed = false;
			byte[] bytes;
			byte[] headerLinePart = new byte[11];
			int headerLinePartIndex = 0;
			bool processingHeader = true;
			// Reset here so that only Received lines of this message count toward the hop limit.
			this.hopCount = 0; // received header is counted here incase body contains "received:" line

			// msgTransferFinished Flag Spec.
			// LF or CRLF . CRLF => msgTransferFinished = true
			string receivedFromFromat = String.Format("Return-Path: <{0}>\r\n", reversePath);
			const string asyncReceivedFromFormat = "Received: from {0} [{1}] by {2} with SMTP;\r\n   {3}\r\n";
			string writeString = String.Format(asyncReceivedFromFormat, connectedHostName, connectedIP, mailman.settings.GetHostName(clientSocket.LocalEndPoint), GetRFC822Date());
			Stream fs = null;
			BinaryWriter bw = null;
			try
			{
				// The message file is created or truncated, and Return-Path and Received lines go
				// in first.
				fs = new BufferedStream(File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None));
				bw = new BinaryWriter(fs);
				bw.Write(Encoding.Default.GetBytes(receivedFromFromat));
				bw.Write(Encoding.Default.GetBytes(writeString));

				countTimeInLastTransfer = Environment.TickCount;
				do
				{

					//Any data in socket?
					if (clientSocket.Available > 0)
					{
						countTimeInLastTransfer = Environment.TickCount;
						// Reads exactly the bytes available at this moment into a new buffer.
						bytes = new byte[clientSocket.Available];
						bytesReceived = clientSocket.Receive(bytes);

						// Report bandwidth usage
						this.ReportBandwidth(bytesReceived);
						totalBytesReceived += bytesReceived;

						// Check maximum limit for email size.
						if (maxMessageSize > 1024)
						{
							// When the size limit is exceeded, 552 is sent at once and the session
							// ends. The false return also makes DATA send its default errorText
							// afterwards.
							if (totalBytesReceived > maxMessageSize)
							{
								SendData(String.Format("552 Message size exceeds maximum allowed size of {0}. Closing transmission channel.", this.mailman.settings.maxMessageSizeInBytes));
								this.quit = true;
								ReportTermination();
								return false;
							}
						}
						// Hop overflow only marks the transfer failed; reading goes on until the
						// terminator, and then DATA sends the 554.
						if (!transferFailed && hopCount > hopCountLimit)
						{
							errorText = String.Format("554 Maximum hop count exceeded. Possible loop.", this.mailman.settings.maxMessageSizeInBytes);
							transferFailed = true;
						}

						lineStart = 0;
						for (int i = 0; i < bytesReceived; i++)
						{
							switch (bytes[i])
							{
								case (byte)'.':
									if (dataState == SmtpDataState.FirstDot)
									{
										if (lineStart > 0) lineStart++;
										dataState = SmtpDataState.None;
									}
									else if (dataState == SmtpDataState.LineStart)
									{
										dataState = SmtpDataState.FirstDot;
									}
									else dataState = SmtpDataState.None;
									break;
								case (byte)'\r':
									if (dataState != SmtpDataState.FirstDot)
									{
										dataState = SmtpDataState.None;
									}
									break;
								case (byte)'\n':
									if ((dataState == SmtpDataState.FirstDot))
									{
										msgTransferFinished = true;
									}
									else
									{
										if (!transferFailed)
										{
											bw.Write(bytes, lineStart, i - lineStart + 1);
										}
										dataState = SmtpDataState.LineStart;
										lineStart = i + 1;
										// handle received headers
										if (processingHeader)
										{
											if (headerLinePartIndex > 8)
											{
												if (IsReceivedLine(headerLinePart))
												{
													hopCount++;
												}
											}
											else if (headerLinePartIndex == 0)
											{
												// only explicit case for reaching the end of the header
												processingHeader = false;
											}
											headerLinePartIndex = 0;
										}
									}
									break;
								case (byte)0:
									// NUL
									bytes[i] = (byte)'?';
									break;
								default:
									dataState = SmtpDataState.None;
									if (processingHeader && headerLinePartIndex < 11)
									{
										headerLinePart[headerLinePartIndex] = bytes[i];
										headerLinePartIndex++;
									}
									break;
							}
							if (msgTransferFinished) break;
						}
						// Same tail handling as the async writer: the partial last line is written
						// unless a terminator dot is pending.
						if (!transferFailed && lineStart < bytesReceived && dataState != SmtpDataState.FirstDot)
						{
							bw.Write(bytes, lineStart, bytesReceived - lineStart);
						}
						if (msgTransferFinished) break;
					}
					else
					{
						// No data.
						// Is connection idle?
						if (commandIdleTimeOut > 0 && Environment.TickCount > countTimeInLastTransfer + commandIdleTimeOut)
						{
							// Idle time counts from the last chunk and session time from
							// startTickCount; either one fails the transfer and sets quit.
							errorText = "421 Command timeout. closing transmission channel.";
							ReportTermination();
							transferFailed = true;
							quit = true;
							break;
						}
						if (this.sessionTimeOutEnabled && Environment.TickCount > this.startTickCount + this.sessionTimeOut)
						{
							errorText = "421 Session timeout, closing transmission channel\r\n";
							ReportTermination();
							transferFailed = true;
							quit = true;
							break;
						}
						Thread.Sleep(30);
					}
				} while (true);
			}
			catch (Exception e)
			{
				LogException(e);
				errorText = "550 unknown error occurred during data transfer. closing transmission channel.";
				ReportTermination();
				quit = true;
				transferFailed = true;
			}
			finally
			{
				// Closing the writer also closes the stream underneath; the stream is closed on
				// its own only if the writer was never created.
				if (bw != null)
				{
					bw.Flush();
					bw.Close();
				}
				else if (fs != null)
				{
					fs.Flush();
					fs.Close();
				}
			}
			return !transferFailed;
		}

		/// <summary>
		/// Check whether mail header has user id.
		/// </summary>
		/// <param name="lineStartBytes"></param>
		/// <returns></returns>
		private bool IsIDLine(byte[] lineStartBytes)
		{
			// Compares bytes by position, accepting either case for letters, and returns false at
			// the first mismatch; arrays shorter than 11 bytes are rejected outright.
			if (lineStartBytes.Length < 11) return false;
			if (lineStartBytes[0] != (byte)'M' && lineStartBytes[0] != (byte)'m') return false;
			if (lineStartBytes[1] != (byte)'E' && lineStartBytes[1] != (byte)'e') return false;
			if (lineStartBytes[2] != (byte)'S' && lineStartBytes[2] != (byte)'s') return false;
			if (lineStartBytes[3] != (byte)'S' && lineStartBytes[3] != (byte)'s') return false;
			if (lineStartBytes[4] != (byte)'A' && lineStartBytes[4] != (byte)'a') return false;
			if (lineStartBytes[5] != (byte)'G' && lineStartBytes[5] != (byte)'g') return false;
			if (lineStartBytes[6] != (byte)'E' && lineStartBytes[6] != (byte)'e') return false;
			if (lineStartBytes[7] != (byte)'-') return false;
			if (lineStartBytes[6] != (byte)'I' && lineStartBytes[6] != (byte)'i') return false;
			if (lineStartBytes[7] != (byte)'D' && lineStartBytes[7] != (byte)'d') return false;
			if (lineStartBytes[8] != (byte)':') return false;
			return true;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="lineStartBytes"></param>
		/// <returns></returns>
		private bool IsReceivedLine(byte[] lineStartBytes)
		{
			// Case-insensitive test for "Received:" in bytes 0 to 8. Both callers pass an 11-byte
			// buffer and call it only when more than 8 bytes belong to the current line.
			if (lineStartBytes.Length < 11) return false;
			if (lineStartBytes[0] != (byte)'R' && lineStartBytes[0] != (byte)'r') return false;
			if (lineStartBytes[1] != (byte)'E' && lineStartBytes[1] != (byte)'e') return false;
			if (lineStartBytes[2] != (byte)'C' && lineStartBytes[2] != (byte)'c') return false;
			if (lineStartBytes[3] != (byte)'E' && lineStartBytes[3] != (byte)'e') return false;
			if (lineStartBytes[4] != (byte)'I' && lineStartBytes[4] != (byte)'i') return false;
			if (lineStartBytes[5] != (byte)'V' && lineStartBytes[5] != (byte)'v') return false;
			if (lineStartBytes[6] != (byte)'E' && lineStartBytes[6] != (byte)'e') return false;
			if (lineStartBytes[7] != (byte)'D' && lineStartBytes[7] != (byte)'d') return false;
			if (lineStartBytes[8] != (byte)':') return false;
			return true;
		}

		/// <summary>
		/// Check sender name of incomming email whether the sender is a spammer.
		/// </summary>
		/// <param name="sendersAddress">The sender name for check.</param>
		/// <returns>True if sender is a spammer.</returns>
		private bool IsSenderASpammer(string sendersAddress)
		{
			// Overload that discards the list of failed checks.
			string failedChecks;
			return IsSenderASpammer(sendersAddress, out failedChecks);
		}
		/// <summary>
		/// Check sender name of incomming email whether the sender is a spammer.
		/// </summary>
		/// <param name="sendersAddress">The sender name for check.</param>
		/// <returns>True if sender is a spammer.</returns>
		private bool IsSenderASpammer(string sendersAddress, out string failedChecks)
		{
			// Runs the same enabled checks as IsSenderASpammerAsync and keeps the results in
			// spamCheckResults for the spool header.
			failedChecks = "";
			spamCheckResults = new SpamCheckResult[0];
			try
			{
				ArrayList methodNamesList = new ArrayList();

				if (mailman.settings.spamCheckReverseDnsSmtpEnabled)
				{
					methodNamesList.Add("REVERSE DNS LOOKUP");
				}

				if (mailman.settings.spfSettings.smtpEnabled)
					methodNamesList.Add("_SPF");

				foreach (Ip4rLookup lookup in this.mailman.settings.spamIp4rLookups)
				{
					if (lookup.smtpEnabled) methodNamesList.Add(lookup.name);
				}

				string[] methods = (string[])methodNamesList.ToArray(typeof(string));

				SpamCheckArgs args = new SpamCheckArgs();
				args.sender = sendersAddress;
				args.sendersIp = this.connectedIP;

				spamCheckResults = SpamChecks.RunChecks(methods, args);
				// Failed check names are joined with ", ", for example "REVERSE DNS LOOKUP, _SPF";
				// unlike MAILAsyncEnd, the SPF result is not shown.
				foreach (SpamCheckResult result in spamCheckResults)
				{
					if (SpamChecks.DidSpamCheckFail(result))
					{
						failedChecks += result.name + ", ";
					}
				}
				failedChecks = failedChecks.Trim(',', ' ');
				int spamWeight = SpamChecks.GetGlobalSpamWeight(spamCheckResults);
				// A combined weight at or above spamSmtpBlockThreshold marks the sender as a
				// spammer; any exception gives false.
				if (spamWeight >= this.mailman.settings.spamSmtpBlockThreshold) return true;
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Processes a leading ".". If ".\r\n", then put ""(default). otherwise
		/// </summary>
		/// <param name="data">A target data for process.</param>
		/// <param name="bAdd">Is.</param>
		/// <returns></returns>
		public MemoryStream DoPeriodHandling(byte[] data, bool bAdd)
		{
			// Wraps the bytes in a MemoryStream and returns the rewritten copy.
			using (var stream = new MemoryStream(data))
			{
				return DoPeriodHandling(stream, bAdd);

			}
		}

		/// <summary>
		/// Processes a leading ".". If ".\r\n", then put ""(default). otherwise
		/// </summary>
		/// <param name="stream">A target stream for process.</param>
		/// <param name="bAdd">Is.</param>
		/// <returns></returns>
		public MemoryStream DoPeriodHandling(Stream stream, bool bAdd)
		{
			// Rewrites the text line by line with CRLF endings. With bAdd true, ".x" becomes
			// "..x"; with false, "..x" becomes ".x"; lines not starting with '.' pass through
			// unchanged.
			MemoryStream destStream = new MemoryStream();
			byte[] destData = null;

			// Read data from source data stream.
			StreamReader sr = new StreamReader(stream);
			// Reading always starts from position 0, whatever position the caller left.
			stream.Position = 0;
			string fileReadLine = sr.ReadLine();
			while (fileReadLine != null)
			{
				// whether the line starts with "."
				if (fileReadLine.StartsWith("."))
				{
					// maybe line is ".\r\n".
					if (fileReadLine == ".\r\n")
					{
						fileReadLine = "";
					}
					else
					{
						// Add "." or remove "."
						if (bAdd)
							fileReadLine = "." + fileReadLine;
						else
							fileReadLine = fileReadLine.Substring(1);
					}
				}
				// Write to the target data stream.
				destData = Encoding.Default.GetBytes(fileReadLine + "\r\n");
				destStream.Write(destData, 0, destData.Length);

				// Read next
				fileReadLine = sr.ReadLine();
			}

			// Closing the reader also closes the source stream; the result is rewound to 0 for the
			// caller.
			sr.Close();

			destStream.Position = 0;

			return destStream;
		}

		/// <summary>
		/// Parse the string to divide command text and arguments.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public string GetArgsText(string input, string commandTextToRemove)
		{
			// Removes as many characters as the command name has, without checking them: "MAIL
			// FROM:<a@b>" with "MAIL" gives "FROM:<a@b>". Input shorter than the name comes back
			// trimmed.
			string result = input.Trim();
			if (result.Length >= commandTextToRemove.Length)
			{
				result = result.Substring(commandTextToRemove.Length).Trim();
			}
			return result;
		}

		/// <summary>
		/// Retrieve host name by IP address.
		/// </summary>
		/// <param name="ipStr"></param>
		/// <returns></returns>
		public string GetHostName(string ipStr)
		{
			// Reverse (PTR) lookup of the IP; any exception gives "UnknownHost".
			try
			{
				return EvbeDex.DNS.PTRLookup.HostByAddress(ipStr);

			}
			catch (Exception)
			{
				return "UnknownHost";
			}
		}

		/// <summary>
		/// Parses "ON" of "OPTIONAL&lt;onFirstPart@firstDomain.dot.com&gt;" string to "onFirstPart@firstDomain.dot.com".
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public string ParseEmailFromPath(string path)
		{
			string result = "";
			try
			{
				// If '>' comes before '<', Substring throws and the catch leaves the result empty.
				if (path.IndexOf('<') != -1 && path.IndexOf('>') != -1)
				{
					int ltIndex = path.IndexOf('<');
					int gtIndex = path.IndexOf('>');
					result = path.Substring(ltIndex + 1, gtIndex - (ltIndex + 1)).Trim();
				}
				else result = path.Trim();

				//remove trailing periods
				while (result.EndsWith(".")) { result = result.Substring(0, result.Length - 1); }

			}
			catch { }
			return result.ToLowerInvariant();
		}

		/// <summary>
		/// Send a response line to the client.
		/// </summary>
		/// <param name="dataStr">response text</param>
		private void SendData(string dataStr)
		{
			// Every reply goes through here: it is sent by the base class, raised to
			// serverResponseEvent, and logged at forensic level with CRLFs turned into spaces.
			base.SendData(dataStr);
			if (this.serverResponseEvent != null) this.serverResponseEvent(this.SessionID, dataStr);
			if (this.log != null) this.log.Add(String.Format("[{0}][{1}] rsp: {2}", this.connectedIP, this.sessionID, dataStr.Replace("\r\n", " ")), LogLevels.forensic);
		}

		/// <summary>
		/// Stripping domain from a given email address.
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		public string StripDomain(string email)
		{
			// Splits at the last '@': "a@b@c" gives "c"; without an '@' the whole input is
			// returned.
			int snailIndex = email.LastIndexOf('@');
			if (snailIndex != -1)
			{
				return email.Substring(snailIndex + 1);
			}
			return email;
		}

		/// <summary>
		/// Accepting a email address from remote host.
		/// </summary>
		/// <param name="domainName"></param>
		/// <returns></returns>
		private bool AcceptRemoteDomain(string domainName)
		{
			try
			{
				// Returns true at the first MX host IP the smarthost settings accept; a failed
				// lookup or no match gives false.
				EvbeDex.DNS.MXRecord[] results = EvbeDex.DNS.MXLookup.Lookup(domainName);
				foreach (EvbeDex.DNS.MXRecord result in results)
				{
					string[] ips = result.IPs;
					foreach (string ip in ips)
					{
						if (this.mailman.settings.smarthost.Accept(ip)) return true;
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Send a exception message to SmarterMail log file.
		/// </summary>
		/// <param name="ex"></param>
		private void LogException(Exception ex)
		{
			// Logs the message and stack trace at error level, tagged with the client IP and
			// session ID.
			if (this.log != null) this.log.Add(String.Format("[{0}][{1}] Exception: {2}\r\n{3}", this.connectedIP, this.sessionID, ex.Message, ex.StackTrace), LogLevels.error);
		}

		/// <summary>
		/// Count bad recipients, starts session shutdown when limit is exceeded.
		/// </summary>
		/// <returns>true if the bad recipient limit is on and has been exceeded, false otherwise</returns>
		private bool CountBadConsecutiveRecipient_HasExceededLimit()
		{
			// A limit of zero or less turns counting off. With a limit of 3, the first three
			// consecutive refusals return false and the fourth returns true.
			if (mailman.settings.MaxBadConsecutiveRecipients <= 0)
				return false;
			return ++this._MaxBadConsecutiveRecipients > mailman.settings.MaxBadConsecutiveRecipients;
		}

		/// <summary>
		/// Clears the bad consecutive recipient counter
		/// </summary>
		private void ResetBadConsecutiveRecepientCount()
		{
			// Called only when a recipient is accepted, so the limit counts consecutive refusals
			// rather than a session total.
			this._MaxBadConsecutiveRecipients = 0;
		}

		/// <summary>
		/// Shutdown after too many bad recipients
		/// </summary>
		private void SignalEndSession_MaxBadRecipients()
		{
			// Sends 550 after the recipient's own refusal, counts a termination and sets quit so
			// the session ends.
			SendData("550 Too many bad consecutive recipients.\r\n");
			ReportTermination();
			this.quit = true;
		}
		#endregion
	}
}

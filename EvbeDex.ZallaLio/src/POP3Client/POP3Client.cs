using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using EvbeDex.DNS;


namespace EvbeDex.ZallaLio.POP3Client
{
	
	public delegate void LogDelegate(string logLine);

	
	/// <summary>
	/// The type of commands that the POP3 server accepts.
	/// </summary>
	public enum PopCommandType
	{
		User,
		Pass,
		Apop,
		Stat,
		List, 
		Uidl,
		Retr,
		Dele,
		Rset,
		Noop,
		Quit,
		None
	}

	/// <summary>
	/// Enum for results of the POP3 session.
	/// </summary>
	public enum PopSessionCompletionStatus
	{
		Success,
		Unknown,
		Exception,
		TimeOut,
		ConnectionFailed,
		LoginFailed,
		
	}
	
	/// <summary>
	/// Encapsulates the POP3 protocol.  Used to retrieve messages from a remote POP3 server.
	/// </summary>
	public class POP3Client
	{


		/// <summary>
		/// Public and mutable. The constructor copies useSSL out of it, so changing settings.useSSL
		/// after construction has no effect on this client.
		/// </summary>
		public POP3ClientAccountSettings settings;
		private ClientConnectionSync clientConnection;
		
		private Thread runThread;
		
		public event LogDelegate logEvent;
		
		private string storeFolder = "";
		private bool success;
		private bool useSSL;
		
		private bool messageCountRetrieved;
		private uint messageCount;

		private PopCommandType lastPopCommand = PopCommandType.None;

		private object threadStartLockObj = new Object();

		public static int timeout = 60000;
		

		private const byte qMarkByte = 63; // 63 == '?' == QMark
		private const byte newLineByte = 10; //newLineByte == '\n' (LineFeed)
		
		public PopSessionCompletionStatus completionStatus = PopSessionCompletionStatus.Unknown;
		
		/// <summary>
		/// Sends STAT on first use and caches the count. If STAT fails it returns 0 without
		/// caching, so the next read sends STAT again.
		/// </summary>
		private uint MessageCount
		{
			get
			{
				if (!messageCountRetrieved)
				{
					messageCount = GetMessageCount();					
				}
				return messageCount;
			}
		}

		
		public bool Success
		{
			get
			{
				return success;
			}
		}


		

		public POP3Client(POP3ClientAccountSettings settings, string storeFolder)
		{
			this.settings = settings;
			this.storeFolder = storeFolder;
			useSSL = settings.useSSL;
		}

		/// <summary>
		/// Tells the POP3Client session to begin retrieving messages.
		/// </summary>
		public void StartPOPRetrieval()
		{
			lock (threadStartLockObj)
			{
				// Only one retrieval thread may run at a time. A second start while the first is
				// alive is ignored.
				if (runThread != null && runThread.IsAlive)
					return;
					
				runThread = new Thread(new ThreadStart(DoPOPRetrieval));
				runThread.Start();
			}
		}

		/// <summary>
		/// Internal method containing the main loop of the POP3 session.
		/// </summary>
		public void DoPOPRetrieval()
		{
			
			// Each step runs only if the previous one returned true. Quit and success = true are
			// reached only when connect, login and retrieval all succeed.
			bool ok = false;
			try
			{
				success = false;
				messageCountRetrieved = false;
				ok = Connect();
				
				if (!ok)
				{
					return;
				}
				
				ok = Login();
				
				if (!ok)
				{
					return;
				}
				
				ok = RetrieveMessages();
				
				if (!ok)
				{
					return;
				}
				
				//Only delete messages if they shouldn't be left on the server.
				if(!settings.leaveMailOnServer)
				{
					ok = DeleteAllMessages();	
				}
				
				Quit();
				success = true;
			}
			catch (ThreadInterruptedException)
			{
				completionStatus = PopSessionCompletionStatus.Exception;
			}
			catch (Exception ex)
			{
				completionStatus = PopSessionCompletionStatus.Exception;
				
				LogException(ex);

				if (clientConnection != null && clientConnection.IsConnected)
				{
					try
					{
						Quit();
					}
					catch (Exception quitEx)
					{
						LogException(quitEx);
					}
				}
			}
			finally
			{
				// Runs on every exit path, including the early returns, so the socket is closed
				// and the field cleared after each session.
				if (clientConnection != null)
				{
					clientConnection.Close();
				}
				
				clientConnection = null;
			}
		}
		
		#region POP session commands

		/// <summary>
		/// Connects to the POP3 server
		/// </summary>
		private bool Connect()
		{
			
			string ipAddr = ALookup.LookupSingle(settings.server);
			
			// An empty result from the lookup means the server name could not be resolved.
			if (ipAddr.Length == 0)
			    return false;


			bool replyOK = false;
			string replyText = "";
			
			try
			{
				clientConnection = new ClientConnectionSync(ipAddr, settings.port);
				clientConnection.hostName = settings.server;
				// Must be set before Connect, because the SSL handshake happens inside Connect and
				// authenticates against hostName.
				clientConnection.useSSL = useSSL;
				clientConnection.Connect(1);
				if (clientConnection.IsConnected)
				{
					if(logEvent != null)
						logEvent(string.Format("[{0}:{1}] Connection to {2} succeeded", settings.server, settings.userName, ipAddr));

					//Get the server's connection response
					if (!GetSingleLineResponse(timeout, ref replyOK, ref replyText))
					{
						if(logEvent != null)
							logEvent(string.Format("[{0}:{1}] Could not understand servers response to connection", settings.server, settings.userName));

						return false;
					}
					else if (!replyOK)
					{
						if(logEvent != null)
							logEvent(string.Format("[{0}:{1}] Server rejected connection, replied \"{2}\".", settings.server, settings.userName, replyText));

						return false;
					}
				}
				else
				{
					if(logEvent != null)
						logEvent(string.Format("[{0}:{1}] Connection to {2} failed", settings.server, settings.userName, ipAddr));
				}
			}
			catch
			{
				if(clientConnection != null)
				{
					clientConnection.Close();
					clientConnection = null;
				}

				if(logEvent != null)
						logEvent(string.Format("[{0}:{1}] Connection to {2} failed", settings.server, settings.userName, ipAddr));
			}
			
			// Decides success from the connection state, so a refused connection that threw is
			// reported as false.
			return clientConnection != null  && clientConnection.IsConnected;
		}

		/// <summary>
		/// Logsin to the POP3 server.
		/// </summary>
		private bool Login()
		{
			
			try
			{
				// USER must precede PASS. Each command line is terminated with CRLF as POP3
				// requires.
				string userLine = string.Format("{0}{1}", string.Format("USER {0}", settings.userName), "\r\n");
				string passLine = string.Format("{0}{1}", string.Format("PASS {0}", settings.password), "\r\n");
		
				bool ok = SendSingleLineCommand(userLine, PopCommandType.User);
				if (!ok)
				{
					if(logEvent != null)
						logEvent(string.Format("[{0}:{1}] Login with username \"{2}\" failed.", settings.server, settings.userName, settings.userName));

					return false;
				}
				
				ok = SendSingleLineCommand(passLine, PopCommandType.Pass);
				if (!ok)
				{
					if(logEvent != null)
						logEvent(string.Format("[{0}:{1}] Login failed.", settings.server, settings.userName));
					
					return false;
				}
				
			}
			catch (Exception ex)
			{
				LogException(ex);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Top level for retrieving messages.  Handles deciding between all or only new messages.
		/// </summary>
		private bool RetrieveMessages()
		{
			
			//If not leaving mail on the server, just get all of it, otherwise just get the messages we don't have.
			if (!settings.leaveMailOnServer)
			{
				bool ok = RetrieveAllMessages();
				if (!ok)
					return false;
			}
			else
			{
				bool ok = RetrieveNewMessages();
				if (!ok)
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Retrieves all messages from the POP3 server.
		/// </summary>
		private bool RetrieveAllMessages()
		{
			
			// The count is unsigned, so this only catches zero, which also covers a failed STAT.
			if(MessageCount <= 0)
		    	return true;

			// POP3 message numbers are 1-based, so this runs 1..MessageCount inclusive.
			for (uint message = 1; message <= MessageCount; message++)
			{
				bool ok = RetrieveMessage(message);
				if (!ok)
					return false;
			}
			
			return true;
		}


		/// <summary>
		/// Only retrieves messages from the POP3 server that have not been previously downloaded (based on unique id [UIDL]) and it saves their unique ids to a file
		/// </summary>
		private bool RetrieveNewMessages()
		{
			
			// Default location is uidl.dat in the store folder. A non-empty settings.uidlPath
			// overrides it.
			string uidlPath = Path.Combine(storeFolder, "uidl.dat");
			
			if(settings.uidlPath.Length > 0)
			{
				uidlPath = settings.uidlPath;
			}
			
			//Load the list of UIDs already downloaded
            Dictionary<string, uint> currentUidls = new Dictionary<string, uint>();
			uint uidlCount = LoadUidlFile(uidlPath, currentUidls);
			
			bool newMessage = false;
			
			//Download each message that hasn't been downloaded previously
			List<UidlEntry> uidlList = new List<UidlEntry>();
			List<UidlEntry> failedEntries = new List<UidlEntry>();
			if (GetUidlList(uidlList))
			{
				foreach (UidlEntry entry in uidlList)
				{
					// Downloads only UIDs missing from the saved file. Known UIDs are skipped
					// whatever their current index.
					if (!currentUidls.ContainsKey(entry.uid))
					{
						if (!RetrieveMessage(entry.index))
							failedEntries.Add(entry);
						newMessage = true;
					}
				}
				foreach (UidlEntry entry in failedEntries)
					uidlList.Remove(entry);
			}
			else
			{
				return false; //No point in continuing
			}
			
			//Resave the uidl file if it doesn't exist or additional messages have been downloaded
			if (newMessage || uidlCount != uidlList.Count)
			{
				using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(uidlPath)))
				{
					// File layout: a 4-byte count, then for each entry a 4-byte index and a
					// length-prefixed string. LoadUidlFile reads it back in this order, and the
					// int count has the same 4 bytes as the uint it reads.
					bw.Write(uidlList.Count);
					foreach (UidlEntry entry in uidlList)
					{
						bw.Write(entry.index);
						bw.Write(entry.uid);
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Gets the unique id list from the server.
		/// </summary>
		private bool GetUidlList(List<UidlEntry> uidlList)
		{
			string[] lines = new string[0];
			bool gotFirstLine = false;
			
			// The UIDL reply may arrive over several reads. The loop keeps reading until the
			// terminating "." line or a timeout.
			SendCommand("UIDL\r\n", PopCommandType.Uidl);
			
			while (true)
			{
				if (!GetMultiLineResponse(timeout, out lines)) 
				{
					SessionTimeout();
					return false;
				}
				
				foreach (string line in lines)
				{
					if (!gotFirstLine)
					{
						// An empty first line is treated as neither '+' nor '-' and rejects the
						// response.
						char firstChar = (line.Length > 0 ? line[0] : ' ');
						if (firstChar == '-')
						{
							//Negative acknowledgment
							if(logEvent != null)
								logEvent(string.Format("[{0}:{1}] UIDL command rejected.  Server responded with {2}", settings.server, settings.userName, line));
							
							return false;
						}
						else if (firstChar != '+') 
						{
							//Not a positive acknowledgment
							if(logEvent != null)
								logEvent(string.Format("[{0}:{1}] Invalid response to UIDL command.  Server responded with {2}", settings.server, settings.userName, line));
							
							return false;
						}
						else
							gotFirstLine = true;
					}
					else //process ever subsequent line of the response
					{
						string cleanedLine = CleanResponseLine(line);
						// A lone "." line terminates a POP3 multi-line response.
						if (cleanedLine == ".")
						{
							//If it is a period we hit the end of the list
							return true;
						}
						else
						{
							//Read the response and find the index number and the message id
							uint index = 0;
							string uid = "";
							string[] parts = cleanedLine.Split(' ');
							// Only lines of exactly "index uid" are kept. Lines that do not split
							// into two parts, or whose index is not a number, are dropped
							// silently.
							if (parts.Length == 2)
							{
								uid = parts[1];
								if (uint.TryParse(parts[0], out index))
								{
									uidlList.Add(new UidlEntry(index, uid));
								}
							}							
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Cleans up a response line so that there is only a space between each word
		/// </summary>
		private static string CleanResponseLine(string responseLine)
		{
			// Collapses runs of spaces so that Split(' ') yields no empty parts. For example, " 1
			// abc " becomes "1 abc".
			responseLine = responseLine.Trim();
			while (responseLine.Contains("  "))
			{
				responseLine = responseLine.Replace("  ", " ");
			}
			return responseLine;
		}
		
		/// <summary>
		/// Processes the unique ids stored in the saved uidl data file
		/// </summary>
		private uint LoadUidlFile(string uidlFile, Dictionary<string, uint> uidlHT)
		{
			uint uidCount = 0;
			
			if (File.Exists(uidlFile))
			{
				try
				{
					using (BinaryReader br = new BinaryReader(File.OpenRead(uidlFile)))
					{
						// Any read error ends loading quietly. Entries read before the error stay
						// in the dictionary, and the count from the header is still returned.
						uidCount = br.ReadUInt32();
						string uid = "";
						uint index = 0;                  	
						for (uint i = 1; i <= uidCount; i++)
						{
							index = br.ReadUInt32();
							uid = br.ReadString();
							// The indexer overwrites rather than throws, so duplicate UIDs in the
							// file keep the last index.
							uidlHT[uid] = index;
						}                    
					}
				}
				catch 
				{
				}
			}

			return uidCount;
		}
		
		/// <summary>
		/// Gets one message from the POP3 server.
		/// </summary>
		/// <param name="messageIndex"></param>
		private bool RetrieveMessage(uint messageIndex)
		{
			string strMessageLine = string.Format("RETR {0}\r\n", messageIndex);
			// A fresh GUID without hyphens (32 hex characters) gives each message a unique file
			// name, so downloads never overwrite each other.
			string filename = Path.Combine(storeFolder, string.Format("{0}.eml", Guid.NewGuid().ToString().Replace("-", "")));

			SendCommand(strMessageLine, PopCommandType.Retr);
			
			byte[] dataBuffer = new byte[1000];
			bool inData = false;
			int bytesReceived = 0;
			string text = "";
			
			Stream writeStream = null;
			
			BinaryWriter bw = null;
			try
			{
				writeStream = new BufferedStream(File.Open(filename, FileMode.Create, FileAccess.Write, FileShare.None));
				bw = new BinaryWriter(writeStream);
				
				while (true)
				{
					if(!inData)
					{
						bytesReceived = clientConnection.Receive(dataBuffer, timeout);
						if (bytesReceived == -1)
						{
							if(logEvent != null)
								logEvent(string.Format("[{0}:{1}] Timed out waiting for message data", settings.server, settings.userName));
							
							return false;
						}
						
						for (int i = 0; i < bytesReceived; i++)
						{
							if (dataBuffer[i] == 0)
							{
								// NUL bytes become '?' before ASCII decoding of the status line.
								dataBuffer[i] = qMarkByte;
							}
							
							if (dataBuffer[i] == newLineByte)
							{
								// Status text accumulates across reads until the first LF is
								// found.
								text += Encoding.ASCII.GetString(dataBuffer, 0, i+1).Trim();
								
								//must at least have '+' or '-', plus a space and newline character
								if (text.Length < 3) 
									return false;
								
								// First ensure that the response was +OK
								else if (text[0] == '+') 
								{
									// Moves the bytes after the status line to the front of the
									// buffer. For example, with 20 bytes received and the LF at
									// i=5, bytes 6..19 move to 0..13 and bytesReceived becomes 14.
									int j = 0;
									for (int k = i+1; k < bytesReceived; k++)
									{
										dataBuffer[j++] = dataBuffer[k];
									}
									bytesReceived = j;
									inData = true;
									dataState = PopDataState.LineStart;
									break; //anything left in the buffer is the beginning of the message
								}
								else if (text[0] == '-' && text.Length >= 4) 
								{
									if(logEvent != null)
										logEvent(string.Format("[{0}:{1}] Retrieve message failed.  Command: \"{2}\".  Server response: \"{3}\"", 
						               						settings.server, settings.userName, strMessageLine, text));
									return false;
								}
								else 
								{ //unknown response
									if(logEvent != null)
										logEvent(string.Format("[{0}:{1}] Retrieve message failed.  Command: \"{2}\".  Server response: \"{3}\"", 
						               						settings.server, settings.userName, strMessageLine, text));
									return false;
								}
							}
						}

						if (!inData)
							text += Encoding.ASCII.GetString(dataBuffer, 0, bytesReceived).Trim();
					}
					
					if (inData)
					{
						// Receives only when nothing was left over after the status line, so
						// leftover message bytes are processed first.
						if (bytesReceived <= 0)
						{
							bytesReceived = clientConnection.Receive(dataBuffer, timeout);
							if (bytesReceived == -1)
							{
								if(logEvent != null)
									logEvent(string.Format("[{0}:{1}] Timed out waiting for message data", settings.server, settings.userName));
								
								return false;
							}
						}
						
						if (ProcessMessageData(bw, dataBuffer, bytesReceived))
						{
							return true; // Got the end of the data
						}
						
						// Zero forces a fresh Receive on the next pass.
						bytesReceived = 0; // Need to force a receive
					}
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
			finally
			{
				// Closing the BinaryWriter also closes the underlying stream. The stream is closed
				// directly only when the writer was never created.
				if (bw != null)
				{
					bw.Flush();
					bw.Close();
				}
				else if(writeStream != null)
				{
					writeStream.Flush();
					writeStream.Close();
				}
			}
			
			return false;
		}
		
		//POP3Client enums for state machine
		public enum PopDataState { None, LineStart, FirstDot };
		/// <summary>
		/// Kept as a field so the end marker is still recognised when CR LF . CR LF is split across
		/// two chunks.
		/// </summary>
		private PopDataState dataState = PopDataState.LineStart;
		
		/// <summary>
		/// Writes a chunk of bytes received as the part of the message from the client.  Handles inserting question marks where there should
		/// be 0 bytes.
		/// </summary>
		/// <param name="bw"></param>
		/// <param name="buffer"></param>
		/// <param name="bytesReceived"></param>
		/// <returns>false for did not find message end marker; true for found message end marker</returns>
		private bool ProcessMessageData(BinaryWriter bw, byte[] buffer, int bytesReceived)
		{
			int lastWritePos = 0;
			bool bDone = false;
		
			for (int i = 0; i < bytesReceived; i++)
			{
				// Check for end of message marker of CR LF . CR LF
				switch (buffer[i])
				{
					// A dot after a line-start dot is the second of a stuffed "..". Advancing
					// lastWritePos drops the first dot, but only when lastWritePos > 0.
					case (byte)'.':
						if (dataState == PopDataState.FirstDot)
						{
							if(lastWritePos > 0)
								lastWritePos++;
							
							dataState = PopDataState.None;
						}
						else if (dataState == PopDataState.LineStart)
						{
							dataState = PopDataState.FirstDot;
						}
						else
						{
							dataState = PopDataState.None;
						}
						break;

					case (byte)'\r':
						// CR after the line-start dot keeps FirstDot, so the following LF
						// completes the end marker.
						if (dataState != PopDataState.FirstDot)
						{
							dataState = PopDataState.None;
						}
						break;
					
					case newLineByte: //LF (newLineByte == '\n')					
						if (dataState == PopDataState.FirstDot)
						{
							// The terminating ".\r\n" is not written to the file.
							bDone = true;
						}
						else
						{
							// Writes each complete line, including its LF, up to and including
							// position i.
							bw.Write(buffer, lastWritePos, i - lastWritePos + 1);
							dataState = PopDataState.LineStart;
							lastWritePos = i + 1;
						}
						break;
						
					case 0:
						buffer[i] = qMarkByte; //change '\0' to '?'
						break;
						
					default:
						dataState = PopDataState.None;
						break;
				}
				
				if (bDone)
					break;
			}
			
			// Writes the unfinished tail of the chunk, except when it ends in a pending line-start
			// dot, which is held back until it is known whether it starts the end marker.
			if (lastWritePos < bytesReceived)
			{
				if(dataState != PopDataState.FirstDot)
				{
					bw.Write(buffer, lastWritePos, bytesReceived - lastWritePos);
				}
			}
			
			return bDone;
		}
		
		/// <summary>
		/// Marks all messages for deletion from the POP3 server.
		/// </summary>
		private bool DeleteAllMessages()
		{
			
			bool onlyOK = true;
			// Deletes from the highest number down to 1. Each DELE is still attempted after an
			// earlier one fails.
			for (uint message = MessageCount; message >= 1; message--)
			{
				if (!DeleteMessage(message))
				    onlyOK = false;
			}
			
			return onlyOK;
		}

		
		private bool DeleteMessage(uint messageIndex)
		{
			string strMessageLine = string.Format("DELE {0}\r\n", messageIndex);

			return SendSingleLineCommand(strMessageLine, PopCommandType.Dele);
		}

		private uint GetMessageCount()
		{
			
			string replyText = "";
			
			// Get message information
			if (!SendSingleLineCommand("STAT\r\n", PopCommandType.Stat, out replyText))
			{
				return 0;
			}

			// Response is positive response with message count and size information
			// For example: +OK 1 243
			
			uint returnVal = 0;
			// ParseSingleLineResponse has already removed "+OK", so the first field is the count.
			// For example, "+OK 2 320" becomes "2 320", giving 2.
			string statLine = replyText.Trim();
			string[] resultInfo = statLine.Split(' ');
			if (resultInfo.Length >= 2)
			{
				uint.TryParse(resultInfo[0], out returnVal);
			}
			
			messageCountRetrieved = true;
			
			return returnVal;
		}

		/// <summary>
		/// Quits the POP3 session and disconnects.
		/// </summary>
		private bool Quit()
		{
			// Quit
			string replyText = "";
			
			bool replyOK = false;
				
			SendCommand("QUIT\r\n", PopCommandType.Quit);
			// QUIT waits only 5 seconds rather than the general timeout.
			if (!GetSingleLineResponse(5000, ref replyOK, ref replyText))
			{
				SessionTimeout();
				return false;
			}

			return true;
		}

		#endregion

		#region POP session helpers

		private void SessionTimeout()
		{}

		private void HandleErrorResponse(string errorText)
		{}

		/// <summary>
		/// This will send the given command and parse the servers response to ensure that the command completed successfully.
		/// This is a helper for all commands that return a single line response.
		/// </summary>
		private bool SendSingleLineCommand(string commandLine, PopCommandType commandType)
		{
			string replyText = "";
			return SendSingleLineCommand(commandLine, commandType, out replyText);
		}
		
		/// <summary>
		/// This will send the given command and parse the servers response to ensure that the command completed successfully.
		/// This is a helper for all commands that return a single line response.
		/// </summary>
		private bool SendSingleLineCommand(string commandLine, PopCommandType commandType, out string replyText)
		{
			bool replyOK = false;
			replyText = "";

			SendCommand(commandLine, commandType);
			
			if (!GetSingleLineResponse(timeout, ref replyOK, ref replyText))
			{
				SessionTimeout();
				return false;
			}

			//Handle the servers negative response
			if (!replyOK)
			{
				HandleErrorResponse(replyText);
				return false;
			}

			return true;
		}

		private void SendQuit()
		{
			SendCommand("QUIT\r\n", PopCommandType.Quit);
		}

		/// <summary>
		/// Send a command to the server
		/// </summary>
		/// <param name="commandLine"></param>
		private void SendCommand(string commandLine, PopCommandType commandType)
		{

			if(logEvent != null)
			{
				string logTextLine = commandLine;
				// Keeps "PASS " and replaces the rest with XXXX, so the password never reaches the
				// log.
				if (commandType == PopCommandType.Pass && commandLine.Length > 5)
					logTextLine = commandLine.Substring(0, 5) + "XXXX";
				
				logEvent(string.Format("[{0}:{1}] CMD: {2}", settings.server, settings.userName, logTextLine.Replace("\r\n", "")));
			}

			lastPopCommand = commandType;
			SendLine(commandLine);
		}

		/// <summary>
		/// Send a string to the server.  Make sure to end the string in a CR-LF "\r\n" if it is appropriate.
		/// </summary>
		/// <param name="line"></param>
		private void SendLine(string line)
		{
			clientConnection.Send(line);
		}

		/// <summary>
		/// Reads one reply from the server.  Return true on success and fillsout replyOK and replyText, unless a communication
		/// error occurs when it returns false.
		/// </summary>
		/// <param name="timeout"></param>
		/// <param name="replyOK"></param>
		/// <param name="replyText"></param>
		private bool GetSingleLineResponse(int timeout, ref bool replyOK, ref string replyText)
		{
			
			string responseLine = "";
			
			if (!clientConnection.ReadLineFromSocket(timeout, out responseLine))
				return false;
			
			return ParseSingleLineResponse(responseLine, ref replyOK, ref replyText);
		}

		/// <summary>
		/// Parses a single line response to see if it is ok and the response if any
		/// </summary>
		/// <param name="responseLine"></param>
		/// <param name="replyOK"></param>
		/// <param name="replyText"></param>
		private bool ParseSingleLineResponse(string responseLine, ref bool replyOK, ref string replyText)
		{
			replyOK = false;
			replyText = "";
			// Shorter lines are reported as unparseable, which is different from a negative reply.
			if (responseLine.Length < 3) //Needs to have at least a '+' or '-', a space and a cr
				return false;
			
			if (responseLine[0] == '+')
			{
				replyOK = true;
				// Substring(3) skips "+OK". The text after "-ERR" keeps its leading "R".
				replyText = responseLine.Length > 4 ? responseLine.Substring(3).Trim() : "";
			}
			else if (responseLine[0] == '-')
			{
				replyOK = false;
				replyText = responseLine.Length > 5 ? responseLine.Substring(3).Trim() : "";
			}
			else
			{
				return false; // Cannot understand what server is saying
			}

			return true;
		}
		
		/// <summary>
		/// Reads the response to a command that has multiple lines in its response and splits it into its lines.
		/// </summary>
		/// <param name="timeout"></param>
		/// <param name="responseLines"></param>
		private bool GetMultiLineResponse(int timeout, out string[] responseLines)
		{
			responseLines = new string[0];
			
			string responseLine = "";
			
			if (!clientConnection.ReadLineFromSocket(timeout, out responseLine))
				return false;
			
			// One read can hold several lines, so CRLF is normalised and the text split. The last
			// element is empty when the read ends in CRLF.
			responseLines = responseLine.Replace("\r\n", "\n").Split('\n');
			return true;
		}

		/// <summary>
		/// Helper for standarized exceptions logging
		/// </summary>
		/// <param name="ex"></param>
		private void LogException(Exception ex)
		{
			if(logEvent != null)
				logEvent(string.Format("[{0}:{1}] Exception: {2}\r\n{3}", settings.server, settings.userName, ex.Message, ex.StackTrace));
		}
		#endregion

		/// <summary>
		/// Subclass to store the Uniqued IDs of messages already downloaded.
		/// </summary>
		public class UidlEntry
		{
			public uint index;
			public string uid = "";
			
			public UidlEntry(uint index, string uid)
			{
				this.index = index;
				this.uid = uid;
			}
		}
		
	}
}

using System;
using System.Net.Sockets;
using System.Threading;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// Serves one directory client connection, reading raw socket bytes and answering each decoded
	/// request through a per-session switchboard.
	/// </summary>
	internal class Session : TcpSession
	{
		private const string ReportTemplate = "Time: {0}; Event: {1}";

		private ExtraSessionSettings _settings;

		public Session(TcpSessionSettings sessionSettings, ExtraSessionSettings extraSettings)
			: base(sessionSettings)
		{
			_settings = extraSettings;
		}

		protected override void ReportBandwidth(int bandwidthUsage)
		{

		}

		/// <summary>
		/// Processes the session's messages until it times out, then closes the connection
		/// </summary>
		public override void StartProcessing()
		{
			try
			{
				ProcessMessageLoop();
			}
			catch (AbortException ae)
			{
				Debugging.ToOutputWindow("Session; error: " + ae);
				LogError(ae, EvbeDex.ZallaLio.MailStore.LogLevels.Fatal);
			}
			catch (Exception ex)
			{
				Debugging.ToOutputWindow(ex);
				LogError(ex);
			}
			finally
			{
				// The socket is closed and the close event raised on every exit path, including
				// timeouts and errors.
				clientSocket.Close();
				clientConnectionClosedEvent(sessionID);
			}
		}

		// Reads the client message from the buffer and processes it.
		private void ProcessMessageLoop()
		{
			clientCommandEvent(sessionID, string.Format(ReportTemplate, DateTime.Now.ToString(), connectedIP));

			int mark = Environment.TickCount;
			int responseMark = mark;
			LdapSwitchboard switchboard = new LdapSwitchboard();

			// The loop ends when either no data has arrived within the command timeout or the
			// whole session has outlived the session timeout, whichever comes first.
			while (Environment.TickCount < responseMark + _settings.msCommandTimeout &&	// timeout
				Environment.TickCount < mark + _settings.msSessionTimeout) 					// session timed out
			{
				if (clientSocket.Available == 0)
				{
					// The client has disconnected or is currently not sending data.
					Thread.Sleep(10); //Guards against too much server resource usage
					continue;
				}

				// Any arrival of data restarts the command timeout, but the session timeout still
				// counts from the start.
				responseMark = Environment.TickCount;

				// Retrieve the data from the buffer.
				// Commence the protocol processing - prepare required data
				byte[] data = ReadFromSocket();
				Debugging.ToOutputWindow("Session; received bytes: " + data.Length);

				// One read can carry several requests, so all of them are drained before polling
				// the socket again.
				ClientMessageQueue messageQueue = new ClientMessageQueue(data);
				while (!messageQueue.Empty)
				{
					try
					{
						ClientMessage message = messageQueue.GetNext();
						clientCommandEvent(sessionID, string.Format(ReportTemplate, DateTime.Now.ToString(), message.AppID.Application.ToString()));

						ServerMessage response = switchboard.Process(message);

						if (clientSocket.Connected && response.Data != null)
						{
							SendData(response.Data);
						}

						serverResponseEvent(sessionID, string.Format(ReportTemplate, DateTime.Now.ToString(), response.ResponseApplication.ToString()));

						Debugging.ToOutputWindow("Processed " + switchboard.LastProcessedApplication + "; responded with " + (response.Data == null ? 0 : response.Data.Length) + " bytes.");
					}
					catch (AbortException)
					{
						throw;
					}
					catch (Exception ex)
					{
						Debugging.ToOutputWindow("Session; error: " + ex);
						LogError(ex);
					}
				}
			}
		}

		private byte[] ReadFromSocket()
		{
			// Reads what is already buffered, then keeps receiving until every request begun in
			// the data is complete, so a request split across reads reaches the queue whole. A
			// rest that does not arrive within the command timeout is given up.
			byte[] data = new byte[clientSocket.Available];
			int received = clientSocket.Receive(data);
			int mark = Environment.TickCount;
			while (MissingBytes(data, received) > 0 && Environment.TickCount < mark + _settings.msCommandTimeout)
			{
				int available = clientSocket.Available;
				if (available == 0)
				{
					Thread.Sleep(10);
					continue;
				}
				Array.Resize(ref data, received + available);
				received += clientSocket.Receive(data, received, available, SocketFlags.None);
				mark = Environment.TickCount;
			}
			if (received < data.Length)
				Array.Resize(ref data, received);
			return data;
		}

		// Returns how many more bytes are needed to complete the last BER element in the data.
		private static int MissingBytes(byte[] data, int count)
		{
			int offset = 0;
			while (offset < count)
			{
				if (count - offset < 2)
					return 2 - (count - offset);
				int lengthByte = data[offset + 1];
				int headerLength = 2;
				long contentLength = lengthByte;
				if ((lengthByte & 0x80) != 0)
				{
					int lengthBytes = lengthByte & 0x7F;
					headerLength += lengthBytes;
					if (count - offset < headerLength)
						return headerLength - (count - offset);
					contentLength = 0;
					for (int i = 0; i < lengthBytes; i++)
						contentLength = (contentLength << 8) | data[offset + 2 + i];
				}
				long end = offset + headerLength + contentLength;
				if (end > count)
					return (int)(end - count);
				offset = (int)end;
			}
			return 0;
		}

		private void LogError(Exception ex, EvbeDex.ZallaLio.MailStore.LogLevels level)
		{
			string errMessage;
			// The exact type is compared, so subclasses of SocketException are logged with their
			// own message.
			if (ex.GetType() == typeof(SocketException))
			{
				SocketException seEx = ex as SocketException;
				int err = seEx.ErrorCode;
				switch (err)
				{
					case 10053:
						errMessage = "Client disconnected.";
						break;
					default:
						errMessage = "Client disconnected (" + seEx.ErrorCode + ")";
						break;
				}
			}
			else
				errMessage = ex.Message;

			log.Add(errMessage, level);
		}

		private void LogError(Exception ex)
		{
			LogError(ex, EvbeDex.ZallaLio.MailStore.LogLevels.Standard);
		}
	}
}

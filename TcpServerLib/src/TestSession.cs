/*
 * Runs a line-based echo session for testing: it greets the client, answers each line with
 * "Command received:" and raises the command, response and error events. It polls the socket and
 * ends after 80 seconds without input; finally it raises the closed event and closes the socket.
 */
using System;
using System.Threading;

namespace TcpServerLib
{
	public class TestSession : TcpSession
	{
		public TestSession(TcpSessionSettings sessionSettings)
			: base(sessionSettings)
		{
		}

		protected override void ReportBandwidth(int bandwidthUsage)
		{
		}

		public override void StartProcessing()
		{
			try
			{
				SendData("TCP Test Server Says Hello.");
				int lastActivity = Environment.TickCount;
				while (true)
				{
					if (clientSocket.Available > 0)
					{
						string command;
						ReadLineFromSocket(60000, out command);
						if (command != null)
						{
							if (clientCommandEvent != null)
								clientCommandEvent(sessionID, command);
							string response = "Command received: " + command;
							SendData(response);
							if (serverResponseEvent != null)
								serverResponseEvent(sessionID, response);
						}
						else if (errorEvent != null)
							errorEvent(new Exception("Client command is null. connectedIP = " + connectedIP));
						lastActivity = Environment.TickCount;
					}
					else
					{
						// unchecked keeps the difference correct when Environment.TickCount wraps
						// past int.MaxValue.
						if (unchecked(Environment.TickCount - lastActivity) > 80000)
						{
							SendData("Session timeout, Server signing off\r\n");
							break;
						}
						// A short sleep between polls keeps the idle loop from spinning.
						Thread.Sleep(30);
					}
				}
			}
			catch (Exception ex)
			{
				if (errorEvent != null)
					errorEvent(ex);
			}
			finally
			{
				if (clientConnectionClosedEvent != null)
					clientConnectionClosedEvent(sessionID);
				clientSocket.Close();
			}
		}
	}
}

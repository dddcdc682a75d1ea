// Stand-in for the ClamAV daemon (clamd): answers SCAN and STREAM on TCP, finding only the EICAR test signature.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ClamAV
{
	/// <summary>
	/// A clamd on an address and port: "SCAN path\n" answers "path: OK" or "path: Eicar-Test-Signature FOUND";
	/// "STREAM" answers "PORT n", takes the data on that port until the sender closes, then answers "stream: ...".
	/// </summary>
	public class ClamdServer
	{
		public const string VirusName = "Eicar-Test-Signature";
		private static readonly byte[] eicar = Encoding.ASCII.GetBytes(@"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*");
		private TcpListener listener;

		/// <summary>
		/// Listens on the address and port (0: any free one) and answers on a background thread.
		/// </summary>
		public ClamdServer(IPAddress address, int port)
		{
			listener = new TcpListener(address, port);
			listener.Start();
			Thread t = new Thread(Accept);
			t.IsBackground = true;
			t.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Stop()
		{
			listener.Stop();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					Thread t = new Thread(delegate() { Serve(client); });
					t.IsBackground = true;
					t.Start();
				}
			}
			catch { }
		}

		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				{
					NetworkStream stream = client.GetStream();
					string command = ReadCommand(stream);
					string reply;
					if (command.StartsWith("SCAN "))
					{
						string path = command.Substring(5);
						reply = File.Exists(path) ? path + ": " + Verdict(File.ReadAllBytes(path)) : path + ": lstat() failed: No such file or directory. ERROR";
					}
					else if (command == "STREAM")
					{
						TcpListener data = new TcpListener(((IPEndPoint)listener.LocalEndpoint).Address, 0);
						data.Start();
						Send(stream, "PORT " + ((IPEndPoint)data.LocalEndpoint).Port);
						MemoryStream received = new MemoryStream();
						using (TcpClient dataClient = data.AcceptTcpClient())
							dataClient.GetStream().CopyTo(received);
						data.Stop();
						reply = "stream: " + Verdict(received.ToArray());
					}
					else
						reply = "UNKNOWN COMMAND";
					Send(stream, reply);
				}
			}
			catch { }
		}

		/// <summary>
		/// A command ends at a newline or NUL; "STREAM" also comes without an end, as a client may send it.
		/// </summary>
		private static string ReadCommand(NetworkStream stream)
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n' && b != 0)
			{
				sb.Append((char)b);
				if (sb.ToString() == "STREAM" && !stream.DataAvailable)
					break;
			}
			return sb.ToString().Trim();
		}

		private static string Verdict(byte[] data)
		{
			for (int i = 0; i + eicar.Length <= data.Length; i++)
			{
				int j = 0;
				while (j < eicar.Length && data[i + j] == eicar[j])
					j++;
				if (j == eicar.Length)
					return VirusName + " FOUND";
			}
			return "OK";
		}

		private static void Send(NetworkStream stream, string line)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// ClamAV.exe [port]: a clamd on 127.0.0.1 (port 3310 unless given) until the process ends.
		/// </summary>
		public static void Main(string[] args)
		{
			ClamdServer server = new ClamdServer(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 3310);
			Console.WriteLine("clamd stand-in listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

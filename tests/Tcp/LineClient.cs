using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Tests.Tcp
{
	/// <summary>
	/// A line client of the protocol tests: sends commands, reads CRLF lines
	/// </summary>
	internal class LineClient : IDisposable
	{
		private TcpClient client;
		private StreamReader reader;
		private NetworkStream stream;

		public LineClient(int port)
		{
			client = new TcpClient("127.0.0.1", port);
			stream = client.GetStream();
			stream.ReadTimeout = 10000;
			reader = new StreamReader(stream, Encoding.ASCII);
		}

		public string ReadLine()
		{
			return reader.ReadLine();
		}

		/// <summary>
		/// Reads lines until one starts with the prefix; gives all of them
		/// </summary>
		public string ReadUntil(string prefix)
		{
			StringBuilder text = new StringBuilder();
			string line;
			do
			{
				line = reader.ReadLine();
				if (line == null)
					break;
				text.Append(line).Append("\n");
			} while (!line.StartsWith(prefix));
			return text.ToString();
		}

		public string Send(string command)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(command + "\r\n");
			stream.Write(bytes, 0, bytes.Length);
			return ReadLine();
		}

		public void Write(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		public void Dispose()
		{
			client.Close();
		}
	}
}

using System;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Reads the lines of one message from a byte range of a file. Each line keeps its line
	/// ending, and FilePosition is the file offset just after the last line returned.
	/// </summary>
	public class MessageLineFeeder
	{
		private Stream stream;
		private long endPosition;
		private long filePosition;
		private byte[] buffer = new byte[8192];
		private int bufferLength = 0;
		private int bufferIndex = 0;

		/// <summary>
		/// Reads from the reader's current position to the end of its stream.
		/// </summary>
		public MessageLineFeeder(BinaryReader br)
			: this(br, br.BaseStream.Position, br.BaseStream.Length)
		{
		}

		public MessageLineFeeder(BinaryReader br, long startPosition, long endPosition)
		{
			stream = br.BaseStream;
			stream.Seek(startPosition, SeekOrigin.Begin);
			this.filePosition = startPosition;
			this.endPosition = Math.Min(endPosition, stream.Length);
		}

		/// <summary>
		/// The file offset just after the last line returned by ReadLine.
		/// </summary>
		public long FilePosition
		{
			get { return filePosition; }
		}

		/// <summary>
		/// Returns false at the end of the range. The line returned ends with its "\r\n" or "\n",
		/// except a last line that has none.
		/// </summary>
		public bool ReadLine(out string line)
		{
			line = null;
			if (filePosition >= endPosition)
				return false;

			MemoryStream lineBytes = new MemoryStream();
			while (filePosition < endPosition)
			{
				if (bufferIndex >= bufferLength)
				{
					bufferLength = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, endPosition - filePosition));
					bufferIndex = 0;
					if (bufferLength <= 0)
					{
						endPosition = filePosition;
						break;
					}
				}

				byte b = buffer[bufferIndex++];
				filePosition++;
				lineBytes.WriteByte(b);
				if (b == (byte)'\n')
					break;
			}

			line = Encoding.Default.GetString(lineBytes.GetBuffer(), 0, (int)lineBytes.Length);
			return true;
		}
	}
}

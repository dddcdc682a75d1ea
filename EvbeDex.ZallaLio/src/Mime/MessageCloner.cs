using System;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// Copies a message file with a changed header: the header is read into header, changed
	/// by the caller, and Write puts it before the original body bytes.
	/// </summary>
	public class MessageCloner
	{
		public RFC2822Header header;
		private string sourcePath;
		private long bodyOffset;

		public MessageCloner(string sourcePath)
		{
			this.sourcePath = sourcePath;

			StringBuilder text = new StringBuilder();
			using (BinaryReader reader = new BinaryReader(new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				GroupFileAccess.MessageLineFeeder feeder = new GroupFileAccess.MessageLineFeeder(reader, 0, reader.BaseStream.Length);
				string line;
				while (feeder.ReadLine(out line) && line.TrimEnd('\r', '\n').Length > 0)
					text.Append(line);
				bodyOffset = feeder.FilePosition;
			}
			header = new RFC2822Header(text.ToString());
		}

		/// <summary>
		/// Writes the header, the empty line after it and the original body to a new file.
		/// </summary>
		public void Write(string destinationPath)
		{
			using (FileStream output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
			using (FileStream input = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				byte[] headerBytes = Encoding.Default.GetBytes(header.ToString());
				output.Write(headerBytes, 0, headerBytes.Length);

				input.Seek(bodyOffset, SeekOrigin.Begin);
				byte[] buffer = new byte[8192];
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
					output.Write(buffer, 0, read);
			}
		}
	}
}

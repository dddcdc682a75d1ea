// Stand-in for Abderaware.Net.Mime: quoted-printable encoding of a text, read out as ASCII bytes.
using System;
using System.Text;

namespace Abderaware.Net.Mime
{
	public class QuotedPrintableEncoder
	{
		private byte[] encoded;
		private int position;

		public QuotedPrintableEncoder(string text)
		{
			StringBuilder sb = new StringBuilder();
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int l = 0; l < lines.Length; l++)
			{
				byte[] bytes = Encoding.Default.GetBytes(lines[l]);
				int lineLength = 0;
				for (int i = 0; i < bytes.Length; i++)
				{
					byte b = bytes[i];
					bool last = i == bytes.Length - 1;
					string piece = (b >= 33 && b <= 126 && b != '=') || ((b == ' ' || b == '\t') && !last)
						? ((char)b).ToString()
						: "=" + b.ToString("X2");
					if (lineLength + piece.Length > 75)
					{
						sb.Append("=\r\n");
						lineLength = 0;
					}
					sb.Append(piece);
					lineLength += piece.Length;
				}
				if (l < lines.Length - 1)
					sb.Append("\r\n");
			}
			encoded = Encoding.ASCII.GetBytes(sb.ToString());
		}

		public long Length
		{
			get { return encoded.Length; }
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			int n = Math.Min(count, encoded.Length - position);
			Array.Copy(encoded, position, buffer, offset, n);
			position += n;
			return n;
		}
	}
}

// Stand-in for Abderaware.Net.Mime: base64 encoding of a text in 76-character lines, read out as ASCII bytes.
using System;
using System.Text;

namespace Abderaware.Net.Mime
{
	public class Base64Encoder
	{
		private byte[] encoded;
		private int position;

		public Base64Encoder(string text)
		{
			string b64 = Convert.ToBase64String(Encoding.Default.GetBytes(text));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < b64.Length; i += 76)
				sb.Append(b64.Substring(i, Math.Min(76, b64.Length - i))).Append("\r\n");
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

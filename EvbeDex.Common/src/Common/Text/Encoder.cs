using System;
using System.Text;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Makes text ready for a message in the code page the user writes in: 7-bit text stays as it is, other text
	/// becomes quoted-printable (bodies) or RFC 2047 encoded words (headers).
	/// </summary>
	public class Encoder
	{
		/// <summary>
		/// The code pages a message may be written in: ASCII, UTF-8, the ISO-8859 and Windows pages, and the
		/// East Asian and Cyrillic mail character sets.
		/// </summary>
		public static readonly int[] EmailCodePages = {
			20127, 65001, 28591, 28592, 28593, 28594, 28595, 28596, 28597, 28598, 28599, 28603, 28605,
			1250, 1251, 1252, 1253, 1254, 1255, 1256, 1257, 1258, 874,
			932, 50220, 51932, 936, 54936, 950, 949, 51949, 20866, 21866
		};

		/// <summary>
		/// Whether this machine can encode text in the code page.
		/// </summary>
		public static bool Available(int codePage)
		{
			try
			{
				Encoding.GetEncoding(codePage);
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static bool IsSevenBit(string text)
		{
			foreach (char c in text)
			{
				if (c > 127)
					return false;
			}
			return true;
		}

		private static Encoding GetEncoding(int codePage, string text)
		{
			Encoding enc;
			try
			{
				enc = Encoding.GetEncoding(codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ReplacementFallback);
				enc.GetBytes(text);
				return Encoding.GetEncoding(codePage);
			}
			catch
			{
				// The code page can't hold every character: UTF-8 can.
				return Encoding.UTF8;
			}
		}

		/// <summary>
		/// A body in the code page, quoted-printable when it isn't 7-bit (lines kept under 76 characters).
		/// </summary>
		public static EncodedResult EncodeBodyString(string text, int codePage)
		{
			text = text ?? "";
			EncodedResult r = new EncodedResult();
			r.encoding = GetEncoding(codePage, text);
			if (IsSevenBit(text))
			{
				r.text = text;
				r.transferEncoding = EncodedResult.TransferEncodings.none;
				return r;
			}
			StringBuilder sb = new StringBuilder();
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int l = 0; l < lines.Length; l++)
			{
				int lineLen = 0;
				byte[] bytes = r.encoding.GetBytes(lines[l]);
				for (int i = 0; i < bytes.Length; i++)
				{
					byte b = bytes[i];
					bool last = i == bytes.Length - 1;
					string piece = (b == '=' || b > 126 || (b < 32 && b != '\t') || (last && (b == ' ' || b == '\t')))
						? "=" + b.ToString("X2")
						: ((char)b).ToString();
					if (lineLen + piece.Length > 75)
					{
						sb.Append("=\r\n");
						lineLen = 0;
					}
					sb.Append(piece);
					lineLen += piece.Length;
				}
				if (l < lines.Length - 1)
					sb.Append("\r\n");
			}
			r.text = sb.ToString();
			r.transferEncoding = EncodedResult.TransferEncodings.QuotedPrintable;
			return r;
		}

		/// <summary>
		/// A header value in the code page: as it is when 7-bit, else Q-encoded words, folded so that each line with
		/// the header's name (for example "Subject: ") stays under 76 characters.
		/// </summary>
		public static EncodedResult EncodeHeaderString(string text, int codePage, string headerName)
		{
			text = text ?? "";
			EncodedResult r = new EncodedResult();
			r.encoding = GetEncoding(codePage, text);
			if (IsSevenBit(text))
			{
				r.text = text;
				return r;
			}
			string prefix = "=?" + r.encoding.WebName + "?Q?";
			StringBuilder sb = new StringBuilder();
			StringBuilder word = new StringBuilder();
			int used = (headerName ?? "").Length;
			foreach (char c in text)
			{
				string piece;
				if (c == ' ')
					piece = "_";
				else if (c < 128 && char.IsLetterOrDigit(c))
					piece = c.ToString();
				else
				{
					StringBuilder hex = new StringBuilder();
					foreach (byte b in r.encoding.GetBytes(c.ToString()))
						hex.Append("=" + b.ToString("X2"));
					piece = hex.ToString();
				}
				if (used + prefix.Length + word.Length + piece.Length + 2 > 75 && word.Length > 0)
				{
					sb.Append(prefix).Append(word).Append("?=\r\n ");
					word.Length = 0;
					used = 1;
				}
				word.Append(piece);
			}
			sb.Append(prefix).Append(word).Append("?=");
			r.text = sb.ToString();
			r.transferEncoding = EncodedResult.TransferEncodings.QuotedPrintable;
			return r;
		}

		/// <summary>
		/// The encoding of the code page (UTF-8 when the code page is unknown).
		/// </summary>
		public static Encoding GetEncoder(int codePage)
		{
			try
			{
				return Encoding.GetEncoding(codePage);
			}
			catch
			{
				return Encoding.UTF8;
			}
		}

		/// <summary>
		/// A header value with its encoded words decoded.
		/// </summary>
		public static string DecodeHeaderString(string text)
		{
			return CommonTextConverter.FindAndDecodeWords(text);
		}
	}
}

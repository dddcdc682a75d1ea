using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Conversions between the encodings mail text arrives in: base64, quoted-printable, RFC 2047 encoded words and character sets.
	/// </summary>
	public class CommonTextConverter
	{
		private static readonly Regex rxWord = new Regex(@"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", RegexOptions.Compiled);
		private static readonly Regex rxBetweenWords = new Regex(@"(=\?[^?]+\?[BbQq]\?[^?]*\?=)\s+(?==\?[^?]+\?[BbQq]\?[^?]*\?=)", RegexOptions.Compiled);
		private static readonly Encoding latin1 = Encoding.GetEncoding(28591);

		/// <summary>
		/// Base64 of the text's UTF-8 bytes.
		/// </summary>
		public static string base64Encode(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
		}

		/// <summary>
		/// The UTF-8 text of base64 data.
		/// </summary>
		public static string base64Decode(string data)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(data ?? ""));
		}

		/// <summary>
		/// Decodes every RFC 2047 encoded word (=?charset?B|Q?...?=) in the text; the space between two words goes.
		/// </summary>
		public static string FindAndDecodeWords(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf("=?") < 0)
				return text ?? "";
			text = rxBetweenWords.Replace(text, "$1");
			return rxWord.Replace(text, delegate(Match m)
			{
				try
				{
					Encoding enc = GetEncoding(m.Groups[1].Value);
					byte[] bytes = m.Groups[2].Value.ToUpperInvariant() == "B"
						? Convert.FromBase64String(m.Groups[3].Value)
						: QPBytes(m.Groups[3].Value, true);
					return enc.GetString(bytes);
				}
				catch
				{
					return m.Value;
				}
			});
		}

		/// <summary>
		/// True when the text holds an encoded word; codePage gets the first word's character set.
		/// </summary>
		public static bool GetEncodingCharset(string text, ref int codePage)
		{
			Match m = rxWord.Match(text ?? "");
			if (!m.Success)
				return false;
			try
			{
				codePage = GetEncoding(m.Groups[1].Value).CodePage;
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// The bytes read as the named character set.
		/// </summary>
		public static string SwitchEncoding(byte[] bytes, string charSet)
		{
			return GetEncoding(charSet).GetString(bytes);
		}

		/// <summary>
		/// Text whose characters each hold one byte (as read in ISO-8859-1), read again as the named character set.
		/// </summary>
		public static string SwitchEncoding(string text, string charSet)
		{
			return GetEncoding(charSet).GetString(latin1.GetBytes(text ?? ""));
		}

		/// <summary>
		/// Decodes quoted-printable text to one character a byte (ISO-8859-1).
		/// </summary>
		public static string DecodeQuotedPrintable(string text)
		{
			return latin1.GetString(QPBytes(text, false));
		}

		/// <summary>
		/// The bytes of quoted-printable text; charSet is the set the text is in.
		/// </summary>
		public static byte[] GetBytesFromQP(string text, string charSet)
		{
			return QPBytes(text, false);
		}

		/// <summary>
		/// Decodes quoted-printable: =XX is a byte, "=" at a line end joins lines; in encoded words '_' is a space.
		/// </summary>
		internal static byte[] QPBytes(string text, bool underscoreIsSpace)
		{
			MemoryStream ms = new MemoryStream();
			text = text ?? "";
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '=')
				{
					if (i + 2 < text.Length + 0 && text[i + 1] == '\r' && text[i + 2] == '\n') { i += 2; continue; }
					if (i + 1 < text.Length && text[i + 1] == '\n') { i += 1; continue; }
					if (i + 2 < text.Length && IsHex(text[i + 1]) && IsHex(text[i + 2]))
					{
						ms.WriteByte(Convert.ToByte(text.Substring(i + 1, 2), 16));
						i += 2;
						continue;
					}
					if (i == text.Length - 1)
						continue;
				}
				if (c == '_' && underscoreIsSpace)
				{
					ms.WriteByte(0x20);
					continue;
				}
				byte[] b = c < 256 ? new byte[] { (byte)c } : Encoding.UTF8.GetBytes(c.ToString());
				ms.Write(b, 0, b.Length);
			}
			return ms.ToArray();
		}

		private static bool IsHex(char c)
		{
			return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
		}

		/// <summary>
		/// The encoding a charset name stands for; unknown names give ISO-8859-1.
		/// </summary>
		public static Encoding GetEncoding(string charSet)
		{
			try
			{
				return Encoding.GetEncoding((charSet ?? "").Trim().Trim('"'));
			}
			catch
			{
				return latin1;
			}
		}
	}
}

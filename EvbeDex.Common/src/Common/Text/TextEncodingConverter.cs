using System;
using System.Text;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Decodes transfer-encoded text into a string.
	/// </summary>
	public class TextEncodingConverter
	{
		/// <summary>
		/// Decodes quoted-printable ('_' read as a space, as in encoded words) or base64 text, reading the bytes in the character set.
		/// </summary>
		public static string DecodeString(string text, EncodingSubtype subtype, Charset charset)
		{
			byte[] bytes;
			switch (subtype)
			{
				case EncodingSubtype.QuotedPrintable:
					bytes = CommonTextConverter.QPBytes(text, true);
					break;
				case EncodingSubtype.Base64:
					bytes = Convert.FromBase64String((text ?? "").Trim());
					break;
				default:
					return text;
			}
			switch (charset)
			{
				case Charset.ASCII: return Encoding.ASCII.GetString(bytes);
				case Charset.ISO88591: return Encoding.GetEncoding(28591).GetString(bytes);
				default: return Encoding.UTF8.GetString(bytes);
			}
		}
	}
}

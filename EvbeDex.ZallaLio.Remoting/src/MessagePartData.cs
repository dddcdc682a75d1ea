using System.Text;
using System.Collections;
using System.IO;
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// This class contains all of the data about a particular message part.
	/// </summary>
	[Serializable]
	public class MessagePartData
	{
		/// <summary>
		/// An ArrayList of child parts
		/// </summary>
		public ArrayList MessageParts = new ArrayList();
		
		/// <summary>
		/// The id of this part in the message, -1 if not set
		/// </summary>
		public int partID = -1;
		
		/// <summary>
		/// The data text of this part
		/// </summary>
		public string text = "";

		/// <summary>
		/// The mime type of this part.
		/// </summary>
		public string type = "";

		/// <summary>
		/// The mime sub-type of this part.
		/// </summary>
		public string subType = "";

		/// <summary>
		/// The encoding type of this part.
		/// </summary>
		public string encoding = "";

		/// <summary>
		/// The charset to use for this part.
		/// </summary>
		public string charSet = "";

		/// <summary>
		/// The file name of this part.
		/// </summary>
		public string fileName = "";

		/// <summary>
		/// The name, if any.
		/// </summary>
		public string name = "";

		/// <summary>
		/// If this is a mime-type with a boundary/subtype, this will be set.
		/// </summary>
		public string boundary = "";

		/// <summary>
		/// The disposition.
		/// </summary>
		public string disposition = "";

		/// <summary>
		/// The content id of this part, if any.
		/// </summary>
		public string contentId = "";

		/// <summary>
		/// The content id of this part-- with surrounding brackets (&lt; and &gt;) removed if present.
		/// </summary>
		public string contentIdStripped
		{
			get
			{
				string temp = contentId.Trim();
				// Brackets are removed only when both are present and there is at least one
				// character between them, so "<>" comes back as it is. Otherwise the untrimmed
				// original is returned.
				if(temp.StartsWith("<") && temp.EndsWith(">") && temp.Length > 2)
					return temp.Substring(1, temp.Length - 2);
				return contentId;  
			}
		}

		/// <summary>
		/// Retrieves the bytes associated with this message part
		/// </summary>
		/// <returns>Bytes that are associated with the contained message part taking into account the encoding</returns>
		public byte[] GetBytes()
		{
			if(encoding.ToLowerInvariant().IndexOf("base64") > -1)
			{
				try
				{
					string current = text;
					try
					{
						return System.Convert.FromBase64String(current);
					}
					catch(FormatException)
					{
						// Padding may be malformed; strip it and retry with up to four '=' characters.
						current = current.Replace("=", "");
						for(int i = 0; i < 4; i++)
						{
							try
							{
								return System.Convert.FromBase64String(current);
							}
							catch(FormatException)
							{
								current += "=";
							}
						}
					}
				}
				catch{}

				// If every decode attempt fails, the caller gets this fixed message as bytes
				// instead of an exception.
				return System.Text.Encoding.Default.GetBytes("Unable to decode this message part.");
			}
			if(encoding.ToLowerInvariant().IndexOf("quoted") > -1)
			{
				return MessagePartData.GetBytesFromQP(text, charSet);
			}

			return System.Text.Encoding.Default.GetBytes(text);
		}

		/// <summary>
		/// Retrieves a decoded string associated with this message part
		/// </summary>
		/// <returns>A string that has been decded based upon encoding and the charset</returns>
		public string GetDecodedString()
		{
			// Text with no encoding and an empty or ISO-8859-1 charset is returned unchanged, with
			// no byte round trip.
			if(charSet.Trim().Length == 0 || charSet.ToLowerInvariant() == "iso-8859-1")
			{
				if(encoding.Trim().Length == 0)
				{
					return text;
				}
			}

			System.Text.Encoding enc = System.Text.Encoding.Default;
			try
			{
				// If the charset name is unknown or empty, GetEncoding throws and the system
				// default encoding is used instead.
				enc = System.Text.Encoding.GetEncoding(charSet);
			}
			catch{}

			return enc.GetString(GetBytes());
		}
		/// <summary>
		/// Parses a quoted-printable string to a byte array    
		/// </summary>
		/// <param name="text">The text that was quoted-printable encoded</param>
		/// <param name="charset">The intended charset of the text</param>
		/// <returns>A byte array that represents the character information</returns>
		public static byte[] GetBytesFromQP(string text, string charset)
		{
			// Soft line breaks are removed before decoding so that wrapped lines join back
			// together.
			text = text.Replace("=\r\n", string.Empty);

			MemoryStream encoded = new MemoryStream();
			System.Text.Encoding encActive = System.Text.Encoding.Default;
			int offs = 0;
			int count = 0;
			for(int i = 0; i < text.Length; i++)
			{
				if(text[i] == '=')
				{
					count = i - offs;
					if(count >= 0)
					{
						byte[] nullCharCount = encActive.GetBytes(text.Substring(offs, count));
						encoded.Write(nullCharCount, 0, nullCharCount.Length);
					}
					
					try
					{
						// When '=' comes within the last two characters, or is followed by
						// characters that are not hex, the catch writes the '=' literally; for
						// example "=G1" gives "=G1".
						char c = text[i + 1];
						string hexval = c.ToString() + text[i + 2].ToString();
						byte b = (byte) System.Convert.ToInt32(hexval, 16);
						encoded.WriteByte(b);
						i+= 2;
					}
					catch
					{
						byte[] data = encActive.GetBytes(text[i].ToString());
						encoded.Write(data, 0, data.Length);
					}

					offs = i + 1;
				}
			}

			// This writes the plain text left after the last escape, or the whole string when
			// there are no escapes at all.
			count = text.Length - offs;
			if(count >= 0)
			{
				byte[] last = encActive.GetBytes(text.Substring(offs, count));
				encoded.Write(last, 0, last.Length);
			}

			return encoded.ToArray();
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// One part of a parsed message: its header, where its body lies in the file, and its child
	/// parts when it is a multipart. Parts are numbered in document order from 0 (the message).
	/// </summary>
	public class MimePart
	{
		private MimeHeader header;
		private List<MimePart> parts = new List<MimePart>();
		private int partID;
		private long headerStartFilePosition;
		private long bodyStartFilePosition;
		private long bodyEndFilePosition;
		private int bodyLineCount;

		public MimePart(MimeHeader header, int partID)
		{
			this.header = header;
			this.partID = partID;
		}

		public MimeHeader Header
		{
			get { return header; }
		}

		public List<MimePart> Parts
		{
			get { return parts; }
		}

		public int PartID
		{
			get { return partID; }
		}

		/// <summary>
		/// File offset of the first header line of this part.
		/// </summary>
		public long HeaderStartFilePosition
		{
			get { return headerStartFilePosition; }
			set { headerStartFilePosition = value; }
		}

		/// <summary>
		/// File offset of the first body line of this part.
		/// </summary>
		public long BodyStartFilePosition
		{
			get { return bodyStartFilePosition; }
			set { bodyStartFilePosition = value; }
		}

		/// <summary>
		/// File offset just after the body; the line break before a boundary is not counted.
		/// </summary>
		public long BodyEndFilePosition
		{
			get { return bodyEndFilePosition; }
			set { bodyEndFilePosition = value; }
		}

		public int BodyLineCount
		{
			get { return bodyLineCount; }
			set { bodyLineCount = value; }
		}

		/// <summary>
		/// Size of the body in bytes.
		/// </summary>
		public long BodySize
		{
			get { return bodyEndFilePosition - bodyStartFilePosition; }
		}

		/// <summary>
		/// Finds this part or a descendant by its number, or null.
		/// </summary>
		public MimePart FindPart(int id)
		{
			if (id == partID)
				return this;

			foreach (MimePart part in parts)
			{
				MimePart found = part.FindPart(id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Reads the body lines from a reader already placed at the body, and undoes its
		/// base64 or quoted-printable transfer encoding.
		/// </summary>
		public string GetSearchableText(StreamReader sr)
		{
			StringBuilder sb = new StringBuilder();
			string line;
			for (int i = 0; i < bodyLineCount && (line = sr.ReadLine()) != null; i++)
				sb.Append(line).Append("\r\n");

			return Decode(sb.ToString());
		}

		/// <summary>
		/// Undoes the part's transfer encoding on body text and reads it in the part's charset.
		/// </summary>
		public string Decode(string bodyText)
		{
			MimeHeaderField encodingField = header["content-transfer-encoding"];
			string encoding = encodingField == null ? "" : encodingField.PrimaryValue.ToLowerInvariant();
			byte[] bytes;

			if (encoding == "base64")
			{
				try
				{
					bytes = Convert.FromBase64String(bodyText.Replace("\r", "").Replace("\n", "").Trim());
				}
				catch (FormatException)
				{
					return bodyText;
				}
			}
			else if (encoding == "quoted-printable")
				bytes = DecodeQuotedPrintable(bodyText);
			else
				return bodyText;

			Encoding charset = Encoding.Default;
			MimeHeaderField typeField = header["content-type"];
			if (typeField != null && typeField["charset"].Length > 0)
			{
				try
				{
					charset = Encoding.GetEncoding(typeField["charset"]);
				}
				catch (ArgumentException)
				{
				}
			}
			return charset.GetString(bytes);
		}

		private static byte[] DecodeQuotedPrintable(string text)
		{
			MemoryStream output = new MemoryStream();
			byte[] input = Encoding.Default.GetBytes(text);

			for (int i = 0; i < input.Length; i++)
			{
				if (input[i] != (byte)'=')
				{
					output.WriteByte(input[i]);
					continue;
				}

				// "=" at a line end is a soft break; "=XX" is one byte in hex
				if (i + 1 < input.Length && (input[i + 1] == (byte)'\r' || input[i + 1] == (byte)'\n'))
				{
					i += (input[i + 1] == (byte)'\r' && i + 2 < input.Length && input[i + 2] == (byte)'\n') ? 2 : 1;
					continue;
				}

				int value;
				if (i + 2 < input.Length && Int32.TryParse(Encoding.ASCII.GetString(input, i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out value))
				{
					output.WriteByte((byte)value);
					i += 2;
				}
				else
					output.WriteByte(input[i]);
			}

			return output.ToArray();
		}
	}
}

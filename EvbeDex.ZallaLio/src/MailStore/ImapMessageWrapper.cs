using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using EvbeDex.ZallaLio.GroupFileAccess;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Answers the data items of an IMAP FETCH for one message (RFC 3501 7.4.2): UID, FLAGS,
	/// INTERNALDATE, RFC822.SIZE, ENVELOPE, BODY and BODYSTRUCTURE, RFC822, RFC822.HEADER,
	/// RFC822.TEXT and BODY[section]&lt;partial&gt; with BODY.PEEK. Each answer is written to the
	/// output as bytes; sections are sent as literals of the stored bytes.
	/// </summary>
	public class ImapMessageWrapper
	{
		private MailMessage message;
		private MessageByteFeederDelegate output;
		private byte[] data;

		public ImapMessageWrapper(MailMessage message, MessageByteFeederDelegate output)
		{
			this.message = message;
			this.output = output;
		}

		/// <summary>
		/// The message as stored, read once.
		/// </summary>
		private byte[] Data
		{
			get
			{
				if (data == null)
				{
					MemoryStream bytes = new MemoryStream();
					message.FeedMessage(new MessageByteFeederDelegate(delegate(byte[] block) { bytes.Write(block, 0, block.Length); }));
					data = bytes.ToArray();
				}
				return data;
			}
		}

		private long StartOffset
		{
			get { return message.GroupFile.GetHeaderItem(message.Uid).startOffset; }
		}

		/// <summary>
		/// Writes one data item and its value, e.g. "UID 12" or "BODY[] {310}\r\n...".
		/// </summary>
		public void GetPart(string item)
		{
			string name = item.ToUpperInvariant();

			switch (name)
			{
				case "UID":
					Write(String.Format("UID {0}", message.Uid));
					return;
				case "FLAGS":
					Write("FLAGS " + FlagList(message.Flags));
					return;
				case "INTERNALDATE":
					Write(String.Format("INTERNALDATE \"{0}\"", FormatInternalDate(message.InternalDate)));
					return;
				case "RFC822.SIZE":
					Write(String.Format("RFC822.SIZE {0}", Data.Length));
					return;
				case "ENVELOPE":
					Write("ENVELOPE " + Envelope(message.Header));
					return;
				case "BODY":
					Write("BODY " + Structure(message.MainPart, Data, StartOffset, false));
					return;
				case "BODYSTRUCTURE":
					Write("BODYSTRUCTURE " + Structure(message.MainPart, Data, StartOffset, true));
					return;
				case "RFC822":
					message.Flags.isSeen = true;
					WriteLiteral("RFC822", Data, 0, Data.Length);
					return;
				case "RFC822.HEADER":
					WriteLiteral("RFC822.HEADER", Data, 0, HeaderLength(message.MainPart));
					return;
				case "RFC822.TEXT":
					message.Flags.isSeen = true;
					int headerLength = HeaderLength(message.MainPart);
					WriteLiteral("RFC822.TEXT", Data, headerLength, Data.Length - headerLength);
					return;
			}

			if (!name.StartsWith("BODY[") && !name.StartsWith("BODY.PEEK["))
				throw new Exception(String.Format("Unknown fetch item '{0}'.", item));

			if (!name.StartsWith("BODY.PEEK["))
				message.Flags.isSeen = true;

			BodySection section = ImapParser.ParseBodySection(item);
			byte[] bytes = SectionBytes(section);
			int start = Math.Min(section.startOffset, bytes.Length);
			int count = Math.Min(section.maxBytes, bytes.Length - start);
			WriteLiteral(section.responseItem.ToUpperInvariant().Replace("BODY.PEEK[", "BODY["), bytes, start, count);
		}

		#region sections

		private byte[] SectionBytes(BodySection section)
		{
			switch (section.sectionName)
			{
				case "HEADER":
					return Slice(Data, 0, HeaderLength(message.MainPart));
				case "TEXT":
					int headerLength = HeaderLength(message.MainPart);
					return Slice(Data, headerLength, Data.Length - headerLength);
				case "HEADER.FIELDS":
					return Encoding.Default.GetBytes(FilterHeader(message.Header.ToString(), section.sectionArgs, true));
				case "HEADER.FIELDS.NOT":
					return Encoding.Default.GetBytes(FilterHeader(message.Header.ToString(), section.sectionArgs, false));
			}

			// SUBSECTION: part numbers, possibly ending in HEADER, TEXT or MIME
			string[] path = section.sectionArgs;
			if (path.Length == 0)
				return Data;

			string last = path[path.Length - 1];
			int numbers = Char.IsDigit(last[0]) ? path.Length : path.Length - 1;
			MimePart part = message.MainPart;
			for (int i = 0; i < numbers; i++)
			{
				int index = Int32.Parse(path[i]) - 1;
				if (part.Parts.Count == 0 && index == 0)
					continue;
				if (index < 0 || index >= part.Parts.Count)
					return new byte[0];
				part = part.Parts[index];
			}

			long offset = StartOffset;
			int headerStart = (int)(part.HeaderStartFilePosition - offset);
			int bodyStart = (int)(part.BodyStartFilePosition - offset);
			int bodyEnd = (int)(part.BodyEndFilePosition - offset);
			if (numbers == path.Length)
				return Slice(Data, bodyStart, bodyEnd - bodyStart);

			switch (last.ToUpperInvariant())
			{
				case "MIME":
				case "HEADER":
					return Slice(Data, headerStart, bodyStart - headerStart);
				case "TEXT":
					return Slice(Data, bodyStart, bodyEnd - bodyStart);
			}
			return new byte[0];
		}

		/// <summary>
		/// The header lines whose field is (include true) or is not in names, with the empty line
		/// that ends a header.
		/// </summary>
		private static string FilterHeader(string header, string[] names, bool include)
		{
			StringBuilder result = new StringBuilder();
			foreach (RFC2822Header.Field field in RFC2822Header.SplitFields(header))
			{
				bool listed = false;
				foreach (string name in names)
				{
					if (String.Compare(name.Trim('"'), field.Name, StringComparison.OrdinalIgnoreCase) == 0)
						listed = true;
				}
				if (listed == include)
					result.Append(field.Name).Append(':').Append(field.Value);
			}
			return result.Append("\r\n").ToString();
		}

		private int HeaderLength(MimePart part)
		{
			return (int)Math.Min(part.BodyStartFilePosition - StartOffset, Data.Length);
		}

		private static byte[] Slice(byte[] bytes, int start, int count)
		{
			start = Math.Max(0, Math.Min(start, bytes.Length));
			count = Math.Max(0, Math.Min(count, bytes.Length - start));
			byte[] slice = new byte[count];
			Buffer.BlockCopy(bytes, start, slice, 0, count);
			return slice;
		}

		#endregion

		#region structure

		/// <summary>
		/// The BODY (extension false) or BODYSTRUCTURE form of a part whose positions are file
		/// offsets; offset is where bytes starts in that file.
		/// </summary>
		private static string Structure(MimePart part, byte[] bytes, long offset, bool extension)
		{
			MimeHeader header = part.Header;
			StringBuilder sb = new StringBuilder("(");

			if (header.ContentType.ToLowerInvariant() == "multipart" && part.Parts.Count > 0)
			{
				foreach (MimePart child in part.Parts)
					sb.Append(Structure(child, bytes, offset, extension));
				sb.Append(' ').Append(Quote(header.ContentSubtype.ToUpperInvariant()));
				if (extension)
					sb.Append(' ').Append(ParameterList(header["content-type"])).Append(' ').Append(Disposition(header)).Append(" NIL");
				return sb.Append(')').ToString();
			}

			MimeHeaderField encoding = header["content-transfer-encoding"];
			MimeHeaderField id = header["content-id"];
			MimeHeaderField description = header["content-description"];
			string subtype = header.ContentSubtype.Length > 0 ? header.ContentSubtype : (header.ContentType.ToLowerInvariant() == "text" ? "plain" : "octet-stream");

			sb.Append(Quote(header.ContentType.ToUpperInvariant())).Append(' ').Append(Quote(subtype.ToUpperInvariant()));
			sb.Append(' ').Append(ParameterList(header["content-type"]));
			sb.Append(' ').Append(id == null ? "NIL" : Quote(id.Value));
			sb.Append(' ').Append(description == null ? "NIL" : Quote(description.Value));
			sb.Append(' ').Append(Quote(encoding == null ? "7BIT" : encoding.PrimaryValue.ToUpperInvariant()));
			sb.Append(' ').Append(part.BodySize);

			if (header.ContentType.ToLowerInvariant() == "text")
				sb.Append(' ').Append(part.BodyLineCount);
			else if (header.ContentType.ToLowerInvariant() == "message" && subtype.ToLowerInvariant() == "rfc822")
			{
				// the enclosed message: its envelope, its structure and its line count
				byte[] enclosed = Slice(bytes, (int)(part.BodyStartFilePosition - offset), (int)part.BodySize);
				MimePart inner;
				using (BinaryReader reader = new BinaryReader(new MemoryStream(enclosed)))
					inner = new MimeParser().Parse(new MessageLineFeeder(reader, 0, enclosed.Length));
				sb.Append(' ').Append(Envelope(new RFC2822Header(inner.Header.Text + "\r\n")));
				sb.Append(' ').Append(Structure(inner, enclosed, 0, extension));
				sb.Append(' ').Append(part.BodyLineCount);
			}

			if (extension)
				sb.Append(" NIL ").Append(Disposition(header)).Append(" NIL");
			return sb.Append(')').ToString();
		}

		private static string ParameterList(MimeHeaderField field)
		{
			if (field == null || field.Parameters.Count == 0)
				return "NIL";

			List<string> items = new List<string>();
			foreach (KeyValuePair<string, string> parameter in field.Parameters)
				items.Add(Quote(parameter.Key.ToUpperInvariant()) + " " + Quote(parameter.Value));
			return "(" + String.Join(" ", items.ToArray()) + ")";
		}

		private static string Disposition(MimeHeader header)
		{
			MimeHeaderField field = header["content-disposition"];
			if (field == null)
				return "NIL";
			return "(" + Quote(field.PrimaryValue.ToUpperInvariant()) + " " + ParameterList(field) + ")";
		}

		#endregion

		#region envelope and simple values

		private static string Envelope(RFC2822Header header)
		{
			string from = AddressList(header["from"]);
			string sender = header["sender"].Length > 0 ? AddressList(header["sender"]) : from;
			string replyTo = header["reply-to"].Length > 0 ? AddressList(header["reply-to"]) : from;

			return String.Format("({0} {1} {2} {3} {4} {5} {6} {7} {8} {9})",
				NString(header["date"]), NString(header["subject"]), from, sender, replyTo,
				AddressList(header["to"]), AddressList(header["cc"]), AddressList(header["bcc"]),
				NString(header["in-reply-to"]), NString(header["message-id"]));
		}

		private static string AddressList(string line)
		{
			if (line.Trim().Length == 0)
				return "NIL";

			StringBuilder sb = new StringBuilder();
			foreach (RFC2822Address address in new RFC2822AddressLine(line).Addresses)
			{
				string item = address.ToParenthesizedList();
				if (item != "NIL")
					sb.Append(item);
			}
			return sb.Length == 0 ? "NIL" : "(" + sb.ToString() + ")";
		}

		private static string NString(string value)
		{
			return value.Length == 0 ? "NIL" : Quote(value);
		}

		/// <summary>
		/// A quoted string, or a literal when the text holds a line break or a non-ASCII character.
		/// </summary>
		private static string Quote(string value)
		{
			foreach (char c in value)
			{
				if (c == '\r' || c == '\n' || c > 127)
					return String.Format("{{{0}}}\r\n{1}", Encoding.Default.GetByteCount(value), value);
			}
			return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		private static string FlagList(MessageFlags flags)
		{
			List<string> names = new List<string>();
			if (flags.isSeen) names.Add("\\Seen");
			if (flags.isAnswered) names.Add("\\Answered");
			if (flags.isFlagged) names.Add("\\Flagged");
			if (flags.isDeleted) names.Add("\\Deleted");
			if (flags.isDraft) names.Add("\\Draft");
			if (flags.isRecent) names.Add("\\Recent");
			return "(" + String.Join(" ", names.ToArray()) + ")";
		}

		private static string FormatInternalDate(DateTime date)
		{
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(date);
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			offset = offset.Duration();
			return date.ToString("dd-MMM-yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + String.Format(CultureInfo.InvariantCulture, "{0}{1:00}{2:00}", sign, offset.Hours, offset.Minutes);
		}

		#endregion

		private void Write(string text)
		{
			output(Encoding.Default.GetBytes(text));
		}

		private void WriteLiteral(string name, byte[] bytes, int start, int count)
		{
			Write(String.Format("{0} {{{1}}}\r\n", name, count));
			output(Slice(bytes, start, count));
		}
	}
}

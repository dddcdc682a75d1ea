using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// Builds a mailing list digest from the list's collected messages. Plain style gives one
	/// text body; parts style one text part per message; MIME style a multipart/digest holding
	/// each message (only its header and text when non-text attachments are stripped).
	/// </summary>
	public class DigestBuilder
	{
		private bool stripNonTextAttachments;
		private bool mimeStyle;
		private bool partsStyle;
		private List<MailMessage> messages = new List<MailMessage>();

		public string HeaderText = "";
		public string FooterText = "";
		public string Separator = "";

		public DigestBuilder(bool stripNonTextAttachments, bool mimeStyle, bool partsStyle)
		{
			this.stripNonTextAttachments = stripNonTextAttachments;
			this.mimeStyle = mimeStyle;
			this.partsStyle = partsStyle;
		}

		public void AddMessage(MailMessage message)
		{
			messages.Add(message);
		}

		/// <summary>
		/// Writes the digest message, with the given header, to filePath.
		/// </summary>
		public void Write(string filePath, RFC2822Header header)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(header.ToString().TrimEnd('\r', '\n')).Append("\r\n");
			sb.AppendFormat("Date: {0}\r\n", DateTime.Now.ToString("r"));
			sb.Append("MIME-Version: 1.0\r\n");

			if (!mimeStyle && !partsStyle)
			{
				sb.Append("Content-Type: text/plain\r\n\r\n");
				if (HeaderText.Length > 0)
					sb.Append(Line(HeaderText));
				foreach (MailMessage message in messages)
				{
					sb.Append(Line(Separator.Length > 0 ? Separator : new string('-', 30)));
					sb.Append(Summary(message)).Append(Line(TextOf(message)));
				}
				if (FooterText.Length > 0)
					sb.Append(Line(FooterText));
			}
			else
			{
				string boundary = "digest_" + Guid.NewGuid().ToString("N");
				sb.AppendFormat("Content-Type: multipart/{0}; boundary=\"{1}\"\r\n\r\n", mimeStyle ? "digest" : "mixed", boundary);
				if (HeaderText.Length > 0)
					sb.AppendFormat("--{0}\r\nContent-Type: text/plain\r\n\r\n{1}", boundary, Line(HeaderText));
				foreach (MailMessage message in messages)
				{
					sb.AppendFormat("--{0}\r\n", boundary);
					if (mimeStyle)
					{
						// In a multipart/digest, a part without a header is a message/rfc822.
						sb.Append("\r\n");
						if (stripNonTextAttachments)
							sb.Append(Summary(message)).Append(Line(TextOf(message)));
						else
						{
							string text = "";
							message.GetText(ref text);
							sb.Append(Line(text));
						}
					}
					else
						sb.Append("Content-Type: text/plain\r\n\r\n").Append(Summary(message)).Append(Line(TextOf(message)));
				}
				if (FooterText.Length > 0)
					sb.AppendFormat("--{0}\r\nContent-Type: text/plain\r\n\r\n{1}", boundary, Line(FooterText));
				sb.AppendFormat("--{0}--\r\n", boundary);
			}

			File.WriteAllText(filePath, sb.ToString(), Encoding.Default);
		}

		private static string Summary(MailMessage message)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string name in new string[] { "From", "Date", "Subject" })
			{
				string value = message.Header[name.ToLowerInvariant()];
				if (!string.IsNullOrEmpty(value))
					sb.AppendFormat("{0}: {1}\r\n", name, value.Trim());
			}
			return sb.Append("\r\n").ToString();
		}

		/// <summary>
		/// The first plain text part of the message, transfer encoding undone.
		/// </summary>
		private static string TextOf(MailMessage message)
		{
			MimePart part = FindText(message.MainPart);
			return part == null ? "" : part.Decode(message.ExtractPart(part));
		}

		private static MimePart FindText(MimePart part)
		{
			if (part == null)
				return null;
			if (part.Parts.Count == 0)
			{
				bool plain = part.Header.ContentType.ToLowerInvariant() == "text" && part.Header.ContentSubtype.ToLowerInvariant() == "plain";
				return plain ? part : null;
			}
			foreach (MimePart child in part.Parts)
			{
				MimePart found = FindText(child);
				if (found != null)
					return found;
			}
			return null;
		}

		private static string Line(string text)
		{
			return text.TrimEnd('\r', '\n') + "\r\n";
		}
	}
}

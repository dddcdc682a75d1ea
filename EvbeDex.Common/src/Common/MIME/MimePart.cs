using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvbeDex.Common.Text;

namespace EvbeDex.Common.MIME
{
	/// <summary>
	/// A part of a message being built: text in a code page and transfer encoding, a file attachment, or a
	/// multipart holding Parts. ToString gives the part's MIME text (headers, blank line, body).
	/// </summary>
	public class MimePart
	{
		public string ContentType = "multipart";
		public string ContentSubtype = "alternative";
		public int CodePage = 65001;
		public MIMETransferEncoding TransferEncoding = MIMETransferEncoding.None;
		/// <summary>
		/// The text of a text part.
		/// </summary>
		public string Data = "";
		public List<MimePart> Parts = new List<MimePart>();
		protected readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		private string filePath = null;
		private string fileName = "";
		private string contentId = "";

		/// <summary>
		/// A multipart/alternative part.
		/// </summary>
		public MimePart()
		{
		}

		public MimePart(string contentType, string contentSubtype)
		{
			ContentType = contentType;
			ContentSubtype = contentSubtype;
		}

		public MimePart(string contentType, string contentSubtype, int codePage, MIMETransferEncoding encoding)
		{
			ContentType = contentType;
			ContentSubtype = contentSubtype;
			CodePage = codePage;
			TransferEncoding = encoding;
		}

		/// <summary>
		/// An attachment read from the file; the name is written as given (already encoded), contentId makes it
		/// inline when not empty.
		/// </summary>
		public MimePart(string filePath, string fileName, string contentId)
		{
			this.filePath = filePath;
			this.fileName = fileName ?? "";
			this.contentId = contentId ?? "";
			ContentType = "application";
			ContentSubtype = "octet-stream";
			TransferEncoding = MIMETransferEncoding.BASE64;
		}

		/// <summary>
		/// Sets a header, replacing one of the same name.
		/// </summary>
		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(delegate(KeyValuePair<string, string> h) { return string.Compare(h.Key, name, StringComparison.OrdinalIgnoreCase) == 0; });
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		private Encoding GetEncoding()
		{
			try
			{
				return Encoding.GetEncoding(CodePage);
			}
			catch
			{
				return Encoding.UTF8;
			}
		}

		protected virtual void WriteHeaders(StringBuilder sb, string boundary)
		{
			foreach (KeyValuePair<string, string> h in headers)
				sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
			if (boundary != null)
			{
				sb.AppendFormat("Content-Type: {0}/{1};\r\n\tboundary=\"{2}\"\r\n", ContentType, ContentSubtype, boundary);
				return;
			}
			if (filePath != null)
			{
				sb.AppendFormat("Content-Type: {0}/{1};\r\n\tname=\"{2}\"\r\n", ContentType, ContentSubtype, fileName);
				sb.AppendFormat("Content-Disposition: {0};\r\n\tfilename=\"{1}\"\r\n", contentId.Length > 0 ? "inline" : "attachment", fileName);
				if (contentId.Length > 0)
					sb.AppendFormat("Content-ID: <{0}>\r\n", contentId.Trim('<', '>'));
			}
			else
				sb.AppendFormat("Content-Type: {0}/{1}; charset=\"{2}\"\r\n", ContentType, ContentSubtype, GetEncoding().WebName);
			sb.Append("Content-Transfer-Encoding: ").Append(TransferEncoding == MIMETransferEncoding.BASE64 ? "base64"
				: TransferEncoding == MIMETransferEncoding.QuotedPrintable ? "quoted-printable" : "7bit").Append("\r\n");
		}

		private string Body()
		{
			byte[] bytes = filePath != null ? File.ReadAllBytes(filePath) : GetEncoding().GetBytes(Data ?? "");
			switch (TransferEncoding)
			{
				case MIMETransferEncoding.BASE64:
					return Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks) + "\r\n";
				case MIMETransferEncoding.QuotedPrintable:
					return EvbeDex.Common.Text.Encoder.EncodeBodyString(Data ?? "", GetEncoding().CodePage).text + "\r\n";
				default:
					return (Data ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n") + "\r\n";
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			bool multi = filePath == null && string.Compare(ContentType, "multipart", StringComparison.OrdinalIgnoreCase) == 0;
			string boundary = multi ? "----=_Part_" + Guid.NewGuid().ToString("N") : null;
			WriteHeaders(sb, boundary);
			sb.Append("\r\n");
			if (!multi)
			{
				sb.Append(Body());
				return sb.ToString();
			}
			sb.Append("This is a multi-part message in MIME format.\r\n\r\n");
			foreach (MimePart p in Parts)
				sb.Append("--").Append(boundary).Append("\r\n").Append(p.ToString()).Append("\r\n");
			sb.Append("--").Append(boundary).Append("--\r\n");
			return sb.ToString();
		}
	}
}

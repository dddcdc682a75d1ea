// Stand-in for Abderaware.Net.Mime: a mail message being composed, written as MIME text.
using System;
using System.IO;
using System.Text;

namespace Abderaware.Net.Mime
{
	/// <summary>
	/// A message: the top part plus the envelope headers (Date, From, Reply-To, To, Cc, Subject,
	/// Message-ID), written before MIME-Version and the content headers. Bcc is kept but never
	/// written. Attaching a file to a message that is not multipart/mixed first moves the present
	/// content into the first part of a new multipart/mixed.
	/// </summary>
	public class Message : Part, IDisposable
	{
		private static readonly string[] EnvelopeHeaders = { "Date", "From", "Reply-To", "To", "Cc", "Subject", "Message-ID" };

		public Message(string contentType, string contentSubtype) : base(contentType, contentSubtype)
		{
		}

		public Message(string contentType, string contentSubtype, string body) : this(contentType, contentSubtype)
		{
			Body = body;
		}

		public string Date { get { return Get("Date"); } set { Set("Date", value); } }
		public string From { get { return Get("From"); } set { Set("From", value); } }
		public string ReplyTo { get { return Get("Reply-To"); } set { Set("Reply-To", value); } }
		public string To { get { return Get("To"); } set { Set("To", value); } }
		public string CC { get { return Get("Cc"); } set { Set("Cc", value); } }
		public string Subject { get { return Get("Subject"); } set { Set("Subject", value); } }
		public string MessageID { get { return Get("Message-ID"); } set { Set("Message-ID", value); } }

		/// <summary>Blind copies: kept for the caller, never written into the text.</summary>
		public string BCC { get; set; } = "";

		private string Get(string name)
		{
			Header h = Headers[name];
			return h == null ? "" : h.Value;
		}

		private void Set(string name, string value)
		{
			Headers[name] = string.IsNullOrEmpty(value) ? null : new Header(name, value);
		}

		/// <summary>Adds the file as a base64 attachment named <paramref name="fileName"/>, with a Content-ID when one is given.</summary>
		public void AttachFile(string path, string fileName, string contentId)
		{
			if (!(IsMultipart && string.Equals(ContentSubtype, "mixed", StringComparison.OrdinalIgnoreCase)))
			{
				Part content = new Part(ContentType, ContentSubtype);
				content.ContentSubtypeParameters.Remove("charset");
				if (ContentSubtypeParameters["charset"] != null)
					content.ContentSubtypeParameters.Add("charset", ContentSubtypeParameters["charset"]);
				if (ContentSubtypeParameters["method"] != null)
					content.ContentSubtypeParameters.Add("method", ContentSubtypeParameters["method"]);
				content.Body = Body;
				content.Parts.AddRange(Parts);
				foreach (Header h in Headers)
					if (h.Name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						content.Headers.Add(h);
				foreach (Header h in content.Headers)
					Headers.Remove(h.Name);
				ContentType = "multipart";
				ContentSubtype = "mixed";
				ContentSubtypeParameters.Remove("charset");
				ContentSubtypeParameters.Remove("method");
				Body = null;
				Parts.Clear();
				Parts.Add(content);
			}
			string[] type = MediaType(fileName).Split('/');
			Part attachment = new Part(type[0], type[1]);
			attachment.ContentSubtypeParameters.Remove("charset");
			attachment.ContentSubtypeParameters.Add("name", fileName);
			attachment.Headers.Add(new Header("Content-Transfer-Encoding", "base64"));
			attachment.Headers.Add(new Header("Content-Disposition", (string.IsNullOrEmpty(contentId) ? "attachment" : "inline") + "; filename=\"" + fileName + "\""));
			if (!string.IsNullOrEmpty(contentId))
				attachment.Headers.Add(new Header("Content-ID", "<" + contentId.Trim('<', '>') + ">"));
			string base64 = Convert.ToBase64String(File.ReadAllBytes(path));
			StringBuilder body = new StringBuilder();
			for (int i = 0; i < base64.Length; i += 76)
				body.Append(base64, i, Math.Min(76, base64.Length - i)).Append("\r\n");
			attachment.Body = body.ToString();
			Parts.Add(attachment);
		}

		private static string MediaType(string fileName)
		{
			switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
			{
				case ".txt": return "text/plain";
				case ".htm":
				case ".html": return "text/html";
				case ".gif": return "image/gif";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".png": return "image/png";
				case ".pdf": return "application/pdf";
				case ".zip": return "application/zip";
				case ".ics": return "text/calendar";
				case ".vcf": return "text/x-vcard";
				default: return "application/octet-stream";
			}
		}

		protected override void WriteLeadingHeaders(StringBuilder text)
		{
			foreach (string name in EnvelopeHeaders)
			{
				string value = Get(name);
				if (value.Length > 0)
					text.Append(name).Append(": ").Append(value).Append("\r\n");
			}
			text.Append("MIME-Version: 1.0\r\n");
		}

		protected override bool IsLeadingHeader(string name)
		{
			return Array.Exists(EnvelopeHeaders, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
		}

		public void Dispose()
		{
		}
	}
}

// Stand-in for Abderaware.Net.Mime: a MIME part (content type, headers, body or sub-parts) and its text.
using System;
using System.Text;

namespace Abderaware.Net.Mime
{
	/// <summary>
	/// A MIME entity. A text part gets charset=utf-8 until told otherwise; a multipart part writes
	/// its sub-parts between boundaries. The body is written as it is given (already encoded as its
	/// Content-Transfer-Encoding header says).
	/// </summary>
	public class Part
	{
		private readonly HeaderCollection headers = new HeaderCollection();
		private readonly ParameterCollection contentSubtypeParameters = new ParameterCollection();
		private readonly PartCollection parts = new PartCollection();

		public Part(string contentType, string contentSubtype)
		{
			ContentType = contentType;
			ContentSubtype = contentSubtype;
			if (string.Equals(contentType, "text", StringComparison.OrdinalIgnoreCase))
				contentSubtypeParameters.Add("charset", "utf-8");
		}

		public string ContentType { get; set; }
		public string ContentSubtype { get; set; }
		public string Body { get; set; }
		public HeaderCollection Headers { get { return headers; } }
		public ParameterCollection ContentSubtypeParameters { get { return contentSubtypeParameters; } }
		public PartCollection Parts { get { return parts; } }

		public bool IsMultipart
		{
			get { return string.Equals(ContentType, "multipart", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>The part as MIME text: its headers, a blank line, then its body or sub-parts.</summary>
		public string GetMimeText()
		{
			StringBuilder text = new StringBuilder();
			Write(text);
			return text.ToString();
		}

		/// <summary>Writes the headers that come before Content-Type (a message's envelope headers).</summary>
		protected virtual void WriteLeadingHeaders(StringBuilder text)
		{
		}

		/// <summary>Whether the header was already written by WriteLeadingHeaders.</summary>
		protected virtual bool IsLeadingHeader(string name)
		{
			return false;
		}

		internal void Write(StringBuilder text)
		{
			WriteLeadingHeaders(text);
			string boundary = null;
			if (IsMultipart)
			{
				boundary = contentSubtypeParameters["boundary"];
				if (boundary == null)
				{
					boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
					contentSubtypeParameters.Add("boundary", boundary);
				}
			}
			text.Append("Content-Type: ").Append(ContentType).Append('/').Append(ContentSubtype).Append(contentSubtypeParameters.ToString()).Append("\r\n");
			foreach (Header header in headers)
				if (!string.IsNullOrEmpty(header.Value) && !string.Equals(header.Name, "Content-Type", StringComparison.OrdinalIgnoreCase) && !IsLeadingHeader(header.Name))
					text.Append(header.Name).Append(": ").Append(header.Value).Append("\r\n");
			text.Append("\r\n");
			if (boundary == null)
			{
				text.Append(Body ?? "");
				if (!(Body ?? "").EndsWith("\r\n"))
					text.Append("\r\n");
				return;
			}
			if (!string.IsNullOrEmpty(Body))
				text.Append(Body).Append("\r\n");
			foreach (Part part in parts)
			{
				text.Append("--").Append(boundary).Append("\r\n");
				part.Write(text);
			}
			text.Append("--").Append(boundary).Append("--\r\n");
		}
	}
}

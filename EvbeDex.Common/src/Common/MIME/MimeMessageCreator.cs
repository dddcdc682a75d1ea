using System;
using System.Text;

namespace EvbeDex.Common.MIME
{
	/// <summary>
	/// A whole message being built: the top part with the message headers (From, To, Cc, Subject, Date,
	/// MIME-Version and any set with SetHeader). Header values are written as given (already encoded).
	/// </summary>
	public class MimeMessageCreator : MimePart
	{
		public string From = "";
		public string To = "";
		public string CC = "";
		public string Subject = "";
		public string Date = "";

		public MimeMessageCreator(string contentType, string contentSubtype) : base(contentType, contentSubtype)
		{
		}

		public MimeMessageCreator(string contentType, string contentSubtype, int codePage, MIMETransferEncoding encoding)
			: base(contentType, contentSubtype, codePage, encoding)
		{
		}

		protected override void WriteHeaders(StringBuilder sb, string boundary)
		{
			if (From.Length > 0) sb.Append("From: ").Append(From).Append("\r\n");
			if (To.Length > 0) sb.Append("To: ").Append(To).Append("\r\n");
			if (CC.Length > 0) sb.Append("Cc: ").Append(CC).Append("\r\n");
			sb.Append("Subject: ").Append(Subject).Append("\r\n");
			sb.Append("Date: ").Append(Date.Length > 0 ? Date : TextHelper.GetRFC822Date()).Append("\r\n");
			sb.Append("Message-ID: <").Append(Guid.NewGuid().ToString("N")).Append("@").Append(Environment.MachineName).Append(">\r\n");
			sb.Append("MIME-Version: 1.0\r\n");
			base.WriteHeaders(sb, boundary);
		}
	}
}

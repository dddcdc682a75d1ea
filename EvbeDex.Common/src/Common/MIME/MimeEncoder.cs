namespace EvbeDex.Common.MIME
{
	/// <summary>
	/// Picks transfer encodings for text.
	/// </summary>
	public class MimeEncoder
	{
		/// <summary>
		/// None for 7-bit text with short lines, else quoted-printable.
		/// </summary>
		public static MIMETransferEncoding GetBestEncoding(string text)
		{
			int lineLength = 0;
			foreach (char c in text ?? "")
			{
				if (c > 127)
					return MIMETransferEncoding.QuotedPrintable;
				lineLength = c == '\n' ? 0 : lineLength + 1;
				if (lineLength > 998)
					return MIMETransferEncoding.QuotedPrintable;
			}
			return MIMETransferEncoding.None;
		}
	}
}

using System;
using System.Text;

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// Text made ready for a message: the text as it is to be written, the character set it is in and how it was
	/// encoded for transfer.
	/// </summary>
	public class EncodedResult
	{
		public enum TransferEncodings
		{
			/// <summary>Plain 7-bit text, left as it was.</summary>
			none,
			QuotedPrintable,
			base64
		}

		public string text = "";
		public Encoding encoding = Encoding.ASCII;
		public TransferEncodings transferEncoding = TransferEncodings.none;
	}
}

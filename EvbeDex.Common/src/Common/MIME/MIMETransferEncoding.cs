namespace EvbeDex.Common.MIME
{
	/// <summary>
	/// The Content-Transfer-Encoding a part is written with.
	/// </summary>
	public enum MIMETransferEncoding
	{
		None,
		QuotedPrintable,
		BASE64
	}
}

namespace EvbeDex.Common.Text
{
	/// <summary>
	/// A content transfer encoding.
	/// </summary>
	public enum EncodingSubtype
	{
		None,
		QuotedPrintable,
		Base64
	}
}

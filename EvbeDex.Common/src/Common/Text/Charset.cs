namespace EvbeDex.Common.Text
{
	/// <summary>
	/// A character set decoded text is read in.
	/// </summary>
	public enum Charset
	{
		UTF8,
		ISO88591,
		ASCII
	}
}

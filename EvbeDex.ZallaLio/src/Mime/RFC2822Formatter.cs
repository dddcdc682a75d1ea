namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// RFC 2822 value formats for the spool code; see GroupFileAccess.RFC2822Formatter.
	/// </summary>
	public class RFC2822Formatter : GroupFileAccess.RFC2822Formatter
	{
	}
}

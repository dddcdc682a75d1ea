namespace EvbeDex.ZallaLio.Mime
{
	/// <summary>
	/// The addresses of an address header for the spool code; see GroupFileAccess.RFC2822AddressLine.
	/// </summary>
	public class RFC2822AddressLine : GroupFileAccess.RFC2822AddressLine
	{
		public RFC2822AddressLine(string line)
			: base(line)
		{
		}
	}
}

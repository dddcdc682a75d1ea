namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One criterion of an IMAP SEARCH, tested against each message of the folder.
	/// </summary>
	public abstract class SearchKey
	{
		public abstract bool Match(MailMessage message);
	}
}

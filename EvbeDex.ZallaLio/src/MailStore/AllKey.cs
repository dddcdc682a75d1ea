namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// SEARCH ALL: every message.
	/// </summary>
	public class AllKey : SearchKey
	{
		public override bool Match(MailMessage message)
		{
			return true;
		}
	}
}

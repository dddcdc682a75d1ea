namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// NOT search-key: the keys that one search key added (NEW adds two) do not all match.
	/// </summary>
	public class NotKey : SearchKey
	{
		private SearchKey[] keys;

		public NotKey(SearchKey[] keys)
		{
			this.keys = keys;
		}

		public override bool Match(MailMessage message)
		{
			foreach (SearchKey key in keys)
				if (!key.Match(message))
					return true;
			return false;
		}
	}
}

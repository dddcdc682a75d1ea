namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// LARGER n (smaller false) or SMALLER n (smaller true) on the stored size.
	/// </summary>
	public class SizeKey : SearchKey
	{
		private int size;
		private bool smaller;

		public SizeKey(int size, bool smaller)
		{
			this.size = size;
			this.smaller = smaller;
		}

		public override bool Match(MailMessage message)
		{
			return smaller ? message.Size < size : message.Size > size;
		}
	}
}

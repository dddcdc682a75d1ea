namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// SEARCH BODY: a text part of the message holds the text, in any case.
	/// </summary>
	public class BodyKey : SearchKey
	{
		private string text;

		public BodyKey(string text)
		{
			this.text = text;
		}

		public override bool Match(MailMessage message)
		{
			return message.Contains(text);
		}
	}
}

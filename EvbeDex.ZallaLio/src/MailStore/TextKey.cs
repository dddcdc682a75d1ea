using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// SEARCH TEXT: the header or a text part holds the text, in any case.
	/// </summary>
	public class TextKey : SearchKey
	{
		private string text;

		public TextKey(string text)
		{
			this.text = text;
		}

		public override bool Match(MailMessage message)
		{
			return message.Header.ToString().IndexOf(text, StringComparison.InvariantCultureIgnoreCase) != -1 || message.Contains(text);
		}
	}
}

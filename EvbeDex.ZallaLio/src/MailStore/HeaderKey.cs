using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A header field search (FROM, TO, SUBJECT, HEADER name value): the field holds the text,
	/// in any case.
	/// </summary>
	public class HeaderKey : SearchKey
	{
		private string field;
		private string text;

		public HeaderKey(string field, string text)
		{
			this.field = field;
			this.text = text;
		}

		public override bool Match(MailMessage message)
		{
			return message.Header[field].IndexOf(text, StringComparison.InvariantCultureIgnoreCase) != -1;
		}
	}
}

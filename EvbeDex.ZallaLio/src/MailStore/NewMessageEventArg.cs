using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A message the store asks delivery to put in the spool.
	/// </summary>
	public class NewMessageEventArg
	{
		public string from = "";
		public string to = "";
		public string subject = "";
		public string body = "";
		public bool isHtml;

		public NewMessageEventArg(string from, string to, string subject, string body, bool isHtml)
		{
			this.from = from;
			this.to = to;
			this.subject = subject;
			this.body = body;
			this.isHtml = isHtml;
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// SENTBEFORE, SENTON and SENTSINCE on the Date header; a message whose Date cannot be read
	/// does not match.
	/// </summary>
	public class RFC822DateKey : InternalDateKey
	{
		public RFC822DateKey(DateTime date, bool before, bool on, bool after)
			: base(date, before, on, after)
		{
		}

		public override bool Match(MailMessage message)
		{
			string text = message.Header["date"];
			int comment = text.IndexOf('(');
			if (comment != -1)
				text = text.Substring(0, comment);

			DateTime sent;
			if (!DateTime.TryParse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out sent))
				return false;
			return MatchDate(sent);
		}
	}
}

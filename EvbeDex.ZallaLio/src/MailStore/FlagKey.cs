namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A flag search such as SEEN, or with negate set its UN- form such as UNSEEN. Keywords the
	/// store does not keep are never set.
	/// </summary>
	public class FlagKey : SearchKey
	{
		private string flag;
		private bool negate;

		public FlagKey(string flag, bool negate)
		{
			this.flag = flag.ToUpperInvariant();
			this.negate = negate;
		}

		public override bool Match(MailMessage message)
		{
			MessageFlags flags = message.Flags;
			bool isSet;
			switch (flag)
			{
				case "ANSWERED": isSet = flags.isAnswered; break;
				case "DELETED": isSet = flags.isDeleted; break;
				case "DRAFT": isSet = flags.isDraft; break;
				case "FLAGGED": isSet = flags.isFlagged; break;
				case "FORWARDED": isSet = flags.isForwarded; break;
				case "RECENT": isSet = flags.isRecent; break;
				case "REPLIED": isSet = flags.isReplied; break;
				case "SEEN": isSet = flags.isSeen; break;
				default: isSet = false; break;
			}
			return isSet != negate;
		}
	}
}

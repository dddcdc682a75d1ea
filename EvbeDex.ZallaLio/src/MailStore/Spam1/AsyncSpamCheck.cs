using System;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
	/// <summary>
	/// A spam check that AsyncSpamChecker.Queue starts and that answers later.
	/// </summary>
	public abstract class AsyncSpamCheck
	{
		public abstract void Start();
	}
}

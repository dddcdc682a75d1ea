/*
 * Returns per-user statistics: an account type and a user name with a list of typed totals, each
 * total a long starting at 0.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class UserStatResult
	{
		public StatAccountType accountType;

		public string userName = "";

		public UserStatResultItem[] results = new UserStatResultItem[0];
	} // end class

	[Serializable()]
	public class UserStatResultItem
	{
		public UserStatType type = UserStatType.MessagesIn_FromTrustedSenders;

		public long total = 0;
	} // end UserStatResultItem
}

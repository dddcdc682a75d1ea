using System;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A content filter action waiting to be carried out for one local recipient.
	/// </summary>
	public class DeliveryAction
	{
		public ContentFilterAction2 action;
		public bool isCompleted = false;

		public DeliveryAction(ContentFilterAction2 action)
		{
			this.action = action;
		}
	}
}

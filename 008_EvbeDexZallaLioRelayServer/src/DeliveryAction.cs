using System;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// A content filter action waiting to be carried out for one local recipient.
	/// </summary>
	public class DeliveryAction
	{
		public Remoting.ContentFilterAction2 action;
		public bool isCompleted = false;

		public DeliveryAction(Remoting.ContentFilterAction2 action)
		{
			this.action = action;
		}
	}
}

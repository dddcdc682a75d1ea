using System;
using System.ComponentModel;

namespace EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc
{
	public class GetSpoolMessageCountCompletedEventArgs : AsyncCompletedEventArgs
	{
		private object[] results;

		public GetSpoolMessageCountCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
			: base(exception, cancelled, userState)
		{
			this.results = results;
		}

		public MessageCountResult Result
		{
			get
			{
				RaiseExceptionIfNecessary();
				return (MessageCountResult)results[0];
			}
		}
	}
}

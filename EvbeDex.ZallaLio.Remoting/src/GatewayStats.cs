/*
 * Reports one gateway's spool count, keyed by guid, plus whether fetching the count succeeded.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class GatewayStats
	{
		public bool successfullyRetrievedStats = false;

		public int spoolCount = 0;

		public string guid = "";
	}
}

/*
 * Holds three bad-sender settings, a watch period, a block period and a maximum number of bad
 * sessions, all defaulting to 0.
 */
using System;

using EvbeDex.Common;

using EvbeDex.ZallaLio.Remoting.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class TemporarySenderBlockingData
	{
		public int badSenderTempWatchPeriod = 0;

		public int badSenderTempBlockPeriod = 0;

		public int badSenderMaxBadSessions = 0;
	}
}

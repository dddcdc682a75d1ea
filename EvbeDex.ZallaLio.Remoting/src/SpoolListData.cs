/*
 * Pairs a message count with an array of spool messages that starts empty.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class SpoolListData
	{
		public int messageCount = 0;

		public SpoolMessageData[] messages = new SpoolMessageData[0];
	} // end SpoolListData
}

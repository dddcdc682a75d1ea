/*
 * Bundles server statistics snapshots: current values and averages over five minutes, an hour, a
 * day and since start, for both server and delivery stats, plus ten-minute samples and running
 * totals.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class ServerStatInfoGroup
	{
		public DeliveryStatInfo DeliveryCurrentStats;

		public DeliveryStatInfo DeliveryStatAvgLast5Min;

		public DeliveryStatInfo DeliveryStatAvgLastHour;

		/// <summary>
		/// Starts null, unlike the zero-initialised counters.
		/// </summary>
		protected ServerStatInfo[] _DataEvery10Minutes;

		public DeliveryStatInfo DeliveryStatAvgLastDay;

		public DeliveryStatInfo DeliveryStatAvgSinceUp;

		public ulong virusesRemoved = 0;

		public ServerStatInfo CurrentStats;

		public ServerStatInfo StatAvgLast5Min;

		public ServerStatInfo StatAvgLastHour;

		public ServerStatInfo StatAvgLastDay;

		public ServerStatInfo StatAvgSinceUp;

		/// <summary>
		/// Defaults to local construction time through DateTime.Now, not UTC.
		/// </summary>
		protected DateTime _LastServiceStart = DateTime.Now;

		public ulong messagesDelivered = 0;

		public DateTime LastServiceStart 
		{
		  get
		  {
		    return _LastServiceStart;
		  }   
		  set
		  {
		    _LastServiceStart = value;
		  }
		}

		public ServerStatInfo[] DataEvery10Minutes 
		{
		  get
		  {
		    return _DataEvery10Minutes;
		  }   
		  set
		  {
		    _DataEvery10Minutes = value;
		  }
		}
	} // end ServerStatInfoGroup

}

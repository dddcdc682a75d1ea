/*
 * A serializable snapshot of mail traffic counters with no logic of its own. Each category
 * (viruses, spam by level and overall, incoming, outgoing, greylisting and deliveries) has four
 * fields: three rolling windows and a running total. Every counter starts at zero, and the service
 * start time below is taken from DateTime.Now when the object is constructed.
 */
using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents detailed message statistics.
	/// </summary>
	[Serializable]
	public class MessageTrafficStatistics
	{
		/// <summary>
		/// The three windowed counts are uint, while the SinceLastStart total is ulong, so the
		/// running total has the wider range.
		/// </summary>
		public uint virusCount_Last5Minutes = 0;
		public uint virusCount_LastHour = 0;
		public uint virusCount_Last24Hours = 0;
		public ulong virusCount_SinceLastStart = 0;
        
		public uint spamLowCount_Last5Minutes = 0;
		public uint spamLowCount_LastHour = 0;
		public uint spamLowCount_Last24Hours = 0;
		public ulong spamLowCount_SinceLastStart = 0;
		
		/// <summary>
		/// Low, medium and high spam counts each follow the same four-field layout; nothing in this
		/// class ties them to the overall spamCount fields.
		/// </summary>
		public uint spamMedCount_Last5Minutes = 0;
		public uint spamMedCount_LastHour = 0;
		public uint spamMedCount_Last24Hours = 0;
		public ulong spamMedCount_SinceLastStart = 0;

		public uint spamHighCount_Last5Minutes = 0;
		public uint spamHighCount_LastHour = 0;
		public uint spamHighCount_Last24Hours = 0;
		public ulong spamHighCount_SinceLastStart = 0;
		
		public uint spamCount_Last5Minutes = 0;
		public uint spamCount_LastHour = 0;
		public uint spamCount_Last24Hours = 0;
		public ulong spamCount_SinceLastStart = 0;
		
		public uint outgoing_Last5Minutes = 0;
		public uint outgoing_LastHour = 0;
		public uint outgoing_Last24Hours = 0;
		public ulong outgoing_SinceLastStart = 0;
		
		public uint incoming_Last5Minutes = 0;
		public uint incoming_LastHour = 0;
		public uint incoming_Last24Hours = 0;
		public ulong incoming_SinceLastStart = 0;
		
		/// <summary>
		/// Greylisting keeps its blocked and allowed outcomes in separate sets of four fields.
		/// </summary>
		public uint greylistingBlocked_Last5Minutes = 0;
		public uint greylistingBlocked_LastHour = 0;
		public uint greylistingBlocked_Last24Hours = 0;
		public ulong greylistingBlocked_SinceLastStart = 0;

		public uint greylistingAllowed_Last5Minutes = 0;
		public uint greylistingAllowed_LastHour = 0;
		public uint greylistingAllowed_Last24Hours = 0;
		public ulong greylistingAllowed_SinceLastStart = 0;
		
		public uint deliveryCount_Last5Minutes = 0;
		public uint deliveryCount_LastHour = 0;
		public uint deliveryCount_Last24Hours = 0;
		public ulong deliveryCount_SinceLastStart = 0;
		
		/// <summary>
		/// Remote and local delivery counts are fields separate from deliveryCount; this class does
		/// not compute or check any sum between them.
		/// </summary>
		public uint remoteDeliveryCount_Last5Minutes = 0;
		public uint remoteDeliveryCount_LastHour = 0;
		public uint remoteDeliveryCount_Last24Hours = 0;
		public ulong remoteDeliveryCount_SinceLastStart = 0;
		
		public uint localDeliveryCount_Last5Minutes = 0;
		public uint localDeliveryCount_LastHour = 0;
		public uint localDeliveryCount_Last24Hours = 0;
		public ulong localDeliveryCount_SinceLastStart = 0;
        /// <summary>
        /// Last time the service started
        /// </summary>
		public DateTime lastServiceStart = DateTime.Now;

        /// <summary>
        /// Create a new MessageTrafficStatistics
        /// </summary>
		public MessageTrafficStatistics(){}
	}
}

using System;


namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Container class for delivery statistics
	/// </summary>
	[Serializable]
	public class DeliveryStatInfo
	{
		/// <summary>
		/// Tha total amount of external deliveries done
		/// </summary>
		protected ulong _DeliveryCount;
		/// <summary>
		/// Tha total amount of deliveries to the virus quarentine
		/// </summary>
		protected ulong _VirusCount;

		/// <summary>
		/// Tha total amount of external deliveries done
		/// </summary>
		public ulong DeliveryCount
		{
			// Counts are unsigned 64-bit values, so they cannot go negative and leave plenty of
			// room before overflowing.
			get { return _DeliveryCount; }
			set { _DeliveryCount = value; }
		}

		/// <summary>
		/// Tha total amount of deliveries to the virus quarentine
		/// </summary>
		public ulong VirusCount
		{
			get { return _VirusCount; }
			set { _VirusCount = value; }
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a domains forwarding settings
	/// </summary>
	[Serializable]
	public class DomainForwardingData
	{
		/// <summary>
		/// The forwarded destination blocks
		/// </summary>
		public DomainForwardingBlockData[] blocks = new DomainForwardingBlockData[0];
		
		/// <summary>
		/// The constructor
		/// </summary>
		public DomainForwardingData()
		{
			
		}
	}
}

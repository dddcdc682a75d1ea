using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Associates a DomainStatType with a corresponding total numerical result.
	/// </summary>
	[Serializable]
	public class DomainStatResultItem
	{
		/// <summary>
		/// The type of result this object represents.
		/// </summary>
		public DomainStatType type = DomainStatType.MessagesIn_FromTrustedSenders;
		/// <summary>
		/// The numerical total.
		/// </summary>
		public long total = 0;

		/// <summary>
		/// Create a new DomainStatResultItem.
		/// </summary>
		public DomainStatResultItem(){}
	}
}

using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains information about an IP and some associated numerical value that is related to IpBlocking.
	/// </summary>
	[Serializable]
	public class IpBlockInfo
	{
		/// <summary>
		/// A raw ip address in string format.
		/// </summary>
		public string IP = string.Empty;
		/// <summary>
		/// A numerical value associated with the IP contained in this class.
		/// </summary>
		public int Count = 0;

		/// <summary>
		/// Create a new IpBlockInfo.
		/// </summary>
		public IpBlockInfo() { }

		/// <summary>
		/// Constructor with known variables.
		/// </summary>
		/// <param name="ip">The IP that this object contains.</param>
		/// <param name="count">The value to contain in this object.</param>
		public IpBlockInfo(string ip, int count)
		{
			// The meaning of Count is set by the caller; nothing here checks it.
			IP = ip;
			Count = count;
		}
	}
}

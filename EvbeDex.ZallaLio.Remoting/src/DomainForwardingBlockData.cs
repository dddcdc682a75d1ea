using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A target address and the domains whose mail is forwarded to it.
	/// </summary>
	[Serializable]
	public class DomainForwardingBlockData
	{
		public int blockID;
		public string targetAddress = "";
		public string[] domains = new string[0];
		public bool bypassGreylist;

		public DomainForwardingBlockData()
		{
		}

		public DomainForwardingBlockData(int blockID, string targetAddress, string[] domains, bool bypassGreylist)
		{
			this.blockID = blockID;
			this.targetAddress = targetAddress;
			this.domains = domains;
			this.bypassGreylist = bypassGreylist;
		}
	}
}

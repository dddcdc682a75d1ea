using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The domain forwarding table: mail for the domains of a block goes to the block's target host.
	/// </summary>
	public class DomainForwarding
	{
		private List<DomainForwardingBlock> blockList = new List<DomainForwardingBlock>();

		public DomainForwardingBlock[] blocks
		{
			get { lock (blockList) return blockList.ToArray(); }
		}

		public void AddBlock(DomainForwardingBlock block)
		{
			lock (blockList)
				blockList.Add(block);
		}

		/// <summary>
		/// Adds a block with the next free id.
		/// </summary>
		public void AddBlock(string targetAddress, string[] domains, bool bypassGreylist)
		{
			lock (blockList)
			{
				int id = 0;
				foreach (DomainForwardingBlock block in blockList)
					id = Math.Max(id, block.id + 1);
				blockList.Add(new DomainForwardingBlock(id, targetAddress, domains, bypassGreylist));
			}
		}

		public void DeleteBlock(int blockID)
		{
			lock (blockList)
				blockList.RemoveAll(delegate(DomainForwardingBlock block) { return block.id == blockID; });
		}

		private DomainForwardingBlock Find(string domain)
		{
			lock (blockList)
				foreach (DomainForwardingBlock block in blockList)
					if (block.Contains(domain))
						return block;
			return null;
		}

		public bool GetTargetAddress(string domain, out string targetAddress)
		{
			DomainForwardingBlock block = Find(domain);
			targetAddress = block == null ? null : block.targetAddress;
			return block != null;
		}

		/// <summary>
		/// Like GetTargetAddress; isOptional tells whether the block lets its mail bypass greylisting.
		/// </summary>
		public bool GetTargetAddressWithGreylisting(string domain, ref string targetAddress, ref bool isOptional)
		{
			DomainForwardingBlock block = Find(domain);
			if (block == null)
				return false;
			targetAddress = block.targetAddress;
			isOptional = block.bypassGreylist;
			return true;
		}
	}
}

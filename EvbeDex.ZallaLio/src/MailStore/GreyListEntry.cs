using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One greylisting triplet (sender IP, return path, recipient), kept as hashes of the lowercased
	/// strings. A new triplet is blocked for blockPeriodInMinutes from its creation; unless a message
	/// passes within passedMessageExpirationInMinutes it is forgotten.
	/// </summary>
	public class GreyListEntry
	{
		public uint sendersIP;
		public uint returnPath;
		public uint recipientAddress;
		public DateTime creationDate = DateTime.Now;
		public DateTime recordExpirationDate;
		public int passCount;

		public GreyListEntry(string sendersIP, string returnPath, string recipientAddress)
			: this(Hash(sendersIP), Hash(returnPath), Hash(recipientAddress))
		{
		}

		public GreyListEntry(uint sendersIP, uint returnPath, uint recipientAddress)
		{
			this.sendersIP = sendersIP;
			this.returnPath = returnPath;
			this.recipientAddress = recipientAddress;
		}

		public DateTime blockExpirationDate
		{
			get { return creationDate.AddMinutes(GreyListManager.blockPeriodInMinutes); }
		}

		public DateTime passedMessageExpirationDate
		{
			get { return creationDate.AddMinutes(GreyListManager.passedMessageExpirationInMinutes); }
		}

		/// <summary>
		/// FNV-1a of the lowercased text, the same on every run.
		/// </summary>
		public static uint Hash(string text)
		{
			uint hash = 2166136261;
			foreach (char c in (text ?? "").Trim().ToLowerInvariant())
			{
				hash ^= c;
				hash *= 16777619;
			}
			return hash;
		}

		public long GetHashKey()
		{
			return GetHashKey(sendersIP, returnPath, recipientAddress);
		}

		public static long GetHashKey(string sendersIP, string returnPath, string recipientAddress)
		{
			return GetHashKey(Hash(sendersIP), Hash(returnPath), Hash(recipientAddress));
		}

		private static long GetHashKey(uint sendersIP, uint returnPath, uint recipientAddress)
		{
			ulong key = 14695981039346656037;
			foreach (uint part in new uint[] { sendersIP, returnPath, recipientAddress })
			{
				key ^= part;
				key *= 1099511628211;
			}
			return (long)key;
		}

		public override string ToString()
		{
			return string.Format("{0:x8} {1:x8} {2:x8} created {3} passed {4} expires {5}", sendersIP, returnPath, recipientAddress, creationDate, passCount, recordExpirationDate);
		}
	}
}

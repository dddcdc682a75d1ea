using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// A sender address that is blocked for now.
	/// </summary>
	[Serializable]
	public class SenderBlockInfo
	{
		public string sender;

		public SenderBlockInfo(string sender)
		{
			this.sender = sender;
		}
	}
}

using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The kinds of data block a stat file holds (the value is the block's index in StatHeader's table).
	/// </summary>
	public enum StatisticDataType : short
	{
		BytesReceived = 1,
		BytesSent = 2,
		MessagesReceived = 3,
		MessagesSent = 4
	}
}

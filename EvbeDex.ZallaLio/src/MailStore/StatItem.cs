using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// One entry of a stat file's header: a data block's type and where it starts.
	/// </summary>
	public class StatItem
	{
		private StatisticDataType type;
		private int offset;

		public StatItem(StatisticDataType type, int offset)
		{
			this.type = type;
			this.offset = offset;
		}

		public StatisticDataType Type { get { return type; } }
		public int Offset { get { return offset; } }
	}
}

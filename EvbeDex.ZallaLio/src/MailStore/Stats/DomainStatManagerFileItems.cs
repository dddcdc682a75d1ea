/*
 * Pairs a DomainStatType with a file write item, or with the values read for it; results starts
 * empty, not null.
 */
namespace EvbeDex.ZallaLio.MailStore.Stats
{
	public class DomainStatManagerFileWriteItem
	{
		public StatisticFileWriteItem writeItem;
		public DomainStatType type;

		public DomainStatManagerFileWriteItem(StatisticFileWriteItem writeItem, DomainStatType type)
		{
			this.writeItem = writeItem;
			this.type = type;
		}
	}

	public class DomainStatManagerFileReadItem
	{
		public DomainStatType type;
		public int[] results = new int[0];
	}
}

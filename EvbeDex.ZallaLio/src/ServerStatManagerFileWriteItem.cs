/*
 * Pairs a mail-store statistic write item with the server statistic type it is filed under.
 */
namespace EvbeDex.ZallaLio
{
    public class ServerStatManagerFileWriteItem
    {
        public EvbeDex.ZallaLio.MailStore.Stats.StatisticFileWriteItem writeItem;
        public ServerStatType type;

        /// <summary>
        /// Stores both arguments as given, with no null or value checks.
        /// </summary>
        public ServerStatManagerFileWriteItem(EvbeDex.ZallaLio.MailStore.Stats.StatisticFileWriteItem writeItem, ServerStatType type)
        {
            this.writeItem = writeItem;
            this.type = type;
        }
    }
}

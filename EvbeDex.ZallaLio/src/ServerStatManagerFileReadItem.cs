/*
 * Holds integer results read for one server statistic type; results start as an empty array, not
 * null.
 */
namespace EvbeDex.ZallaLio
{
    public class ServerStatManagerFileReadItem
    {
        public ServerStatType type;
        public int[] results = new int[]{};

        public ServerStatManagerFileReadItem()
        {
        }
    }
}

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// The slot values of one user statistic type over a read range.
    /// </summary>
    public class UserStatManagerFileReadItem
    {
        public UserStatType type;
        public int[] results = new int[0];
    }
}

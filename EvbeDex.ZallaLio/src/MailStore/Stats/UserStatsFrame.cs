using System;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// A user's counters during one ten-minute slot of a month (UTC).
    /// </summary>
    public class UserStatsFrame
    {
        public int year;
        public int month;
        public int slot;
        public bool hasStats;
        public int[] values = new int[Enum.GetNames(typeof(UserStatType)).Length];

        public UserStatsFrame(int year, int month, int slot)
        {
            this.year = year;
            this.month = month;
            this.slot = slot;
        }

        public void AddStat(UserStatType type, int addAmount)
        {
            values[(int)type] += addAmount;
            hasStats = true;
        }
    }
}

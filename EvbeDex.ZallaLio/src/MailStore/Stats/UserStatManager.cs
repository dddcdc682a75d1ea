using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Keeps a user's statistics in one stat file a month ("year.month.stat" in the user's statistics
    /// folder): one block per UserStatType, one ten-minute slot (144 a day) per value.
    /// </summary>
    public class UserStatManager
    {
        private const int SlotsPerDay = 144;

        private string statDirectory;
        private object lockObj = new object();
        private static int typeCount = Enum.GetNames(typeof(UserStatType)).Length;

        public UserStatManager(string statDirectory)
        {
            this.statDirectory = statDirectory;
        }

        /// <summary>
        /// The ten-minute slot of a time within its month.
        /// </summary>
        public static int CalculateSlotOffset(int day, int hour, int minute)
        {
            return (day - 1) * SlotsPerDay + hour * 6 + minute / 10;
        }

        /// <summary>
        /// Writes each frame's counters into its slot (a frame holds its slot's whole total).
        /// </summary>
        public void WriteStats(List<UserStatsFrame> frames)
        {
            lock (lockObj)
            {
                foreach (UserStatsFrame frame in frames)
                {
                    StatisticFile file = GetStatFile(frame.year, frame.month, true);
                    List<StatisticFileWriteItem> items = new List<StatisticFileWriteItem>();
                    for (int type = 1; type < typeCount; type++)
                        if (frame.values[type] != 0)
                            items.Add(new StatisticFileWriteItem(type, frame.slot, frame.values[type]));
                    file.WriteStats(items.ToArray());
                }
            }
        }

        /// <summary>
        /// The ten-minute values of each type from startDate's slot to endDate's slot; months without a
        /// file read as zeros.
        /// </summary>
        public UserStatManagerFileReadItem[] ReadStats(UserStatType[] types, DateTime startDate, DateTime endDate)
        {
            if (startDate > endDate)
                throw new Exception("Start date is greater than the end date");
            List<UserStatManagerFileReadItem> result = new List<UserStatManagerFileReadItem>();
            lock (lockObj)
            {
                foreach (UserStatType type in types)
                {
                    UserStatManagerFileReadItem item = new UserStatManagerFileReadItem();
                    item.type = type;
                    item.results = StatisticFile.ReadDays((year, month) => GetStatFile(year, month, false), (int)type, startDate, endDate, SlotsPerDay);
                    result.Add(item);
                }
            }
            return result.ToArray();
        }

        private StatisticFile GetStatFile(int year, int month, bool create)
        {
            string path = Path.Combine(statDirectory, year + "." + month + ".stat");
            if (!File.Exists(path))
            {
                if (!create)
                    return null;
                Directory.CreateDirectory(statDirectory);
            }
            StatisticFile file = new StatisticFile(path);
            int slots = DateTime.DaysInMonth(year, month) * SlotsPerDay;
            for (int i = file.BlockCount; i < typeCount; i++)
                file.AddBlock(slots);
            return file;
        }
    }
}

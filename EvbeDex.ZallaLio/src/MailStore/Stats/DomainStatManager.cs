using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Keeps a domain's statistics in one stat file a month ("year.month.stat" in the domain's statistics
    /// folder): one block per DomainStatType, one ten-minute slot (144 a day) per value.
    /// </summary>
    public class DomainStatManager
    {
        private const int SlotsPerDay = 144;

        private string statDirectory;
        private object lockObj = new object();
        private static int typeCount = Enum.GetNames(typeof(DomainStatType)).Length;

        public DomainStatManager(string statDirectory)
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
        /// Adds a value to the current (UTC) ten-minute slot of a type.
        /// </summary>
        public void AddStat(DomainStatType type, int value)
        {
            DateTime now = DateTime.UtcNow;
            int slot = CalculateSlotOffset(now.Day, now.Hour, now.Minute);
            lock (lockObj)
            {
                StatisticFile file = GetStatFile(now.Year, now.Month, true);
                int[] old = file.ReadStats((int)type, slot, 1);
                file.WriteStats(new StatisticFileWriteItem[] { new StatisticFileWriteItem((int)type, slot, (old.Length == 1 ? old[0] : 0) + value) });
            }
        }

        /// <summary>
        /// The ten-minute values of each type from startDate's slot to endDate's slot; months without a
        /// file read as zeros.
        /// </summary>
        public DomainStatManagerFileReadItem[] ReadStats(DomainStatType[] types, DateTime startDate, DateTime endDate)
        {
            if (startDate > endDate)
                throw new Exception("Start date is greater than the end date");
            List<DomainStatManagerFileReadItem> result = new List<DomainStatManagerFileReadItem>();
            lock (lockObj)
            {
                foreach (DomainStatType type in types)
                {
                    DomainStatManagerFileReadItem item = new DomainStatManagerFileReadItem();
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

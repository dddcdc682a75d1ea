using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Keeps the server statistics in one stat file a month ("year.month.stat" in the statistics
    /// folder): one block per ServerStatType, one ten-minute slot (144 a day) per value.
    /// </summary>
    public class ServerStatManager
    {
        private const int SlotsPerDay = 144;

        private string statDirectory;
        private Dictionary<string, StatisticFile> statFiles = new Dictionary<string, StatisticFile>();
        private object lockObj = new object();
        private static int typeCount = Enum.GetNames(typeof(ServerStatType)).Length;

        public ServerStatManager(string statDirectory)
        {
            this.statDirectory = statDirectory;
            if (!Directory.Exists(statDirectory))
                Directory.CreateDirectory(statDirectory);
        }

        /// <summary>
        /// The ten-minute slot of a time within its month.
        /// </summary>
        public static int CalculateSlotOffset(int day, int hour, int minute)
        {
            return (day - 1) * SlotsPerDay + hour * 6 + minute / 10;
        }

        /// <summary>
        /// Writes every value of the frame into its type's block at the given slot. A counter starts at
        /// -1 and is only added to, so it writes one more than it holds (0 when untouched); an averaged
        /// stat writes its average.
        /// </summary>
        public void WriteStats(ServerStatsFrame frame, int year, int month, int slot)
        {
            StatisticFile file = GetStatFile(year, month, true);
            List<StatisticFileWriteItem> items = new List<StatisticFileWriteItem>();
            foreach (ServerStatType type in Enum.GetValues(typeof(ServerStatType)))
            {
                FieldInfo field = FrameField(type);
                if (field == null)
                    continue;
                object value = field.GetValue(frame);
                long v = value is AveragedStat ? ((AveragedStat)value).AveragedValue : Convert.ToInt64(value) + 1;
                if (v < 0)
                    v = 0;
                items.Add(new StatisticFileWriteItem((int)type, slot, (int)Math.Min(v, int.MaxValue)));
            }
            file.WriteStats(items.ToArray());
        }

        /// <summary>
        /// The ten-minute values of each type from startDate's slot to endDate's slot; months without a
        /// file read as zeros.
        /// </summary>
        public ServerStatManagerFileReadItem[] ReadStats(ServerStatType[] types, DateTime startDate, DateTime endDate)
        {
            if (startDate > endDate)
                throw new Exception("Start date is greater than the end date");
            List<ServerStatManagerFileReadItem> result = new List<ServerStatManagerFileReadItem>();
            foreach (ServerStatType type in types)
            {
                ServerStatManagerFileReadItem item = new ServerStatManagerFileReadItem();
                item.type = type;
                item.results = StatisticFile.ReadDays((year, month) => GetStatFile(year, month, false), (int)type, startDate, endDate, SlotsPerDay);
                result.Add(item);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Deletes the stat files of the months before the given date's month.
        /// </summary>
        public void CleanStatFiles(DateTime olderThan)
        {
            lock (lockObj)
            {
                foreach (string path in Directory.GetFiles(statDirectory, "*.stat"))
                {
                    string[] parts = Path.GetFileNameWithoutExtension(path).Split('.');
                    int year, month;
                    if (parts.Length == 2 && int.TryParse(parts[0], out year) && int.TryParse(parts[1], out month)
                        && year * 12 + month < olderThan.Year * 12 + olderThan.Month)
                    {
                        statFiles.Remove(year + "." + month);
                        try { File.Delete(path); }
                        catch { }
                    }
                }
            }
        }

        private StatisticFile GetStatFile(int year, int month, bool create)
        {
            lock (lockObj)
            {
                string key = year + "." + month;
                StatisticFile file;
                if (statFiles.TryGetValue(key, out file))
                    return file;
                string path = Path.Combine(statDirectory, key + ".stat");
                if (!File.Exists(path) && !create)
                    return null;
                file = new StatisticFile(path);
                int slots = DateTime.DaysInMonth(year, month) * SlotsPerDay;
                for (int i = file.BlockCount; i < typeCount; i++)
                    file.AddBlock(slots);
                statFiles[key] = file;
                return file;
            }
        }

        /// <summary>
        /// The frame field of a type: same name without case or '_' (GreyListing_Passed is the frame's
        /// greyListing_Allowed, MessagesIn/Out its messagesIncoming/Outgoing).
        /// </summary>
        private static FieldInfo FrameField(ServerStatType type)
        {
            string name = type.ToString().Replace("_", "").ToLowerInvariant();
            if (name == "greylistingpassed") name = "greylistingallowed";
            else if (name == "messagesin") name = "messagesincoming";
            else if (name == "messagesout") name = "messagesoutgoing";
            foreach (FieldInfo f in typeof(ServerStatsFrame).GetFields())
                if (f.Name.Replace("_", "").ToLowerInvariant() == name)
                    return f;
            return null;
        }
    }
}

/*
 * Stores integer counters in a binary file made of a header followed by fixed-size data blocks.
 * The file starts with an Int32 block count, then one startOffset/itemCount Int32 pair per block;
 * InitializeHeader reserves that area as 4001 zero ints (16004 bytes), and AddBlock appends each
 * block's zeroed slots after it. The header is read into memory lazily by the first call that
 * needs it, and file access goes through one lock. WriteStats and ReadStats address a value by
 * block index and slot offset, and ReadDays joins month files into one run of time slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class StatisticFileHeaderItem
    {
        /// <summary>
        /// Byte offset in the file where the block's first 4-byte slot begins.
        /// </summary>
        public int startOffset;
        public int itemCount;

        public override string ToString()
        {
            return string.Format("Start Offset = {0}, Data Slots = {1}", startOffset, itemCount);
        }
    }
    public class StatisticFileWriteItem
    {
        public int writeValue;
        public int blockIndex;
        public int writeOffset;

        public StatisticFileWriteItem()
        {

        }
        public StatisticFileWriteItem(int blockIndex, int writeOffset, int writeValue)
        {
            this.blockIndex = blockIndex;
            this.writeOffset = writeOffset;
            this.writeValue = writeValue;
        }
    }
    public class StatisticFileReadItem
    {
        public int blockIndex;
        public int readBlockOffset;
        public int readCount;
    }

    public class StatisticFile
    {
        private const int zero = 0;

        private int blockCount;
        private List<StatisticFileHeaderItem> headerItemList = new List<StatisticFileHeaderItem>();
        private string filePath = "";
        private bool loaded;

        private object fileLockObj = new object();

        public StatisticFile(string filePath)
        {
            this.filePath = filePath;
        }

        public int BlockCount
        {
            get
            {
                if (!loaded)
                    Load();
                return headerItemList.Count;
            }
        }

        public override string ToString()
        {
            if (!loaded)
                Load();

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} Total Data Blocks\r\n", blockCount);
            for (int i = 0; i < headerItemList.Count; i++)
            {
                StatisticFileHeaderItem headerItem = headerItemList[i];
                sb.AppendFormat("\r\n{0}\r\n___________________________\r\n", headerItem.ToString());
                int[] stats = ReadStats(i, 0, headerItem.itemCount);
                bool appendNewline = false;
                for (int j = 0; j < stats.Length; j++)
                {
                    appendNewline = false;
                    // Every tenth value ends a line; each of the others is followed by " - ".
                    if((j+1)%10 == 0)
                    {
                        appendNewline = true;
                    }
                    sb.AppendFormat("{0}{1}", stats[j], appendNewline ? "\r\n" : " - ");
                }
                // Adds the line break that the last value lacked when the count isn't a multiple
                // of ten.
                if (!appendNewline)
                    sb.Append("\r\n");
            }
            return sb.ToString();
        }

        public void AddBlock(int itemCount)
        {
            lock (fileLockObj)
            {
                // Load is called while this lock is held; C# locks are reentrant, so the lock
                // statement inside Load doesn't block.
                if (!loaded)
                    Load();

                FileInfo fileInfo = new FileInfo(filePath);
                // The current file length becomes the new block's start offset, because its slots
                // are appended at the end.
                int fileLength = (int)fileInfo.Length;

                using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(filePath)))
                {
                    int headerBlockCount = headerItemList.Count;
                    // Header entry n sits after the 4-byte count, at 4 + n*8. For example, the
                    // first block on a fresh 16004-byte file gets its entry at offset 4 pointing
                    // to 16004, and adding 31 slots grows the file to 16128.
                    int seekAmount = 4 + (headerBlockCount * 8);

                    bw.Seek(seekAmount, SeekOrigin.Begin);
                    bw.Write(fileLength);
                    bw.Write(itemCount);

                    bw.Seek(0, SeekOrigin.End);
                    for (int i = 0; i < itemCount; i++)
                        bw.Write(0);

                    // The count is updated last, after the entry and the slots have been written.
                    bw.Seek(0, SeekOrigin.Begin);
                    bw.Write(headerItemList.Count + 1);
                }

                StatisticFileHeaderItem headerItem = new StatisticFileHeaderItem();
                headerItem.itemCount = itemCount;
                headerItem.startOffset = fileLength;
                headerItemList.Add(headerItem);
            }
        }

        public void InitializeHeader()
        {
            lock (fileLockObj)
            {
                // FileMode.CreateNew throws if the file already exists, so an existing header is
                // never overwritten here.
                using (BinaryWriter bw = new BinaryWriter(File.Open(filePath, FileMode.CreateNew, FileAccess.Write)))
                {
                    bw.Write(zero);
                    // 4000 zero ints leave room for 2000 offset/count pairs after the count.
                    for (int i = 0; i < 4000; i++)
                        bw.Write(zero);
                }
            }
        }

        private void Load()
        {
            lock (fileLockObj)
            {
                // Checked again inside the lock so that two first callers don't both fill
                // headerItemList.
                if (loaded)
                    return;

                // A missing file is created with an empty header, so the block list stays empty.
                if (File.Exists(filePath))
                {
                    using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                    {
                        blockCount = br.ReadInt32();
                        for (int i = 0; i < blockCount; i++)
                        {
                            StatisticFileHeaderItem headerItem = new StatisticFileHeaderItem();
                            headerItem.startOffset = br.ReadInt32();
                            headerItem.itemCount = br.ReadInt32();
                            headerItemList.Add(headerItem);
                        }
                    }
                }
                else
                    InitializeHeader();
                loaded = true;
            }
        }

        public void WriteStats(StatisticFileWriteItem[] writeItems)
        {
            lock (fileLockObj)
            {
                if (!loaded)
                    Load();

                // OpenWrite opens the file without truncating it, so each value overwrites its
                // slot in place.
                using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(filePath)))
                {
                    foreach (StatisticFileWriteItem writeItem in writeItems)
                    {
                        // Items whose block index or slot offset lies past the end are skipped
                        // without error.
                        if (writeItem.blockIndex < headerItemList.Count)
                        {
                            StatisticFileHeaderItem headerItem = headerItemList[writeItem.blockIndex];
                            if (writeItem.writeOffset < headerItem.itemCount)
                            {
                                // For a block starting at 16004, slot 5 is written at byte 16024.
                                int seekAmount = headerItem.startOffset + writeItem.writeOffset * 4;
                                bw.Seek(seekAmount, SeekOrigin.Begin);
                                bw.Write(writeItem.writeValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The values of one block from startDate's slot to endDate's slot (both included), read month by
        /// month from the files getFile gives for a year and month; a missing file reads as zeros. The
        /// first value is startDate's, as the grouping by step and time zone takes it.
        /// </summary>
        public static int[] ReadDays(Func<int, int, StatisticFile> getFile, int blockIndex, DateTime startDate, DateTime endDate, int slotsPerDay)
        {
            List<int> values = new List<int>();
            DateTime day = startDate;
            while (day <= endDate)
            {
                // Each pass covers one month, from day's slot to the month's last slot when the
                // range goes on, or to endDate's slot otherwise. With 24 slots a day, Jan 30 10:00
                // to Feb 2 03:00 reads 744 - 706 = 38 January values, then February slots 0 to 27
                // (28 values), 66 in all.
                DateTime nextMonth = new DateTime(day.Year, day.Month, 1).AddMonths(1);
                int first = SlotOf(day, slotsPerDay);
                int count = (nextMonth <= endDate ? DateTime.DaysInMonth(day.Year, day.Month) * slotsPerDay : SlotOf(endDate, slotsPerDay) + 1) - first;
                StatisticFile file = getFile(day.Year, day.Month);
                int[] read = file == null ? new int[0] : file.ReadStats(blockIndex, first, count);
                // A missing file or a refused read (an empty array) is replaced by count zeros,
                // which keeps the later values aligned.
                values.AddRange(read.Length == count ? read : new int[count]);
                // From the second month on, day is the 1st at midnight, so reading starts at slot
                // 0.
                day = nextMonth;
            }
            return values.ToArray();
        }

        private static int SlotOf(DateTime time, int slotsPerDay)
        {
            // Integer division puts a time in the slot that began at or before it: with 96 slots a
            // day, 10:07 gives 607*96/1440 = 40, plus (Day-1)*96.
            return (time.Day - 1) * slotsPerDay + (int)time.TimeOfDay.TotalMinutes * slotsPerDay / 1440;
        }

        public int[] ReadStats(StatisticFileReadItem readItem)
        {
            return ReadStats(readItem.blockIndex, readItem.readBlockOffset, readItem.readCount);
        }
        public int[] ReadStats(int blockIndex, int readBlockOffset, int readCount)
        {
            int[] retVal = new int[0];
            lock (fileLockObj)
            {
                if (!loaded)
                    Load();

                using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                {
                    // An unknown block, or a range running past the block's item count, returns an
                    // empty array rather than throwing.
                    if (blockIndex >= headerItemList.Count)
                        return retVal;
                    StatisticFileHeaderItem headerItem = headerItemList[blockIndex];
                    if ((readCount + readBlockOffset) > headerItem.itemCount)
                        return retVal;
                    long seekAmount = headerItem.startOffset + readBlockOffset * 4;
                    br.BaseStream.Seek(seekAmount, SeekOrigin.Begin);

                    retVal = new int[readCount];
                    for (int i = 0; i < readCount; i++)
                    {
                        retVal[i] = br.ReadInt32();
                    }
                }
            }
            return retVal;
        }
    }
}

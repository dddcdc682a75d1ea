/*
 * Counts reported values over a sliding hour made of six ten-minute buckets, with counts[0] as the
 * bucket for the current interval. Every report and read goes through the locked ReportValue. It
 * first ages the buckets to the current ten-minute boundary, then adds the value to counts[0] and
 * returns the sum of all six.
 */
using System;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
    public class ThrottleWatcher
    {
        private DateTime lastNormalizedReportDate = DateTime.Now;
        /// <summary>
        /// Bucket i holds the interval i ten-minute steps before the current one.
        /// </summary>
        private long[] counts = new long[6];
        private static TimeSpan sixtyMinuteSpan = new TimeSpan(0, 60, 0);

        private object throttleLockObj = new object();

        public ThrottleWatcher()
        {
            this.lastNormalizedReportDate = Normalize(DateTime.Now);
        }

        /// <summary>
        /// Reporting zero still ages the buckets, so the total drops as old intervals leave the
        /// hour.
        /// </summary>
        public long Total { get { return this.ReportValue(0); } }

        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder();
            long total;
            lock (throttleLockObj)
            {
                retStr.AppendFormat("{0}\r\n", this.lastNormalizedReportDate.ToShortTimeString());
                total = 0;
                for (int i = 0; i < this.counts.Length; i++)
                {
                    total += this.counts[i];
                    retStr.AppendFormat("counts[{0}] = {1}\r\n", i, this.counts[i]);
                }
                retStr.AppendFormat("total = {0}", total);
            }
            return retStr.ToString();
        }

        public long ReportValue(long reportVal)
        {
            return this.ReportValue(reportVal, DateTime.Now);
        }

        private long ReportValue(long reportVal, DateTime now)
        {
            long total = 0;
            lock (throttleLockObj)
            {
                DateTime normalized = Normalize(now);
                if (normalized != this.lastNormalizedReportDate)
                {
                    UpdateCounterBlocks(normalized);
                }
                this.counts[0] += reportVal;
                for (int i = 0; i < this.counts.Length; i++)
                {
                    total += this.counts[i];
                }
                // Stored even when the clock moved back, so later reports age relative to that
                // earlier boundary.
                this.lastNormalizedReportDate = normalized;
            }
            return total;
        }

        private void UpdateCounterBlocks(DateTime normalizedNow)
        {
            // A clock that moved back leaves the buckets untouched.
            if (normalizedNow < this.lastNormalizedReportDate)
            {
                return;
            }

            TimeSpan span = normalizedNow - this.lastNormalizedReportDate;
            bool setAllZeroes = false;
            // An hour or more since the last report means every bucket has left the window.
            if (span >= sixtyMinuteSpan)
            {
                setAllZeroes = true;
            }
            else
            {
                // Both times sit on ten-minute boundaries, so the span is a whole number of steps:
                // 14:20 to 14:40 gives offset 2.
                int offset = (int)(span.TotalMinutes / 10);
                if (offset <= 0)
                {
                    return;
                }

                if (offset >= this.counts.Length)
                {
                    setAllZeroes = true;
                }
                else
                {
                    // Walking down from the top moves each bucket before its target can be
                    // overwritten. With offset 2, old counts[0..3] land in counts[2..5], counts[4]
                    // and counts[5] drop out, and counts[0..1] end at zero.
                    for (int i = this.counts.Length - 1; i >= 0; i--)
                    {
                        int newIndex = i + offset;
                        if (newIndex < this.counts.Length)
                        {
                            this.counts[newIndex] = this.counts[i];
                        }
                        this.counts[i] = 0;
                    }
                }
            }

            if (setAllZeroes)
            {
                for (int i = 0; i < this.counts.Length; i++)
                {
                    this.counts[i] = 0;
                }
            }
        }

        private DateTime Normalize(DateTime date)
        {
            // Truncates to the start of the ten-minute interval, dropping seconds and smaller
            // units: 14:37:52 becomes 14:30:00.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, (date.Minute / 10) * 10, 0);
        }
    }
}

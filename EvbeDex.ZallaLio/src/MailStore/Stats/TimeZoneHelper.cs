/*
 * Converts the current UTC time to the time zone with a given index, caching each zone it looks
 * up. An index with no valid zone falls back to the machine's local time and isn't cached, so the
 * lookup is repeated on later calls.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Common.TimeZone;
using TimeZoneInfo = EvbeDex.Common.TimeZone.TimeZoneInfo;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class TimeZoneHelper
    {
        private Dictionary<int, TimeZoneInfo> tziDict = new Dictionary<int, TimeZoneInfo>();

        public DateTime GetLocalNow(int timeZoneIndex)
        {
            TimeZoneInfo tzInfo = null;
            if (tziDict.ContainsKey(timeZoneIndex))
            {
                tzInfo = tziDict[timeZoneIndex];
            }
            else
            {
                tzInfo = TimeZoneImporter.GetValidTimeZone(timeZoneIndex, true);
                if (tzInfo == null)
                    return DateTime.Now;

                tziDict[timeZoneIndex] = tzInfo;
            }
            return tzInfo.ConvertFromUtc(DateTime.UtcNow);
        }
    }
}

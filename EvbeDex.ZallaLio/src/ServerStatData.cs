/*
 * Holds server statistics snapshots and helpers for collecting them. ServerStatData and
 * ServerStatData2 are plain counter records, and ServerStatData2 also exposes the machine's total
 * physical memory in megabytes, read through WMI and cached statically. ServerStatTracker keeps
 * the latest 14400 ServerStatData snapshots in a ring buffer and returns them oldest first.
 * AveragedStat keeps a running integer average of the samples added to it.
 */
using System;
using System.Management;

namespace EvbeDex.ZallaLio {
    public class ServerStatData {
        public long totalDnsCacheHits;
        public long totalDnsCacheMisses;
        public long itemsInDnsCache;
        public int smtpThreadCount;
        public int imapThreadCount;
        public int popThreadCount;
        public int popRetThreadCount;
        public int ldapThreadCount;
        public int relayThreadCount;
        public int spoolMessageCount;
        public int virusCount;
        public int spamTotalCount;
        public int spamLowCount;
        public int spamMedCount;
        public int spamHighCount;
        public int deliveryCount;
        public int localDeliveryCount;
        public int remoteDeliveryCount;
        public int outgoingBlocked;
        public int incomingBlocked;
        public int greylistingBlocked;
        public int greylistingAllowed;
    }

    public class ServerStatData2 {
        /// <summary>
        /// Zero means not yet loaded; if the WMI query fails the value stays 0, and the next read
        /// of TotalSystemMemory tries again.
        /// </summary>
        private static long totalSystemMemory = 0;
        public static long TotalSystemMemory {
            get {
                if(totalSystemMemory == 0)
                    LoadTotalSystemMemory();
                return totalSystemMemory;
            }
        }

        public int cpu;
        public int memory;
        public int processThreadCount;
        public int smtpThreads;
        public int popThreads;
        public int imapThreads;
        public int ldapThreads;
        public int deliveryThreads;
        public int popRetrievalThreads;
        public int spoolCount;
        public int onlineUsers;
        public int blockedSMTPIP;
        public int blockedPOPIP;
        public int blockedIMAPIP;

        public uint spamCount;
        public uint localMessagesDelivered;
        public uint remoteMessagesDelivered;
        public uint totalMessagesDelivered;
        public uint virusCount;
        public uint blockedSMTPConnections;
        public uint blockedPOPConnections;
        public uint blockedIMAPConnections;
        public uint spamLow;
        public uint spamMed;
        public uint spamHigh;
        public uint incomingSMTPSpamBlocks;
        public uint outgoingSMTPSpamBlocks;
        public uint greyListBlocked;
        public uint greyListAllowed;

        /// <summary>
        /// Resets every instance counter to zero; the static memory total is left as it is.
        /// </summary>
        public void Clear() {
            cpu = 0;
            memory = 0;
            processThreadCount = 0;
            smtpThreads = 0;
            popThreads = 0;
            imapThreads = 0;
            ldapThreads = 0;
            deliveryThreads = 0;
            popRetrievalThreads = 0;
            spoolCount = 0;
            onlineUsers = 0;
            blockedSMTPIP = 0;
            blockedPOPIP = 0;
            blockedIMAPIP = 0;
            spamCount = 0;
            localMessagesDelivered = 0;
            remoteMessagesDelivered = 0;
            totalMessagesDelivered = 0;
            virusCount = 0;
            blockedSMTPConnections = 0;
            blockedPOPConnections = 0;
            blockedIMAPConnections = 0;
            spamLow = 0;
            spamMed = 0;
            spamHigh = 0;
            incomingSMTPSpamBlocks = 0;
            outgoingSMTPSpamBlocks = 0;
            greyListAllowed = 0;
            greyListBlocked = 0;
        }

        /// <summary>
        /// Queries Win32_ComputerSystem on the local machine and takes TotalPhysicalMemory from the
        /// first object returned, dividing by 1024 twice to get megabytes: 17179869184 becomes
        /// 16384. Any exception is swallowed.
        /// </summary>
        private static void LoadTotalSystemMemory() {
            try {
                ConnectionOptions options = new ConnectionOptions();
                String machine = "localhost";
                String wmiPath = string.Format("\\\\{0}\\root\\cimv2", machine);
                ManagementScope scope = new ManagementScope(wmiPath, options);
                ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_ComputerSystem");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
                ManagementObjectCollection disks = searcher.Get();
                foreach(ManagementObject oReturn in disks) {
                    totalSystemMemory = long.Parse(oReturn["totalphysicalmemory"].ToString()) / 1024 / 1024;
                    break;
                }
            } catch { }
        }
    }
    public class ServerStatTracker {
        private int currentIndex = 0;
        /// <summary>
        /// Fixed ring of 14400 slots; after any AddStat, currentIndex points at the most recently
        /// written slot.
        /// </summary>
        private ServerStatData[] serverStats = new ServerStatData[14400];

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerStatTracker"/> class.
        /// </summary>
        public ServerStatTracker() {
            // Filling every slot with an empty record up front means Get never returns null
            // entries, even before that many stats have been added.
            for(int i = 0; i < serverStats.Length; i++)
                serverStats[i] = new ServerStatData();
        }

        public void AddStat(ServerStatData data) {
            // The index moves before the write, so the first stat goes into slot 1, and after slot
            // 14399 writing wraps to slot 0 and overwrites the oldest.
            if(++currentIndex >= serverStats.Length)
                currentIndex = 0;

            serverStats[currentIndex] = data;
        }

        /// <summary>
        /// Returns the last count snapshots, capped at 14400, ordered from oldest to newest.
        /// </summary>
        public ServerStatData[] Get(int count) {
            if(count > serverStats.Length)
                count = serverStats.Length;

            ServerStatData[] retVal = new ServerStatData[count];
            int newIdx = currentIndex;
            try {
                // Fills retVal from its end while walking the ring back from the newest slot: with
                // currentIndex 1 and count 3, retVal holds slots 14399, 0 and 1 in that order.
                for(int i = retVal.Length - 1; i >= 0; i--) {
                    retVal[i] = serverStats[newIdx];
                    if(--newIdx < 0)
                        newIdx = serverStats.Length - 1;
                }
            } catch { }
            return retVal;
        }
    }

    public class AveragedStat {
        public int sampleSum = 0;
        /// <summary>
        /// -1 marks that no sample has been added since construction or the last Reset.
        /// </summary>
        public int sampleCount = -1;
        public int AveragedValue {
            get {
                if(sampleCount == -1 || sampleCount == 0 || sampleSum == 0)
                    return 0;
                // Integer division truncates: a sum of 10 over 4 samples gives 2.
                return (sampleSum / sampleCount);
            }
        }

        /// <summary>
        /// The first sample moves sampleCount from -1 to 0 before counting, so one sample leaves a
        /// count of 1.
        /// </summary>
        public void AddSample(int val) {
            if(sampleCount == -1)
                sampleCount = 0;
            sampleSum += val;
            sampleCount++;
        }

        public void Reset() {
            sampleCount = -1;
            sampleSum = 0;
        }
    }
}

/*
 * Accumulates one account's statistics into time-slot frames and hands finished frames to a
 * per-account UserStatManager for writing. AddStat first closes the current frame if the UTC year,
 * month or slot has moved on, keeping it only if it holds stats, then adds to the current frame.
 * WriteStats flushes the kept frames plus the current one and clears the pending flag. Both run
 * under the same lock, so archiving and writing do not interleave.
 */
using System;
using System.IO;
using System.Collections.Generic;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    public class UserStatItem
    {
        string name = "";
        StatAccountType type;
        UserStatManager statManager;
        UserStatsFrame currentStatsFrame;
        /// <summary>
        /// Finished frames waiting for the next WriteStats; cleared after each successful write.
        /// </summary>
        List<UserStatsFrame> pastStatsFrameList = new List<UserStatsFrame>();

        string statFolderPath = "";
        object statManagerLockObj = new object();
        object statsLockObj = new object();
        /// <summary>
        /// Set by AddStat and cleared by WriteStats; lets WriteStats return early when nothing was
        /// added.
        /// </summary>
        bool statsPending;

        #region Properties
        public string Name
        {
            get { return name; }
        }
        public StatAccountType Type
        {
            get { return type; }
        }
        public bool StatsPending
        {
            get { return statsPending; }
        }
        public UserStatManager StatManager
        {
            get
            {
                // Double-checked creation: the manager is built once, on first use, for the folder
                // named after the trimmed account name.
                if (statManager == null)
                {
                    lock(this.statManagerLockObj)
                    {
                        if (statManager == null)
                        {
                            statManager = new UserStatManager(this.statFolderPath);
                        }
                    }
                }

                return statManager;
            }
        }

        #endregion
        #region Methods

        public string GetHashKey()
        {
            return name.ToLowerInvariant();
        }
        #endregion
        #region Constructors
        public UserStatItem(string name, string domainStatFolderPath, StatAccountType type)
        {
            this.name = name.Trim();
            this.statFolderPath = Path.Combine(domainStatFolderPath, this.name);
            this.type = type;

            DateTime now = DateTime.UtcNow;

            // The first frame starts at the current UTC slot, so an AddStat in the same slot needs
            // no transition.
            int slot = UserStatManager.CalculateSlotOffset(now.Day, now.Hour, now.Minute);

            currentStatsFrame = new UserStatsFrame(now.Year, now.Month, slot);
        }

        public void AddStat(UserStatType type, int addAmount)
        {
            lock (statsLockObj)
            {
                HandleFrameTransition();

                currentStatsFrame.AddStat(type, addAmount);
                statsPending = true;
            }
        }

        /// <summary>
        /// If current slot has passed, moves the frame to the past stat frame list
        /// </summary>
        private void HandleFrameTransition()
        {
            DateTime now = DateTime.UtcNow;

            int year = now.Year;
            int month = now.Month;
            int slot = UserStatManager.CalculateSlotOffset(now.Day, now.Hour, now.Minute);

            // Any change in year, month or slot starts a new frame; the slot is computed from day,
            // hour and minute.
            if (currentStatsFrame.slot != slot || currentStatsFrame.month != month || currentStatsFrame.year != year)
            {
                // Only archive frames with stats
                if (currentStatsFrame.hasStats)
                    pastStatsFrameList.Add(currentStatsFrame);

                currentStatsFrame = new UserStatsFrame(year, month, slot);
            }
        }

        /// <summary>
        /// Writes statistics to the statistic file and archives the past stats frames
        /// </summary>
        public void WriteStats()
        {
            // Checked before taking the lock, as a fast path when nothing has been added.
            if (!statsPending)
                return;

            lock (statsLockObj)
            {
                // Only archive frames with stats
                if (currentStatsFrame.hasStats)
                    pastStatsFrameList.Add(currentStatsFrame);

                // Write stats
                StatManager.WriteStats(pastStatsFrameList);

                // Ready for next stat collection frame
                pastStatsFrameList.Clear();
                // If StatManager.WriteStats throws, the list is not cleared and the flag stays
                // set, so the same frames are written again on the next call.
                statsPending = false;
            }
        }
        #endregion

        #region Static
        /// <summary>
        /// Matches the instance GetHashKey, because the constructor already trims name: " Sales "
        /// and "sales" both give "sales".
        /// </summary>
        public static string GetHashKey(string userName)
        {
            return userName.Trim().ToLowerInvariant();
        }
        #endregion
    }
}

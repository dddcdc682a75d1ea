/*
 * Holds a list of trimmed, lower-cased strings and answers exact membership questions about them.
 * Set replaces the whole list and rebuilds a hashtable under that table's lock, and IsBlackListed
 * reads it under the same lock.
 */
namespace EvbeDex.ZallaLio.MailStore
{
    using System;
    using System.Collections;
    using EvbeDex.Common;
    public class BlackList
    {
        private string[] items = new string[0];
        private Hashtable itemsHT = new Hashtable();
        public string[] Items { get { return (string[])items.Clone(); } }

        public BlackList()
        {
            
        }

        public BlackList(string[] items)
        {
            Set(items);
        }

        public void Set(string[] items)
        {
            int i;
            for (i = 0; i < items.Length; i++)
            {
                // This writes into the caller's array, so their entries change too; for example, "
                // Spam@X " becomes "spam@x".
                items[i] = items[i].Trim().ToLowerInvariant();
            }
            this.items = (string[])items.Clone();
            lock (itemsHT.SyncRoot)
            {
                itemsHT.Clear();
                foreach (string item in this.items)
                    if (!itemsHT.Contains(item))
                        itemsHT.Add(item, 0);
            }
        }

        /// <summary>
        /// The test item is not normalized, so "Spam@X" is not found even when "spam@x" is listed.
        /// </summary>
        public bool IsBlackListed(string testItem)
        {
            lock (itemsHT.SyncRoot)
                return itemsHT.Contains(testItem);
        }
    }
}

/*
 * Holds one shared item's owner, names, share type and subscription flag, and derives a lookup key
 * from owner and original name.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore.Sharing
{
    public class ShareConnector
    {
        public string OwnerUsername;
        public string ItemFriendlyName;
        public string ItemOriginalName;
        public ShareType Type;
        public bool Subscribed = true;

        public string Key
        {
            get
            {
                return BuildKey(this.OwnerUsername, this.ItemOriginalName);
            }
        }

        /// <summary>
        /// Owner "Owner" and item "Inbox" give the key "owner\inbox".
        /// </summary>
        public static string BuildKey(string ownerUsername, string itemName)
        {
            return string.Format("{0}\\{1}", ownerUsername, itemName).ToLowerInvariant();
        }
    }
}

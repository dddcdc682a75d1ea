namespace EvbeDex.ZallaLio.MailStore
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Describes a collection of POP accounts
    /// </summary>
    public class PopAccountCollection
    {
        /// <summary>
        /// The list of POP accounts
        /// </summary>
        private List<PopAccount> popAccountList = new List<PopAccount>();

        /// <summary>
        /// Locking object for the POP account list 
        /// </summary>
        private object popAccountListLockObj = new object();

        /// <summary>
        /// Gets the list of all POP accounts
        /// </summary>
        public PopAccount[] PopAccounts
        {
            // Each call takes a fresh snapshot under the lock, so callers can enumerate it while
            // other threads add or remove accounts.
            get
            {
                PopAccount[] result = new PopAccount[0];
                lock (popAccountListLockObj)
                {
                    result = popAccountList.ToArray();
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the count of the POP account list 
        /// </summary>
        public int Count
        {
            // Read without the lock, so the value can be stale by the time the caller uses it.
            get { return popAccountList.Count; }
        }
        
        /// <summary>
        /// Gets the specified POP account 
        /// </summary>
        /// <param name="guid">The GUID of the POP account to retrieve</param>
        /// <returns>The POP account if found, null otherwise</returns>
        public PopAccount GetPopAccount(string guid)
        {
            // Lookup ignores case and surrounding whitespace on both sides, so " ABC " matches
            // "abc". A null guid throws before the lock is taken.
            string normalizedGuid = guid.Trim().ToLowerInvariant();
            lock (popAccountListLockObj)
            {
                // The scan runs from the end, so if two accounts share a normalized GUID, the most
                // recently added one wins.
                for (int index = popAccountList.Count - 1; index >= 0; index--)
                {
                    if (normalizedGuid == popAccountList[index].guid.Trim().ToLowerInvariant())
                    {
                        return popAccountList[index];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Add the specified POP account.  GUID must be set.
        /// </summary>
        /// <param name="popAccount">The POP account to add</param>
        public void AddPopAccount(PopAccount popAccount)
        {
            lock (popAccountListLockObj)
            {
                // An empty GUID is replaced with 32 hex digits and no dashes. A non-empty GUID is
                // kept as given, and nothing checks it for duplicates.
                if (popAccount.guid.Length == 0)
                {
                    popAccount.guid = System.Guid.NewGuid().ToString().Replace("-", "");
                }

                popAccountList.Add(popAccount);
            }
        }
        
        /// <summary>
        /// Updates the specified POP account
        /// </summary>
        /// <param name="popAccount">The POP account to update</param>
        public void UpdatePopAccount(PopAccount popAccount)
        {
            // Matching uses the same normalization as the lookup. If no account matches, the call
            // does nothing and does not add the account.
            string normalizedGuid = popAccount.guid.Trim().ToLowerInvariant();
            lock (popAccountListLockObj)
            {
                for (int index = popAccountList.Count - 1; index >= 0; index--)
                {
                    if (normalizedGuid == popAccountList[index].guid.Trim().ToLowerInvariant())
                    {
                        // The stored instance is swapped for the caller's object, so references to
                        // the old instance are no longer part of the collection.
                        popAccountList[index] = popAccount;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Removes the specified POP account
        /// </summary>
        /// <param name="guid">The GUId of the POP account to remove</param>
        public void RemovePopAccount(string guid)
        {
            string normalizedGuid = guid.Trim().ToLowerInvariant();
            lock (popAccountListLockObj)
            {
                for (int index = popAccountList.Count - 1; index >= 0; index--)
                {
                    if (normalizedGuid == popAccountList[index].guid.Trim().ToLowerInvariant())
                    {
                        // Only the last matching entry is removed, and an unknown GUID is ignored.
                        popAccountList.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Saves this POP account collection to XML
        /// </summary>
        /// <param name="xmlWriter">XmlTextWriter to write to</param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("PopRetrieval");

            // This iterates the snapshot from PopAccounts, so the lock is not held while writing
            // XML.
            foreach (PopAccount account in this.PopAccounts)
            {
                account.SaveToXml(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads a POP account collection from XML
        /// </summary>
        /// <param name="xmlReader">XmlTextReader to read from</param>
        /// <returns>POP account collection object</returns>
        public static PopAccountCollection LoadFromXml(XmlTextReader xmlReader)
        {
            PopAccountCollection popAccountCollection = new PopAccountCollection();

            // Reading stops at the closing PopRetrieval tag, matched without regard to case,
            // leaving the reader just after it. Elements other than PopAccount are skipped.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "popretrieval")
                {
                    break;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string xmlElement = xmlReader.Name.ToLowerInvariant();
                    if (xmlElement == "popaccount")
                    {
                        // Each account goes through AddPopAccount, so an account read without a
                        // GUID gets a new one here.
                        popAccountCollection.AddPopAccount(PopAccount.LoadFromXml(xmlReader));
                    }
                }
            }

            return popAccountCollection;
        }
    }
}

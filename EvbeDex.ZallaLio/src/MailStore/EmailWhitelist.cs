namespace EvbeDex.ZallaLio.MailStore
{
    using System;
    using System.Collections;

    /// <summary>
    /// Object that stores a whitelist of email addresses and/or domains that are valid and don't need additional screening applied
    /// </summary>
    public class EmailWhitelist
    {
        private string[] emailAddresses = new string[0];
        private string[] domains = new string[0];
        private object whitelistLockObj = new object();

        /// <summary>
        /// Gets the domains in this whitelist
        /// </summary>
        public string[] Domains
        {
            get
            {
                string[] result;
                lock (whitelistLockObj)
                {
                    result = (string[]) domains.Clone();
                }

                return result;
            }
        }

        /// <summary>
        /// Adds the email address to the whitelist
        /// </summary>
        /// <param name="address">The email address to whitelist</param>
        public void AddAddress(string address)
        {
            // The array is copied and replaced without taking the lock, so a call running
            // alongside SetList or another AddAddress can lose entries. The address is stored
            // trimmed and lower-cased like the entries from SetList.
            string[] newList = new string[emailAddresses.Length + 1];
            Array.Copy(emailAddresses, newList, emailAddresses.Length);
            newList[emailAddresses.Length] = address.Trim().ToLowerInvariant();
            emailAddresses = newList;
        }

        /// <summary>
        /// Gets the email addresses in this whitelist
        /// </summary>
        public string[] EmailAddresses
        {
            get
            {
                string[] result;
                lock (whitelistLockObj)
                {
                    result = (string[]) emailAddresses.Clone();
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the list of entries on this whitelist
        /// </summary>
        public string[] Addresses
        {
            get
            {
                ArrayList values = new ArrayList();

                lock (whitelistLockObj)
                {
                    for (int index = 0; index < emailAddresses.Length; index++)
                    {
                        values.Add(emailAddresses[index]);
                    }

                    for (int index = 0; index < domains.Length; index++)
                    {
                        values.Add(domains[index]);
                    }
                }

                // Email addresses come first, then domains, in the order they were stored.
                return (string[]) values.ToArray(typeof (string));
            }
        }

        /// <summary>
        /// Evaluates if an address is on the whitelist
        /// </summary>
        /// <param name="address">The address to check</param>
        /// <returns>True if the address is on the whitelist, False otherwise</returns>
        public bool IsWhitelisted(string address)
        {
            // Matching uses the same trim and lower-casing as SetList, so entries stored that way
            // compare equal. A null address throws.
            address = address.Trim().ToLowerInvariant();
            if (address.Length == 0)
            {
                return false;
            }

            string[] addressParts = address.Split('@');
            // With no "@", the whole input counts as the domain. With more than one, only the part
            // between the first and second "@" is used; for example, "a@b@c" gives "b".
            string domain = (addressParts.Length == 1) ? addressParts[0] : addressParts[1];
            lock (whitelistLockObj)
            {
                for (int index = 0; index < emailAddresses.Length; index++)
                {
                    // An address entry also matches the extracted domain, so a bare domain added
                    // through AddAddress still whitelists that whole domain.
                    if (emailAddresses[index] == address || emailAddresses[index] == domain)
                    {
                        return true;
                    }
                }

                for (int index = 0; index < domains.Length; index++)
                {
                    if (domains[index] == domain)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the lists of entries on this whitelist
        /// </summary>
        /// <param name="addresses">The list of entries to add to the whitelist</param>
        public void SetList(string[] addresses)
        {
            ArrayList addressList = new ArrayList();
            ArrayList domainList = new ArrayList();

            // Normalize everything first, but don't lock just yet
            for (int index = 0; index < addresses.Length; index++)
            {
                // The normalized values are written back into the caller's array.
                addresses[index] = addresses[index].Trim().ToLowerInvariant();
                if (addresses[index].Length == 0)
                {
                    // One blank entry aborts the whole call and leaves the current lists
                    // unchanged. Entries already normalized in the caller's array stay modified.
                    return; // Don't allow empty additions
                }

                if (IsFullAddress(addresses[index]))
                {
                    addressList.Add(addresses[index]);
                }
                else
                {
                    domainList.Add(addresses[index]);
                }
            }

            string[] newEmailAddresses = (string[]) addressList.ToArray(typeof (string));
            string[] newDomains = (string[]) domainList.ToArray(typeof (string));

            // Now lock and set the value
            lock (whitelistLockObj)
            {
                emailAddresses = newEmailAddresses;
                domains = newDomains;
            }
        }

        /// <summary>
        /// Evaluates if the specified address is a full email address (ex, user@example.com instead of just example.com)
        /// </summary>
        /// <param name="address">The address to evaluate</param>
        /// <returns>True if a full email address, False if just a domain</returns>
        private bool IsFullAddress(string address)
        {
            // Any "@" anywhere counts as a full address, so "@example.com" is stored as an
            // address, not a domain.
            return (address.IndexOf("@") != -1);
        }
    }
}

/*
 * Tracks, per user, how many pop retrieval accounts are open, along with a running total per
 * domain; one lock guards all three collections. UpdateCache is the only writer. It adds, updates
 * or removes a user keyed by the trimmed lowercase address, then shifts the domain total by the
 * new count minus the old one. The dictionary and the list share the same item objects, so a count
 * changed through one is seen through the other. WriteToFile saves the list as a count followed by
 * records, and LoadFromFile replays each record through UpdateCache.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
  /// <summary>
  /// Cache for pop users
  /// </summary>
  public class PopRetrievalUserCache
  {
    /// <summary>
    /// Keyed by the trimmed lowercase full address; holds the same item instances as popUsersList.
    /// </summary>
    private Dictionary<string, PopRetrievalUserCacheItem> popUsersDict = new Dictionary<string, PopRetrievalUserCacheItem>();
    /// <summary>
    /// Kept in insertion order; PopUsers and WriteToFile read from it.
    /// </summary>
    private List<PopRetrievalUserCacheItem> popUsersList = new List<PopRetrievalUserCacheItem>();
    private object cacheLockObj = new object();
    /// <summary>
    /// Running sum of counts per domain; entries are never removed, so a domain can stay in it at
    /// zero.
    /// </summary>
    private Dictionary<string, int> domainCountDict = new Dictionary<string, int>();

    /// <summary>
    /// List of pop users
    /// </summary>
    public PopRetrievalUserCacheItem[] PopUsers
    {
      get
      {
        PopRetrievalUserCacheItem[] items = new PopRetrievalUserCacheItem[0];

        lock (cacheLockObj)
        {
          // A snapshot array lets callers enumerate it without holding the lock.
          items = popUsersList.ToArray();
        }

        return items;
      }
    }

    /// <summary>
    /// Retrieves the number of accounts checking pop for a given domain
    /// </summary>
    /// <param name="domainName">Domain name</param>
    /// <returns>Number of pop users for the given domain</returns>
    public int GetDomainPopRetrievalCount(string domainName)
    {
      // Normalized like UpdateCache's input so the lookup matches; an unknown domain gives 0.
      domainName = domainName.Trim().ToLowerInvariant();
      int retVal = 0;

      lock (cacheLockObj)
      {
        if (domainCountDict.ContainsKey(domainName))
          retVal = domainCountDict[domainName];
      }

      return retVal;
    }

    /// <summary>
    /// Update the cache regarding a user's pop account
    /// </summary>
    /// <param name="emailAddress">Email address of the user to update in the cache</param>
    /// <param name="count">How many accounts the user will have open</param>
    public void UpdateCache(string emailAddress, int count)
    {
      emailAddress = emailAddress.Trim().ToLowerInvariant();
      // The list is searched by these split parts, while the dictionary uses the whole address.
      string domainName = EvbeDex.Common.Parser.StripDomain(emailAddress);
      string userName = EvbeDex.Common.Parser.StripUserName(emailAddress);

      int oldCount = 0;
      lock(cacheLockObj)
      {
        // if user no longer uses pop at all
        if (count == 0)
        {
          // remove from dictionary
          if (popUsersDict.ContainsKey(emailAddress))
          {
            popUsersDict.Remove(emailAddress);
          }

          // remove from list of users
          for (int i = 0; i < popUsersList.Count; i++)
          {
            // Only the first matching entry is removed, and its count becomes oldCount so the
            // domain total drops by it.
            if (popUsersList[i].domainName == domainName && popUsersList[i].userName == userName)
            {
              oldCount = popUsersList[i].count;
              popUsersList.RemoveAt(i);
              break;
            }
          }
        }

        // otherwise if the user was in the cache
        else if (popUsersDict.ContainsKey(emailAddress))
        {
          // update new count
          PopRetrievalUserCacheItem item = popUsersDict[emailAddress];
          // The item is the same object held in the list, so changing its count here also updates
          // the list entry.
          oldCount = item.count;
          item.count = count;
        }

        // otherwise, create an entry in the cache
        else
        {
          // A new user has an oldCount of 0, so the domain total rises by the full count.
          PopRetrievalUserCacheItem item = new PopRetrievalUserCacheItem(userName, domainName, count);
          popUsersDict[emailAddress] = item;
          popUsersList.Add(item);
        }

        // update the count in the domain dictionary
        int domainCount = 0;
        if (domainCountDict.ContainsKey(domainName))
        {
          domainCount = domainCountDict[domainName];
        }
        // A domain total of 5 with a user going from 2 to 3 gives 5 + 3 - 2 = 6; removing a user
        // with count 0 subtracts that user's old count.
        domainCountDict[domainName] = domainCount + count - oldCount;
      }
    }

    /// <summary>
    /// Write the pop cache to a file
    /// </summary>
    /// <param name="filePath">File to which to write the pop cache</param>
    public void WriteToFile(string filePath)
    {
      lock (cacheLockObj)
      {
        // PopUsers takes the same lock again, which is allowed because Monitor locks are reentrant
        // on the same thread.
        PopRetrievalUserCacheItem[] items = this.PopUsers;

        // File.OpenWrite writes from the start of an existing file without truncating it;
        // LoadFromFile reads only as many records as the leading count says.
        using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(filePath)))
        {
          // Layout: an Int32 record count, then per user a length-prefixed domain string, a user
          // string and an Int32 count, in the order LoadFromFile reads them.
          writer.Write(items.Length);
          foreach (PopRetrievalUserCacheItem item in items)
          {
            writer.Write(item.domainName);
            writer.Write(item.userName);
            writer.Write(item.count);
          }
        }
      }
    }

    /// <summary>
    /// Create a pop cache from a previously created file
    /// </summary>
    /// <param name="filePath">File from which to read the pop cache</param>
    /// <returns>A pop cache built from the file</returns>
    public static PopRetrievalUserCache LoadFromFile(string filePath)
    {
      PopRetrievalUserCache cache = new PopRetrievalUserCache();

      // A missing file yields an empty cache.
      if (!File.Exists(filePath))
        return cache;

      using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
      {
        int numUsers = reader.ReadInt32();

        for (int i = 0; i < numUsers; i++)
        {
          string domainName = reader.ReadString();
          string userName = reader.ReadString();
          int userCount = reader.ReadInt32();

          // Rebuilding the address lets UpdateCache recompute the keys and domain totals; a saved
          // count of 0 adds nothing.
          string emailAddress = string.Format("{0}@{1}", userName, domainName);
          cache.UpdateCache(emailAddress, userCount);
        }
      }

      return cache;
    }
  }
}

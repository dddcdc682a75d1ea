using System;
using System.Collections.Generic;
using System.Net;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
	/// <summary>
	/// This is a class to manage asyncronous spam checking and caching
	/// </summary>
	public class AsyncSpamChecker
	{
		/// <summary>
		/// Keyed by the exact lookup string, using the default comparer, which is ordinal and
		/// case-sensitive.
		/// </summary>
		public static Dictionary<string, CachedLookup> LookupCache = new Dictionary<string, CachedLookup>();

		public static object lookupLockObject = new object();

		/// <summary>
		/// This is a list of spam checking objects that are awaiting a response
		/// </summary>
		public static List<AsyncSpamCheck> checkList = new List<AsyncSpamCheck>();

		public static DateTime CleanUpTime = DateTime.MinValue;

		/// <summary>
		/// Use this to start a new spam check.
		/// </summary>
		/// <param name="spamCheck">The spam check to start</param>
		public static void Queue(AsyncSpamCheck spamCheck)
		{
			// The first sweep waits 30 minutes after the first queued check. Later sweeps run
			// every 10 minutes.
			if (CleanUpTime == DateTime.MinValue)
				CleanUpTime = DateTime.UtcNow.AddMinutes(30);

			spamCheck.Start();

			if (DateTime.UtcNow > CleanUpTime)
			{
				lock (lookupLockObject)
				{
					// Checked again under the lock so that only one thread sweeps per period.
					if (DateTime.UtcNow > CleanUpTime)
					{
						CleanUpTime = DateTime.UtcNow.AddMinutes(10);

						// remove cached lookups older than 10 minutes or hit only once
						DateTime d = DateTime.UtcNow.AddMinutes(-10);

						// Keys are copied first because removing from a Dictionary while
						// enumerating it throws.
						List<string> list = new List<string>(LookupCache.Keys);
						foreach (string key in list)
						{
							CachedLookup value = LookupCache[key];
							// Example: for a sweep at time T, an entry first hit at T minus 11
							// minutes goes regardless of hits. One first hit at T minus 5 minutes
							// goes only if it was never read back, meaning hits is still 1.
							if (value.hits == 1 || d > value.firstHit)
								LookupCache.Remove(key);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets a cached host entry 
		/// </summary>
		/// <param name="lookup"></param>
		/// <param name="entry"></param>
		/// <returns></returns>
		public static bool GetHostEntry(string lookup, out IPHostEntry entry)
		{
			entry = null;
			CachedLookup c;
			lock (lookupLockObject)
			{
				if (LookupCache.TryGetValue(lookup, out c))
				{
					TimeSpan age = DateTime.UtcNow.Subtract(c.firstHit);
					// An expired entry is reported as a miss but stays cached until a sweep removes it
					// or AddHostEntry replaces it.
					if (age.TotalMinutes > 10)
					{
						// cache expired
						return false;
					}
					else
					{
						c.hits++;
						entry = c.result;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Adds host lookup result to our cache
		/// </summary>
		/// <param name="lookup"></param>
		/// <param name="result"></param>
		public static void AddHostEntry(string lookup, IPHostEntry result)
		{
			CachedLookup c = new CachedLookup();
			c.lookupItem = lookup;
			c.result = result;
			// Starts at 1, so an entry never read back through GetHostEntry is dropped by the next
			// sweep.
			c.hits = 1;
			c.firstHit = DateTime.UtcNow;

			lock (lookupLockObject)
			{
				LookupCache[lookup] = c;
			}
		}
	}
}

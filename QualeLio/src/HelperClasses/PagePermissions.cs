/*
 * Maps request paths to lists of role names read from a pipe-separated text file under App_Data.
 * PermissionHash parses the file into a dictionary and keeps it in the ASP.NET cache with a file
 * dependency, so editing the file evicts the entry and the next read reloads it. GetRolesForPage
 * strips the application path and tries an exact key. It then falls back to the longest key that
 * prefixes the URL, and stores that answer under the URL so later calls hit it directly.
 * cacheLocker serialises both loading and every read or write of the shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using EvbeDex.Common;

namespace QualeLio.HelperClasses
{
	public class PagePermissions
	{
		private static string cacheKey = "{6CDFC525-2325-40a3-90D6-99572182D814}";
		private static object cacheLocker = new object();

		private static string Filename
		{
			get
			{
				return EvbeDex.Web.WebPath.PhysicalAppPath + @"App_Data/PagePermissions.txt";
			}
		}

		private static Dictionary<string, string[]> PermissionHash
		{
			get
			{
				if (HttpContext.Current.Cache[cacheKey] as Dictionary<string, string[]> != null)
					return (Dictionary<string, string[]>)HttpContext.Current.Cache[cacheKey];

				// Double-checked locking: the check outside the lock avoids contention, and the
				// check inside stops two threads that both missed from each loading and inserting
				// the file.
				lock (cacheLocker)
				{
					Dictionary<string, string[]> hash;
					// second check for double locking
					if (HttpContext.Current.Cache[cacheKey] as Dictionary<string, string[]> != null)
						return (Dictionary<string, string[]>)HttpContext.Current.Cache[cacheKey];
					// Otherwise load
					hash = LoadPermissionHash(Filename);
					// Cache the hash
					HttpContext.Current.Cache.Insert(cacheKey, hash, new System.Web.Caching.CacheDependency(PagePermissions.Filename));
					return hash;
				}
			}
		}

		private static Dictionary<string, string[]> LoadPermissionHash(string filename)
		{
			Dictionary<string, string[]> hash = new Dictionary<string, string[]>();
			string noSpace;
			string[] parts;
			foreach (string s in File.ReadAllLines(filename))
			{
				// Every space and tab is removed, not only the outer ones. For example, "/admin/ |
				// Admin, Sales" becomes key "/admin/" with roles "Admin" and "Sales". Lines
				// without exactly one "|" are skipped, and a later duplicate key overwrites an
				// earlier one.
				noSpace = s.Replace(" ", "").Replace("\t", "").Trim();
				if (noSpace.Length > 0 && !noSpace.StartsWith("--"))
				{
					parts = noSpace.Split('|');
					if (parts.Length == 2)
					{
						hash[parts[0].ToLowerInvariant()] = parts[1].Split(',');
					}
				}
			}
			return hash;
		}

		public static string[] GetRolesForPage(HttpContext context)
		{		
			Dictionary<string, string[]> hash = PermissionHash;
			string url = context.Request.Url.AbsolutePath;
			string appPath = EvbeDex.Web.WebPath.VirtualAppPath;
				
			// Strip the virtual application path from the front of the URL
			if (url.Length > appPath.Length)
			{
				url = url.Substring(appPath.Length);
			}

			// Check direct link case
			url = url.ToLowerInvariant();
			string[] roles;
			bool found;
			lock (cacheLocker)
			{
				found = hash.TryGetValue(url, out roles);
			}
			if (found)
			{
				return roles;
			}
			else
			{
				lock (cacheLocker)
				{
					// Check directory listings with longest match wins
					var longestKey = "";
					foreach (string k in hash.Keys)
					{
						if (k.Length > longestKey.Length && url.StartsWith(k))
							longestKey = k;
					}
					// cache the longest match
					hash.TryGetValue(longestKey, out roles);
					// Cache so next pass we get direct matches at top of method
					hash[url] = roles;
					return roles;
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml.XPath;
using EvbeDex.Web;

namespace QualeLio.HelperClasses
{
    public class MasterPageMappings
    {
        private static string cacheKey = "{B8242DD9-9340-4a8c-8513-FA212FD67325}";
        private static object cacheLocker = new object();
        
        private static string Filename
        {
            get { return WebPath.PhysicalAppPath + "App_Data/MasterPageList.txt"; }
        }

        /// <summary>
        /// Double-checked lookup: the lock makes sure only one request reads the file. The cache
        /// entry is dropped when MasterPageList.txt changes.
        /// </summary>
        private static Dictionary<string, string> MasterPageHash
        {
            get
            {
                var mpHash = HttpContext.Current.Cache[cacheKey] as Dictionary<string, string>;
                if (mpHash != null)
                    return mpHash;

                lock (cacheLocker)
                {
                    mpHash = HttpContext.Current.Cache[cacheKey] as Dictionary<string, string>;
                    if (mpHash != null)
                        return mpHash;

                    mpHash = LoadMasterPageHash(Filename);
                    HttpContext.Current.Cache.Insert(cacheKey, mpHash, new CacheDependency(Filename));

                    return mpHash;
                }
            }
        }

        private static Dictionary<string,string> LoadMasterPageHash(string filename)
        {
            var mpHash = new Dictionary<string, string>();
            foreach (var ln in File.ReadAllLines(filename))
            {
                // All spaces and tabs are removed, so keys and values cannot contain whitespace.
                // Lines starting with "--" are comments, and lines without exactly one '|' are
                // ignored. A repeated key keeps its last value.
                var line = ln.Replace(" ", "").Replace("\t", "").Trim();
                if (line.Length > 0 && !line.StartsWith("--"))
                {
                    var data = line.Split('|');
                    if (data.Length == 2)
                        mpHash[data[0].ToLowerInvariant()] = data[1] + ".master";
                }
            }

            return mpHash;
        }

        /// <summary>
        /// Gets the master page that should be used for a particular location
        /// </summary>
        /// <returns>The master page to use for the current request</returns>
        public static string GetMasterPage(HttpContext context)
        {
            var mas = MasterPageHash;
            
            string uriString = context.Request.Url.AbsolutePath;
            var appPath = WebPath.VirtualAppPath;
            // The path is made relative to the application. A path no longer than the app path is
            // kept as it is.
            if (uriString.Length > appPath.Length)
                uriString = uriString.Substring(appPath.Length);
            uriString = uriString.ToLowerInvariant();

            string mp = "";
            lock (cacheLocker)
            {
                if (mas.TryGetValue(uriString, out mp))
                    return mp;
            }

            // The longest key that prefixes the path wins. The result, even an empty one, is
            // stored under the exact path so the next lookup is a direct hit. Reads and writes go
            // under the lock because the cached dictionary is shared between requests.
            lock (cacheLocker)
            {
                var mapping = "";
                foreach (var key in mas.Keys)
                {
                    if (key.Length > mapping.Length && uriString.StartsWith(key))
                        mapping = key;
                }

                // When no key matches, mapping stays empty, so the result comes from an
                // empty-string entry if one exists and is null otherwise.
                mas.TryGetValue(mapping, out mp);
                mas[uriString] = mp;

                return mp;
            }
        }
    }
}

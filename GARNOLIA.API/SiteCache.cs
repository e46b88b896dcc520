/*
 * Wraps the ASP.NET application cache with a file-based reset. Every entry stored by SetToCache
 * depends on one marker file, and ResetAllCache rewrites that file, which makes the cache drop all
 * those entries at once. Entries also expire after going unread for their cacheTime. Outside an
 * HTTP request, reads report a miss and writes do nothing.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Caching;

namespace GARNOLIA.API
{
    public class SiteCache
    {
        public static bool TryGetFromCache<T>(string key, out T obj)
        {
            if (HttpContext.Current != null)
            {
                // A stored value of another type counts as a miss, so using one key with different
                // T returns false rather than raising a cast error.
                if (HttpContext.Current.Cache[key] != null
                    && HttpContext.Current.Cache[key] is T)
                {
                    obj = (T)HttpContext.Current.Cache[key];
                    return true;
                }
            }
            obj = default(T);
            return false;
        }

        public static void SetToCache<T>(string key, T obj, TimeSpan cacheTime)
        {
            if (HttpContext.Current != null)
            {
                CacheDependency dependency = GetCacheDependency();
                // Only sliding expiration applies: the entry stays until it goes unread for
                // cacheTime or the marker file changes.
                HttpContext.Current.Cache.Insert(key, obj, dependency, Cache.NoAbsoluteExpiration,
                    cacheTime, CacheItemPriority.Normal, null);
            }
        }

        public static void ResetAllCache()
        {
            string cacheFile = GetCacheFile();
            // The text written does not matter; changing the file is what invalidates the
            // dependent entries.
            File.WriteAllText(cacheFile, DateTime.Now.ToString());
        }

        private static CacheDependency GetCacheDependency()
        {
            string cacheFile = GetCacheFile();
            return new CacheDependency(cacheFile);
        }

        private static string GetCacheFile()
        {
            if (HttpContext.Current != null)
            {
                string cacheFile = string.Format(@"/Cache/{0}", "CacheFile.txt");
                cacheFile = HttpContext.Current.Server.MapPath(cacheFile);
                if (FilesUtilites.CheckDirForFile(cacheFile))
                {
                    if (!File.Exists(cacheFile))
                    {
                        File.WriteAllText(cacheFile, DateTime.Now.ToString());
                    }
                    return cacheFile;
                }
            }
            // With no request context, or when the directory check fails, a bare file name is
            // returned instead of a mapped path.
            return "CacheFile.txt";
        }
    }

}

/*
 * Loads master page data by name through the site cache, using a double-checked lock so that one
 * thread at a time fills a missing entry. On a miss, it asks MasterPages to create the page if
 * needed and then reads it. If that throws or reports false, an empty MasterPageData is cached in
 * its place, just like a loaded page. The name is used as the cache key, and
 * ResetMasterPageContentToCache removes the entry under that name from the current HttpContext
 * cache.
 */
using System;
using System.Collections.Generic;
using GARNOLIA.DataBase;
using System.Web;
using System.Linq;

namespace GARNOLIA.API
{
    public class MasterPageContent
    {
        /// <summary>
        /// A single lock serves every name, so loads of different pages wait on each other.
        /// </summary>
        private static Object _lock = new Object();

        public static MasterPageData GetMasterPageContent(string name)
        {
            MasterPageData data;
            var key = name;
            if (!TryGetMasterPageContentFromCache(out data, key))
            {
                lock (_lock)
                {
                    // Checked again inside the lock, because another thread may have filled the
                    // entry while this one waited.
                    if (!TryGetMasterPageContentFromCache(out data, key))
                    {
                        if (!TryGetMasterPageContentFromDataBase(out data, name))
                        {
                            data = new MasterPageData();
                        }
                        SetMasterPageContentToCache(data, key);
                    }
                }
            }
            return data;
        }

        public static void ResetMasterPageContentToCache(string name)
        {
            if ((HttpContext.Current != null) && (HttpContext.Current.Cache != null))
            {
                HttpContext.Current.Cache.Remove(name);
            }
        }

        private static bool TryGetMasterPageContentFromCache(out MasterPageData data, string cacheKey)
        {
            return SiteCache.TryGetFromCache(cacheKey, out data);
        }

        private static bool SetMasterPageContentToCache(MasterPageData data, string cacheKey)
        {
            SiteCache.SetToCache(cacheKey, data, GARNOLIAAPIConsts.MASTER_PAGE_CACHE_SPAN);
            return true;
        }

        private static bool TryGetMasterPageContentFromDataBase(out MasterPageData data, string name)
        {
            try
            {
                if (MasterPages.CreateIfNotExists(name))
                {
                    data = MasterPages.Get(name);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, and the method falls through to return false
                // with null data.
                Log.Error(string.Format("No load master page '{0}' from data base.",name), ex);
            }
            data = null;
            return false;
        }
    }
}

/*
 * Static access to site pages, stored as PageData items in the system data library. Every call
 * goes through SQLinq queries over live items. Lookups by static name, id or URL throw when
 * nothing matches. Delete marks pages deleted, and Restore or Clear work on those rows afterwards.
 */
using GARNOLIA.DataBase;
using SQLinq;
using System;
using System.Linq;

namespace GARNOLIA.API
{
    public class Pages
    {
        /// <summary>
        /// Filled from Modules on first use and kept afterwards; a later change to
        /// Modules.ConnectionString does not replace this reference.
        /// </summary>
        static IDataLibraryAccess _CurrentDatabase;
        public static IDataLibraryAccess CurrentDatabase
        {
            get
            {
                if (_CurrentDatabase == null)
                {
                    _CurrentDatabase = Modules.SystemDataLibrary;
                }

                return _CurrentDatabase;
            }
        }

        public static void CheckTable()
        {
            CurrentDatabase.DataAdapter.Lists.CheckList<PageData>();
        }

        public static PageData[] GetAll()
        {
            return GetByQuery(new SQLinq<PageData>());
        }

        public static PageData[] GetAll(string rootFolder)
        {
            // Matches Folder exactly, so pages at the top level are found only with the exact
            // stored folder value.
            return GetByQuery(new SQLinq<PageData>().Where(x => x.Folder == rootFolder));
        }

        public static PageData Get(string staticName)
        {
            // When several pages share the name, the first returned is used.
            var pages = GetByQuery(new SQLinq<PageData>().Where(x => x.StaticName == staticName));
            if (pages.Length > 0)
            {
                return pages[0];
            }
            throw new Exception(string.Format(GARNOLIAAPIConsts.PAGE_NOT_FOUND_PATTERN, staticName));
        }

        public static PageData Get(long id)
        {
            var pages = GetByQuery(new SQLinq<PageData>().Where(x => x.Id == id));
            if (pages.Length > 0)
            {
                return pages[0];
            }
            throw new Exception(string.Format(GARNOLIAAPIConsts.PAGE_NOT_FOUND_PATTERN, id));
        }

        /// <summary>
        /// Страница, ссылка которой совпадает с url (ссылки сравниваются в виде SEO.GetTruePageUrl).
        /// </summary>
        public static PageData GetByUrl(string url)
        {
            // Loads all pages and compares in memory, after passing both sides through
            // SEO.GetTruePageUrl.
            string pageUrl = SEO.GetTruePageUrl(url);
            var page = GetAll().FirstOrDefault(x => SEO.GetTruePageUrl(x.URL) == pageUrl);
            if (page != null)
            {
                return page;
            }
            throw new Exception(string.Format(GARNOLIAAPIConsts.PAGE_NOT_FOUND_BY_URL_PATTERN, url));
        }

        public static PageData[] Get(GetListItemsData getData, string rootFolder)
        {
            // getData supplies the paging, and its TotalItemsCount is set to the full match count.
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<PageData>(new SQLinq<PageData>()
                .Where(x => x.Folder == rootFolder), getData);
            return items.Cast<PageData>().ToArray();
        }

        public static PageData[] GetFolders(string rootFolder)
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetFoldersInFolder<PageData>(rootFolder);
            return items.Cast<PageData>().ToArray();
        }

        public static PageData[] GetByQuery(SQLinq<PageData> query)
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<PageData>(query, null);
            return items.Cast<PageData>().ToArray();
        }

        public static bool IsAdminUrl(string url)
        {
            // Leading whitespace is ignored and case does not matter; null gives false.
            return url != null && url.TrimStart().StartsWith(GARNOLIAAPIConsts.ADMIN_START_URL, StringComparison.OrdinalIgnoreCase);
        }

        public static bool Contains(string staticName)
        {
            return CurrentDatabase.DataAdapter.AllData.Contains<PageData>(new SQLinq<PageData>()
                .Where(x => x.StaticName == staticName));
        }

        /// <summary>
        /// Есть ли другая страница (не staticName) с этой ссылкой.
        /// </summary>
        public static bool ContainsUrl(string staticName, string url)
        {
            // Compares the raw URL in the query, unlike GetByUrl, and skips the page with this
            // static name so a page does not conflict with itself.
            return GetByQuery(new SQLinq<PageData>().Where(x => x.URL == url)).Any(x => x.StaticName != staticName);
        }

        public static long Add(PageData pageData)
        {
            // Throws when a live page already has this static name.
            if (!Contains(pageData.StaticName))
            {
                return CurrentDatabase.DataAdapter.AllData.AddItem<PageData>(pageData);
            }
            throw new Exception(GARNOLIAAPIConsts.ITEM_ALREADY_ADDED);
        }

        public static void Update(PageData pageData)
        {
            CurrentDatabase.DataAdapter.AllData.UpdateItem<PageData>(pageData);
        }

        public static void Delete(long id)
        {
            CurrentDatabase.DataAdapter.AllData.DeleteItem(id);
        }

        public static void DeleteAll()
        {
            // Reads every live page first, then marks them all deleted in one query by their ids.
            CurrentDatabase.DataAdapter.AllData.DeleteItems(GetAll().Select(x => x.Id).ToArray());
        }

        public static DeletedListItemsData GetAllDeletedPages()
        {
            return CurrentDatabase.DataAdapter.AllData.GetDeletedItems<PageData>();
        }

        public static void Restore(long id)
        {
            CurrentDatabase.DataAdapter.AllData.RestoreListItem(id);
        }

        public static void Clear(long id)
        {
            CurrentDatabase.DataAdapter.AllData.ClearDeletedItem(id);
        }

        public static void ClearAll()
        {
            CurrentDatabase.DataAdapter.AllData.ClearDeletedItems<PageData>();
        }
    }
}

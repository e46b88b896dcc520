/*
 * Stores master pages as MasterPageData rows keyed by StaticName, through the lazily cached
 * CurrentDatabase. Contains checks by StaticName, and Add and CreateIfNotExists both rely on it to
 * keep names unique. Unlike the menu classes, Get(string) throws when no row matches. Update also
 * calls MasterPageContent.ResetMasterPageContentToCache with the page's StaticName. Deletion can
 * remove one id, a list of ids, or every row, by collecting all ids first.
 */
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.DataAdapter;
using SQLinq;
using SQLinq.Dialect;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace GARNOLIA.API
{
    public class MasterPages
    {
        static IDataLibraryAccess _CurrentDatabase;
        public static IDataLibraryAccess CurrentDatabase
        {
            get
            {
                // The first non-null Modules.SystemDataLibrary is cached and kept for later calls.
                if (_CurrentDatabase == null)
                {
                    _CurrentDatabase = Modules.SystemDataLibrary;
                }

                return _CurrentDatabase;
            }
        }
        public static void CheckTable()
        {
            CurrentDatabase.DataAdapter.Lists.CheckList<MasterPageData>();
        }

        public static MasterPageData[] GetAll()
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<MasterPageData>(new SQLinq<MasterPageData>(),null);
            return items.Cast<MasterPageData>().ToArray();
        }

        public static bool Contains(string staticName)
        {
            return CurrentDatabase.DataAdapter.AllData.Contains<MasterPageData>(new SQLinq<MasterPageData>()
                .Where(x => x.StaticName == staticName));
        }

        public static bool CreateIfNotExists(string staticName)
        {
            // Calls Contains here and then again inside Add. The first check keeps an existing
            // page from raising Add's "already added" exception.
            if (!Contains(staticName))
            {
                MasterPageData page = new MasterPageData()
                    {
                        StaticName = staticName
                    };
                Add(page);
            }
            // Returns true whether the page was created or already existed. A failure inside Add
            // surfaces as an exception, not as false.
            return true;
        }

        public static MasterPageData Get(string staticName)
        {
            var pages = CurrentDatabase.DataAdapter.AllData.GetItems<MasterPageData>(new SQLinq<MasterPageData>()
                .Where(x => x.StaticName == staticName),null);

            if (pages.Count > 0)
            {
                return pages[0];
            }
            // Throws instead of returning a default, so a missing StaticName stops the caller.
            throw new Exception(string.Format("Page '{0} not fount.", staticName));
        }

        public static MasterPageData[] Get(GetListItemsData getData)
        {
            // The query has no filter. Any narrowing or paging comes only from getData, which is
            // passed through to GetItems.
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<MasterPageData>(new SQLinq<MasterPageData>()
                , getData);
            return items.Cast<MasterPageData>().ToArray();
        }

        /// <summary>
        /// Runs a query built by the caller, with null as the second GetItems argument.
        /// </summary>
        public static MasterPageData[] GetByQuery(SQLinq<MasterPageData> query)
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<MasterPageData>(query,null);
            return items.Cast<MasterPageData>().ToArray();
        }
        public static long Add(MasterPageData pageData)
        {
            // Uniqueness is checked only on StaticName. Other fields of pageData play no part.
            if (!Contains(pageData.StaticName))
            {
                return CurrentDatabase.DataAdapter.AllData.AddItem<MasterPageData>(pageData);
            }
            else
            {
                throw new Exception("Item already added");
            }
        }
        public static void Update(MasterPageData pageData)
        {
            CurrentDatabase.DataAdapter.AllData.UpdateItem<MasterPageData>(pageData);
            // Runs after UpdateItem and uses the StaticName in pageData. If the update renamed the
            // page, this call is not given the previous name.
            MasterPageContent.ResetMasterPageContentToCache(pageData.StaticName);
        }
        public static void Delete(long id)
        {
            // Uses DeleteItem, not the DeleteAndClearItem call that the menu classes use.
            CurrentDatabase.DataAdapter.AllData.DeleteItem(id);
        }

        public static void Delete(long[] ids)
        {
            CurrentDatabase.DataAdapter.AllData.DeleteItems(ids);
        }

        public static void DeleteAll()
        {
            // Loads every row only to collect the ids. With no pages, Delete receives an empty
            // array.
            var pages = GetAll();
            Delete(pages.Select(x => x.Id).ToArray());
        }
    }
}

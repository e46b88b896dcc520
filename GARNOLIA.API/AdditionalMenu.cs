/*
 * Stores additional-menu entries as AdditionalMenuData rows in the system data library, and looks
 * them up by name and parent or by Id. Each public method reaches the store through the lazily
 * cached CurrentDatabase property. A menu entry is identified by the pair (ItemName, ParentItem).
 * Add refuses a pair that Contains already finds. The lookups return a freshly constructed
 * AdditionalMenuData instead of null when nothing matches. CheckTable is the only member that goes
 * through the adapter's Lists layer; all the others use AllData.
 */
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.DataAdapter;
using SQLinq;
using System;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Linq.Expressions;

namespace GARNOLIA.API
{
    public class AdditionalMenu
    {
        /// <summary>
        /// Stays null until CurrentDatabase is first read. It is shared by every static method of
        /// this class.
        /// </summary>
        static IDataLibraryAccess _CurrentDatabase;
        public static IDataLibraryAccess CurrentDatabase
        {
            get
            {
                // Modules.SystemDataLibrary is copied only while the cache is null. Once a
                // non-null value is cached, later changes to Modules.SystemDataLibrary are not
                // seen here. If the value read is null, it is read again on the next access.
                if (_CurrentDatabase == null)
                {
                    _CurrentDatabase = Modules.SystemDataLibrary;
                }

                return _CurrentDatabase;
            }
        }
        public static void CheckTable()
        {
            CurrentDatabase.DataAdapter.Lists.CheckList<AdditionalMenuData>();
        }

        public static AdditionalMenuData[] GetAll()
        {
            // Passing an empty SQLinq query with no Where clause selects every AdditionalMenuData
            // row. The second argument is passed as null.
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<AdditionalMenuData>(new SQLinq<AdditionalMenuData>(),null);
            return items.Cast<AdditionalMenuData>().ToArray();
        }

        /// <summary>
        /// Wraps the two values in a temporary AdditionalMenuData so the same (ItemName,
        /// ParentItem) check is used here and in Add.
        /// </summary>
        public static bool Contains(string item, float parentItem)
        {
            var itemData = new AdditionalMenuData()
            {
                ItemName = item,
                ParentItem = parentItem
            };
            return Contains(itemData);
        }

        public static bool Contains(AdditionalMenuData item)
        {
            // ParentItem is a float and is compared for exact equality. For example, parent 2
            // matches a stored 2.0 but not 2.5.
            return CurrentDatabase.DataAdapter.AllData.Contains<AdditionalMenuData>
                (new SQLinq<AdditionalMenuData>()
                .Where(x => x.ItemName == item.ItemName && x.ParentItem == item.ParentItem));
        }

        /// <summary>
        /// When several rows share the pair, the first row returned by the adapter is used.
        /// </summary>
        public static AdditionalMenuData Get(string item, float parentItem)
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<AdditionalMenuData>(new SQLinq<AdditionalMenuData>()
                .Where(x => x.ItemName == item && x.ParentItem == parentItem),null);

            if (items.Count > 0)
            {
                return items[0];
            }
            // A miss yields a new default instance, not null, so callers cannot tell a miss from a
            // real row by a null check.
            return new AdditionalMenuData();
        }
        public static string GetName(long id)
        {
            // Because Get(long) never returns null, an unknown id gives the ItemName of a
            // default-constructed AdditionalMenuData rather than throwing.
            return Get(id).ItemName;
        }

        public static AdditionalMenuData Get(long id)
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<AdditionalMenuData>(new SQLinq<AdditionalMenuData>()
                .Where(x => x.Id == id),null);

            if (items.Count > 0)
            {
                return items[0];
            }
            return new AdditionalMenuData();
        }
        public static long Add(AdditionalMenuData itemData)
        {
            // Duplicates are rejected by the Contains query on (ItemName, ParentItem). Other
            // fields are not compared. The returned long is whatever AddItem returns.
            if (!Contains(itemData))
            {
                return CurrentDatabase.DataAdapter.AllData.AddItem<AdditionalMenuData>(itemData);
            }
            else
            {
                throw new Exception("Item already added");
            }
        }
        public static void Update(AdditionalMenuData itemData)
        {
            // No duplicate check is made here, so an update can change ItemName or ParentItem to a
            // pair that another row already uses.
            CurrentDatabase.DataAdapter.AllData.UpdateItem<AdditionalMenuData>(itemData);
        }
        public static void Delete(long id)
        {
            // Deletes through DeleteAndClearItem. MasterPages.Delete uses DeleteItem instead.
            CurrentDatabase.DataAdapter.AllData.DeleteAndClearItem(id);
        }

    }
}

/*
 * Stores main-menu entries as MainMenuData rows in the system data library, with the same rules as
 * AdditionalMenu but for a different row type. An entry is keyed by the pair (ItemName,
 * ParentItem), and Add throws when that pair already exists. Lookups by pair or by Id return a new
 * default MainMenuData on a miss instead of null. All data calls go through the lazily cached
 * CurrentDatabase property.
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
    public class MainMenu
    {
        static IDataLibraryAccess _CurrentDatabase;

        public static IDataLibraryAccess CurrentDatabase
        {
            get
            {
                // The cache is filled from Modules.SystemDataLibrary only while it is null. After
                // a non-null value is cached, it is never replaced.
                if (_CurrentDatabase == null)
                {
                    _CurrentDatabase = Modules.SystemDataLibrary;
                }

                return _CurrentDatabase;
            }
        }

        public static void CheckTable()
        {
            CurrentDatabase.DataAdapter.Lists.CheckList<MainMenuData>();
        }

        public static MainMenuData[] GetAll()
        {
            // An unfiltered SQLinq query returns all MainMenuData rows. The second argument is
            // passed as null.
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<MainMenuData>(new SQLinq<MainMenuData>(),null);
            return items.Cast<MainMenuData>().ToArray();
        }

        public static bool Contains(string item, float parentItem)
        {
            // Builds a throwaway MainMenuData so that this overload and Add share one (ItemName,
            // ParentItem) check.
            var itemData = new MainMenuData()
            {
                ItemName = item,
                ParentItem = parentItem
            };
            return Contains(itemData);
        }

        public static bool Contains(MainMenuData item)
        {
            // The float ParentItem is matched exactly. For example, 3 matches a stored 3.0 but not
            // 3.01.
            return CurrentDatabase.DataAdapter.AllData.Contains<MainMenuData>(new SQLinq<MainMenuData>()
                .Where(x => x.ItemName == item.ItemName && x.ParentItem == item.ParentItem));
        }

        public static MainMenuData Get(string item, float parentItem)
        {
            // If several rows have the same pair, the first row from the adapter is returned.
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<MainMenuData>(new SQLinq<MainMenuData>()
                .Where(x => x.ItemName == item && x.ParentItem == parentItem),null);

            if (items.Count > 0)
            {
                return items[0];
            }
            // A miss returns an empty instance, not null, so a caller must look at its fields to
            // see that nothing was found.
            return new MainMenuData();
        }

        public static string GetName(long id)
        {
            // Never throws for an unknown id, because Get(long) falls back to a default
            // MainMenuData.
            return Get(id).ItemName;

        }

        public static MainMenuData Get(long id)
        {
            var items = CurrentDatabase.DataAdapter.AllData.GetItems<MainMenuData>(new SQLinq<MainMenuData>()
                .Where(x => x.Id == id),null);

            if (items.Count > 0)
            {
                return items[0];
            }
            return new MainMenuData();
        }
        public static long Add(MainMenuData itemData)
        {
            // Only ItemName and ParentItem decide whether the item is a duplicate.
            if (!Contains(itemData))
            {
                return CurrentDatabase.DataAdapter.AllData.AddItem<MainMenuData>(itemData);
            }
            else
            {
                throw new Exception("Item already added");
            }
        }
        public static void Update(MainMenuData itemData)
        {
            // Update makes no duplicate check, so it can create a second row with a pair that
            // already exists.
            CurrentDatabase.DataAdapter.AllData.UpdateItem<MainMenuData>(itemData);
        }
        public static void Delete(long id)
        {
            CurrentDatabase.DataAdapter.AllData.DeleteAndClearItem(id);
        }
    }
}

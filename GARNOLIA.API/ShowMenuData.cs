/*
 * Turns a flat IMenuData array, linked by ParentItem ids, into a tree of ShowMenuData ordered by
 * Order. The tree starts from the items whose parent is ROOT_ITEMS, which is -1.
 */
using System.Linq;

namespace GARNOLIA.API
{
    public class ShowMenuData
    {
        private const int ROOT_ITEMS = -1;

        public long Id
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public string ItemUrl
        {
            get;
            set;
        }

        public float Order
        {
            get;
            set;
        }

        public string Parent
        {
            get;
            set;
        }

        public bool IsMainMenu
        {
            get;
            set;
        }

        public ShowMenuData[] Children
        {
            get;
            set;
        }

        /// <summary>
        /// False when Children is null or empty.
        /// </summary>
        public bool HasChildren
        {
            get 
            {
                if (Children != null)
                {
                    return Children.Length > 0;
                }

                return false;
            }
        }

        public static ShowMenuData[] BuildShowMenuData(IMenuData[] data)
        {
            return GetShowMenuData(data, ROOT_ITEMS);
        }

        /// <summary>
        /// Recursive: selects the direct children of parentId, then builds each child's own
        /// Children. Example: A (Id 1, parent -1) and B (Id 2, parent 1) give one root A whose
        /// Children holds B. B.Parent is "A" and A.Parent is empty.
        /// </summary>
        private static ShowMenuData[] GetShowMenuData(IMenuData[] data, long parentId)
        {
            // The whole level is flagged as main menu when the first array element is a
            // MainMenuData. An empty array counts as main menu.
            var isMainMenu = data.Length > 0 ? data[0] is MainMenuData : true;
            var items = (from x in data
                         where x.ParentItem == parentId
                         orderby x.Order
                         select new ShowMenuData() { Id = x.Id, ItemName = x.ItemName, ItemUrl = x.ItemUrl, Order = x.Order, IsMainMenu = isMainMenu }).ToArray();
            foreach(var item in items)
            {
                item.Children = GetShowMenuData(data, item.Id);
                // Parent is the parent item's ItemName. It is empty at root level, or when no item
                // has that id.
                item.Parent = parentId != ROOT_ITEMS && data.Where(x => x.Id == parentId).Count() != 0 ? data.Where(x => x.Id == parentId).First().ItemName : string.Empty;
            }

            return items;
        }
    }
}

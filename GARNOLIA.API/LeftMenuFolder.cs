/*
 * Menu folder node holding nested menu items. Name and Link start empty, and Items starts as an
 * empty list. When the menu is flattened, a folder matches the current element only if database,
 * list and root folder all agree.
 */
using System.Collections.Generic;

namespace GARNOLIA.API
{
    public class LeftMenuFolder : LeftMenuItem
    {
        public LeftMenuFolder()
        {
            Name = string.Empty;
            Link = string.Empty;
            Items = new List<LeftMenuItem>();
        }

        public string Name
        {
            get;
            set;
        }

        public List<LeftMenuItem> Items
        {
            get;
            set;
        }
    }
}

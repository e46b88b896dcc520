/*
 * Menu section node holding nested items. When the menu is flattened, a section can also match the
 * current request through its Link.
 */
using System.Collections.Generic;

namespace GARNOLIA.API
{
    public class LeftMenuSection : LeftMenuItem
    {
        public LeftMenuSection()
        {
            Name = string.Empty;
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

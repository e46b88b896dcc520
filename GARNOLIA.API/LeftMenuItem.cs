/*
 * Base type for left menu nodes and markers. It carries a unique id, the element the entry points
 * to, a link, and open and current flags.
 */
using System;

namespace GARNOLIA.API
{
    public class LeftMenuItem
    {
        public LeftMenuItem()
        {
            // Each instance gets a fresh GUID string as its Id, and the setter is private, so ids
            // stay distinct across all items and markers.
            Id = Guid.NewGuid().ToString();
            Element = new ElementData();
            IsOpen = false;
            Link = string.Empty;
            IsCurrent = false;
        }

        public string Id
        {
            get;
            private set;
        }

        public ElementData Element
        {
            get;
            set;
        }

        public string Link
        {
            get;
            set;
        }

        public bool IsOpen
        {
            get;
            set;
        }

        public bool IsCurrent
        {
            get;
            set;
        }
    }
}

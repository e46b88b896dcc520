/*
 * Holds the name and URL of a content menu entry. Each constructor fills any part it is not given
 * with an empty string, so callers get "" rather than null unless they pass null themselves.
 */
namespace GARNOLIA.API
{
    public class ContentMenuItemData
    {
        public ContentMenuItemData()
        {
            Name = string.Empty;
            Url = string.Empty;
        }

        public ContentMenuItemData(string name)
        {
            Name = name;
            Url = string.Empty;
        }

        public ContentMenuItemData(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Name
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }
    }
}

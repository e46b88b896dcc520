/*
 * Leaf menu node with a name. Name and Link start empty. It is matched to the current element by
 * database, list and item id.
 */
namespace GARNOLIA.API
{
    public class LeftMenuPage : LeftMenuItem
    {
        public LeftMenuPage()
        {
            Name = string.Empty;
            Link = string.Empty;
        }

        public string Name
        {
            get;
            set;
        }
    }
}

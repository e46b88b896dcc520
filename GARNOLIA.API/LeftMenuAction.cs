/*
 * Marker entry that LeftMenuModel inserts into the flat menu list to show where a section, folder,
 * child list or item begins or ends.
 */
namespace GARNOLIA.API
{
    public class LeftMenuAction : LeftMenuItem
    {
        public enum CustomAction
        {
            SectionOpen, SectionClose, ChildItemsOpen, ChildItemsClose, FolderOpen, FolderClose, ItemOpen, ItemClose
        }

        /// <summary>
        /// Tells which boundary this marker stands for. IsOpen on an opening marker shows whether
        /// that branch leads to the current element.
        /// </summary>
        public CustomAction Action
        {
            get;
            set;
        }
    }
}

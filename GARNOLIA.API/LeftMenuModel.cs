/*
 * Holds the left menu as a tree of sections, folders and pages, together with the element being
 * viewed, and flattens that tree for rendering. GetLinearItems walks the tree depth-first through
 * SetChildItems and emits each node between LeftMenuAction markers, so a view can open and close
 * containers in sequence. During the walk it sets IsOpen on the opening marker of each branch that
 * leads to the current element. It reports that result upward so every ancestor opens too. It
 * reads the current request URL, so it has to run inside an HTTP request.
 */
using System.Collections.Generic;
using System.Web;

namespace GARNOLIA.API
{
    public class LeftMenuModel
    {
        public LeftMenuModel()
        {
            Items = new List<LeftMenuItem>();
            CurrentElement = new ElementData();
        }

        public List<LeftMenuItem> Items
        {
            get;
            set;
        }

        public ElementData CurrentElement
        {
            get;
            set;
        }

        /// <summary>
        /// Example output for a section S holding a page P: SectionOpen, S, ChildItemsOpen,
        /// ItemOpen, P, ItemClose, ChildItemsClose, SectionClose.
        /// </summary>
        public List<LeftMenuItem> GetLinearItems()
        {
            List<LeftMenuItem> items = new List<LeftMenuItem>();
            SetChildItems(Items, items);
            return items;
        }

        /// <summary>
        /// Appends the flattened form of items to linearItems. Returns true when any of them is, or
        /// contains, the current element. Entries that are not a section, folder or page add
        /// nothing.
        /// </summary>
        private bool SetChildItems(List<LeftMenuItem> items, List<LeftMenuItem> linearItems)
        {
            bool hasCurrent = false;
            // The request path and query are read again at every nesting level. Only sections
            // compare their Link with this value.
            var reqUrl = HttpContext.Current.Request.Url.PathAndQuery;
            foreach (var item in items)
            {
                if (item is LeftMenuSection)
                {
                    var actionOpen = new LeftMenuAction() { Action = LeftMenuAction.CustomAction.SectionOpen };
                    linearItems.Add(actionOpen);
                    linearItems.Add(item);
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.ChildItemsOpen });
                    // Children are flattened before this section's own match test, so a matching
                    // child can open the section.
                    var isCurrent = SetChildItems(((LeftMenuSection)item).Items, linearItems);
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.ChildItemsClose });
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.SectionClose });
                    // A section matches on database and list names alone, or through a current
                    // descendant, or when its Link equals the request URL. On a match, the opening
                    // marker gets IsOpen, not the section itself.
                    if ((item.Element.IsValid() && CurrentElement.IsValid()
                     && item.Element.DataBaseName == CurrentElement.DataBaseName
                     && item.Element.ListName == CurrentElement.ListName)
                     || isCurrent || item.Link == reqUrl)
                    {
                        actionOpen.IsOpen = true;
                        hasCurrent = true;
                    }
                    else item.IsOpen = false;
                }
                if (item is LeftMenuFolder)
                {
                    var actionOpen = new LeftMenuAction() { Action = LeftMenuAction.CustomAction.FolderOpen };
                    linearItems.Add(actionOpen);
                    linearItems.Add(item);
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.ChildItemsOpen });
                    var isCurrent = SetChildItems(((LeftMenuFolder)item).Items, linearItems);
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.ChildItemsClose });
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.FolderClose });
                    // Folders must also agree on RootFolder, and they have no Link test.
                    if ((item.Element.IsValid()
                     && CurrentElement.IsValid()
                     && item.Element.DataBaseName == CurrentElement.DataBaseName
                     && item.Element.ListName == CurrentElement.ListName
                     && item.Element.RootFolder == CurrentElement.RootFolder) || isCurrent)
                    {
                        actionOpen.IsOpen = true;
                        hasCurrent = true;
                    }
                    else item.IsOpen = false;

                    // IsCurrent flags the folder that matches by itself, as opposed to one opened
                    // only because a descendant matches.
                    if ((item.Element.IsValid()
                     && CurrentElement.IsValid()
                     && item.Element.DataBaseName == CurrentElement.DataBaseName
                     && item.Element.ListName == CurrentElement.ListName
                     && item.Element.RootFolder == CurrentElement.RootFolder))
                    {
                        actionOpen.IsCurrent = true;
                    }
                    else actionOpen.IsCurrent = false;
                }
                if (item is LeftMenuPage)
                {
                    var actionOpen = new LeftMenuAction() { Action = LeftMenuAction.CustomAction.ItemOpen };
                    linearItems.Add(actionOpen);
                    linearItems.Add(item);
                    linearItems.Add(new LeftMenuAction() { Action = LeftMenuAction.CustomAction.ItemClose });
                    // A page matches only when database, list and item id all agree with the
                    // current element.
                    if (item.Element.IsValid()
                    && CurrentElement.IsValid()
                    && item.Element.DataBaseName == CurrentElement.DataBaseName
                    && item.Element.ListName == CurrentElement.ListName
                    && item.Element.ItemId == CurrentElement.ItemId)
                    {
                        actionOpen.IsOpen = true;
                        hasCurrent = true;
                    }
                    else actionOpen.IsOpen = false;
                }
            }
            return hasCurrent;
        }
    }
}

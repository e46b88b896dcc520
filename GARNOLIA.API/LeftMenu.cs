/*
 * Builds the admin left navigation menu as a tree of three sections: site pages, user lists and
 * document libraries. Each section is filled recursively with folders, and the pages section also
 * gets pages. GetLeftMenuMain is the entry point: it caches the built tree under a key that
 * depends on whether the current user may edit the system document library, and sets the current
 * element from the request URL on every call. Recursion walks down by full folder names, which
 * also become each folder's link target and RootFolder.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.API
{
    public class LeftMenu
    {
        /// <summary>
        /// Метод возвращает объект модели левого меню
        /// </summary>
        /// <returns>Объект модели левого меню, текущий элемент берётся из текущего URL</returns>
        public static LeftMenuModel GetLeftMenuMain()
        {
            LeftMenuModel result;
            // меню с системными библиотеками и без них кэшируются отдельно
            string cacheKey = "LeftMenuModel" + Users.HasCurrentUserAccessEditDataBase("SystemDocumentLibrary");
            if (!SiteCache.TryGetFromCache<LeftMenuModel>(cacheKey, out result))
            {
                // On a miss, LoadFromDataBase has already set CurrentElement for this request. The
                // cached copy keeps that value, but later hits replace it.
                result = LoadFromDataBase();
                SiteCache.SetToCache<LeftMenuModel>(cacheKey,
                    result, GARNOLIAAPIConsts.CACHE_TIME);
            }
            else
            {
                // On a hit, a new model is built so the cached instance's CurrentElement is never
                // overwritten by another request's URL. Items still refers to the cached list, so
                // changing it here would change the cache.
                result = new LeftMenuModel { Items = result.Items, CurrentElement = URLsBuilder.GetCurrentElementData() };
            }
            return result;
        }
        /// <summary>
        /// Adds the sections in a fixed order: pages, lists, document libraries.
        /// </summary>
        private static LeftMenuModel LoadFromDataBase()
        {
            LeftMenuModel result = new LeftMenuModel();
            result.CurrentElement = URLsBuilder.GetCurrentElementData();
            LeftMenuSection rootPageFolder = GetAllPagesSection();
            result.Items.Add(rootPageFolder);
            LeftMenuSection lists = GetAllListsSection();
            result.Items.Add(lists);
            LeftMenuSection libs = GetAllDocumentLybrariesSection();
            result.Items.Add(libs);
            return result;
        }
        /// <summary>
        /// The root pages section targets the Pages list of SystemDataLibrary, and its subtree
        /// starts at the root folder, the empty string.
        /// </summary>
        private static LeftMenuSection GetAllPagesSection()
        {
            LeftMenuSection result = new LeftMenuSection();
            result.Name = "Страницы сайта";
            result.Link = "/_admin/pages";
            result.Element.DataBaseName = "SystemDataLibrary";
            result.Element.ListName = "Pages";
            result.Items = GetPagesItems("");
            return result;
        }

        /// <summary>
        /// Recursive walk of one page folder. Subfolders come first, sorted by FolderName, each
        /// with its own subtree; then the pages of this folder, sorted by Title. So at every level
        /// folders come before pages, and the recursion is as deep as the folder nesting.
        /// </summary>
        private static List<LeftMenuItem> GetPagesItems(string rootFolder)
        {
            string link = System.Web.HttpContext.Current.Request.Url.OriginalString;
            List<LeftMenuItem> result = new List<LeftMenuItem>();
            PageData[] folders = Pages.GetFolders(rootFolder);
            folders = folders.OrderBy(x => x.FolderName).ToArray();

            foreach (PageData item in folders)
            {
                // GetFullFolder gives the full path, which serves as the link target, as
                // RootFolder and as the root for the next recursive call.
                LeftMenuFolder folder = new LeftMenuFolder() { Name = item.FolderName, Link = URLsBuilder.GetPagesUrl(item.GetFullFolder()) };
                folder.Element.DataBaseName = "SystemDataLibrary";
                folder.Element.ListName = "Pages";
                folder.Element.RootFolder = item.GetFullFolder();
                folder.Items = GetPagesItems(item.GetFullFolder());
                result.Add(folder);
            }

            PageData[] pages = Pages.GetAll(rootFolder);
            pages = pages.OrderBy(x => x.Title).ToArray();

            foreach (PageData item in pages)
            {
                // Pages are leaves. They link to the edit page by Id, and the Id is also stored as
                // a string in ItemId.
                LeftMenuPage page = new LeftMenuPage() { Name = item.Title, Link = URLsBuilder.GetEditPageUrl(item.Id) };
                page.Element.DataBaseName = "SystemDataLibrary";
                page.Element.ListName = "Pages";
                page.Element.ItemId = item.Id.ToString();
                result.Add(page);
            }
            return result;
        }

        /// <summary>
        /// Adds one subsection per list from the source returned for "UserDataLibrary", in the
        /// order GetAllLists returns them with no sorting. Each subsection carries that list's
        /// folder tree from its root.
        /// </summary>
        private static LeftMenuSection GetAllListsSection()
        {
            LeftMenuSection result = new LeftMenuSection();
            result.Name = "Списки";
            result.Link = URLsBuilder.GetListsUrl(string.Empty);
            IDataLibraryAccess dataSource = Modules.GetDataLibraryOrUserDataLibrary("UserDataLibrary");
            foreach (DataBase.ListData existsingList in dataSource.DataAdapter.Lists.GetAllLists())
            {
                LeftMenuSection existsingListSection = new LeftMenuSection();
                existsingListSection.Name = existsingList.Title;
                // Empty database and folder arguments make this link point to the list's top
                // level.
                existsingListSection.Link = URLsBuilder.GetListItemsUrl(existsingList.StaticName, string.Empty, string.Empty);
                existsingListSection.Element.DataBaseName = "UserDataLibrary";
                existsingListSection.Element.ListName = existsingList.StaticName;
                existsingListSection.Items = GetListItemsItems(dataSource, existsingList, string.Empty);
                result.Items.Add(existsingListSection);
            }
            return result;
        }

        /// <summary>
        /// Recursive folder-only tree for a data list: items are not added, and order follows
        /// GetFoldersInFolder.
        /// </summary>
        private static List<LeftMenuItem> GetListItemsItems(IDataLibraryAccess dataSource, DataBase.ListData list, string rootFolder)
        {
            string link = System.Web.HttpContext.Current.Request.Url.OriginalString;
            List<LeftMenuItem> result = new List<LeftMenuItem>();
            DataBase.ListsValues.ListValues folders = dataSource.DataAdapter.AllData.GetFoldersInFolder(list, rootFolder);
            foreach (DataBase.ListsValues.ListValueCollection item in folders.Rows)
            {
                // The full name combines the row's FolderName with its parent Folder column. It is
                // then used for the link, for RootFolder and as the next recursion root.
                string fullFolderName = DataBase.AllDataFolderInfo.GetFullFolderName(item["FolderName"].Value.ToString(), item["Folder"].Value.ToString());
                // The database part of the link is empty when the adapter's database is
                // "UserDataLibrary"; otherwise the adapter's actual name is passed.
                LeftMenuFolder folder = new LeftMenuFolder() { Name = item["FolderName"].Value.ToString(), Link = URLsBuilder.GetListItemsUrl(list.StaticName, dataSource.DataAdapter.DataBaseName == "UserDataLibrary" ? string.Empty : dataSource.DataAdapter.DataBaseName, fullFolderName) };
                folder.Element.DataBaseName = dataSource.DataAdapter.DataBaseName;
                folder.Element.ListName = list.StaticName;
                folder.Element.RootFolder = fullFolderName;
                folder.Items = GetListItemsItems(dataSource, list, fullFolderName);
                result.Add(folder);
            }
            return result;
        }

        /// <summary>
        /// User libraries are added first. System libraries follow only for users with edit access,
        /// using the same check that picks the cache key, so each cached variant matches its
        /// audience.
        /// </summary>
        private static LeftMenuSection GetAllDocumentLybrariesSection()
        {
            LeftMenuSection result = new LeftMenuSection();
            result.Name = "Библиотеки документов";
            result.Link = URLsBuilder.GetFilesUrl(string.Empty);
            LeftMenuSection[] sections = GetAllDocumentLybrariesSections("UserDocumentLibrary");
            result.Items.AddRange(sections);
            if(Users.HasCurrentUserAccessEditDataBase("SystemDocumentLibrary"))
            {
                LeftMenuSection[] systemLibs = GetAllDocumentLybrariesSections("SystemDocumentLibrary");
                result.Items.AddRange(systemLibs);
            }
            return result;
        }

        /// <summary>
        /// Builds one section per library list in the requested database. The link leaves out the
        /// database name for "UserDocumentLibrary" and passes it for any other name, such as
        /// "SystemDocumentLibrary". Section elements take the requested name, while folders below
        /// take the adapter's DataBaseName.
        /// </summary>
        private static LeftMenuSection[] GetAllDocumentLybrariesSections(string dataBaseName)
        {
            List<LeftMenuSection> result = new List<LeftMenuSection>();
            IDocumentLibraryAccess dataSource = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            foreach (DataBase.ListData existsingList in dataSource.DataAdapter.Lists.GetAllLists())
            {
                LeftMenuSection existsingListSection = new LeftMenuSection();
                existsingListSection.Name = existsingList.Title;
                existsingListSection.Link = URLsBuilder.GetDocumentLibraryItemsUrl(existsingList.StaticName, dataBaseName == "UserDocumentLibrary" ? string.Empty : dataBaseName, string.Empty);
                existsingListSection.Element.DataBaseName = dataBaseName;
                existsingListSection.Element.ListName = existsingList.StaticName;
                existsingListSection.Items = GetDocumentLybrarieItemsItems(dataSource, existsingList, string.Empty);
                result.Add(existsingListSection);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Mirrors GetListItemsItems for document libraries: folders only, recursive, unsorted. The
        /// database part of each link is empty only for "UserDocumentLibrary".
        /// </summary>
        private static List<LeftMenuItem> GetDocumentLybrarieItemsItems(IDocumentLibraryAccess dataSource, DataBase.ListData list, string rootFolder)
        {
            string link = System.Web.HttpContext.Current.Request.Url.OriginalString;
            List<LeftMenuItem> result = new List<LeftMenuItem>();
            DataBase.ListsValues.ListValues folders = dataSource.DataAdapter.AllData.GetFoldersInFolder(list, rootFolder);
            foreach (DataBase.ListsValues.ListValueCollection item in folders.Rows)
            {
                string fullFolderName = DataBase.AllDataFolderInfo.GetFullFolderName(item["FolderName"].Value.ToString(), item["Folder"].Value.ToString());
                LeftMenuFolder folder = new LeftMenuFolder() { 
                    Name = item["FolderName"].Value.ToString(), 
                    Link = URLsBuilder.GetDocumentLibraryItemsUrl(
                        list.StaticName, 
                        dataSource.DataAdapter.DataBaseName == "UserDocumentLibrary" ? string.Empty : dataSource.DataAdapter.DataBaseName, 
                        fullFolderName) 
                };
                folder.Element.DataBaseName = dataSource.DataAdapter.DataBaseName;
                folder.Element.ListName = list.StaticName;
                folder.Element.RootFolder = fullFolderName;
                folder.Items = GetDocumentLybrarieItemsItems(dataSource, list, fullFolderName);
                result.Add(folder);
            }
            return result;
        }
    }
}

/*
 * Admin MVC actions that list, upload, delete and edit the files of one list in a document
 * library, chosen by database name and list static name. Each action resolves the library with
 * Modules.GetDocumentLibraryOrUserDocumentLibrary, loads the ListData by static name and fills
 * ViewBag values for its view. Actions that change data reset the whole site cache and then
 * redirect to the items URL for the affected folder. The folder path arrives URL-encoded and is
 * decoded first where an action takes it, with a null value becoming an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA
{
    /// <summary>
    /// These class-level attributes apply to every action here, on top of each action's own
    /// CheckAccessEditDataBase check on the dataBaseName argument.
    /// </summary>
    [CheckPermission()]
    [AuthorizeAttribute()]
    public class AdminFilesItemsController : Controller
    {
        // GET: /AdminFilesItems/

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult Index(string dataBaseName, string listStaticName, string page,string rootFolder)
        {
            // For example, "docs%2Freports" decodes to "docs/reports". An empty string is then
            // used as the Folder filter value below.
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder): string.Empty;
            // Pages hold 30 items. The total count starts at 0 and is set only after the query has
            // run.
            PagerData pagerData = new PagerData(page, 30, 0, Request.Url.OriginalString);
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);

            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);
            
            GetListItemsData getListItemData = new GetListItemsData() { ItemsInPage = pagerData.ItemsInPage, PageIndex = pagerData.Page };
            // Only rows whose Folder column equals rootFolder are returned, so files in subfolders
            // do not appear on this page.
            getListItemData.QueryWhere.Add(new SQLQueryWhereItem("Folder", rootFolder));
            // Apart from returning the rows, this call is expected to write TotalItemsCount back
            // into getListItemData, which is read further down.
            ListValues rows = documentLibrary.DataAdapter.AllData.GetListItems(listStaticName, getListItemData);
            // Subfolders are fetched separately from the paged file rows and are not split into
            // pages.
            ListValues folders = documentLibrary.DataAdapter.AllData.GetFoldersInFolder(list,rootFolder);


            // System columns are left out so the view shows only user-defined columns.
            List<ListColumn> viewColumns = rows.Columns.Items.Where(x => !AllDataColumns.IsSystemColumn(x.Name)).ToList();

            // This must come after GetListItems, because only then does TotalItemsCount hold the
            // query result.
            pagerData.TotalItemsCount = getListItemData.TotalItemsCount;
            ViewBag.PagerData = pagerData;
            ViewBag.DataBaseName = dataBaseName;
            ViewBag.List = list;
            ViewBag.ListId = list.Id;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            ViewBag.ViewColumns = viewColumns;
            ViewBag.Folders = folders;
            ViewBag.RootFolder = rootFolder;
            
            return View(rows);
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddItem(string dataBaseName,string listStaticName,string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder): string.Empty;
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            ViewBag.RootFolder = rootFolder;

            return View();
        }

        [HttpPost]
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddItem(string dataBaseName, string listStaticName,HttpPostedFileBase file,bool replaceFile,string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder): string.Empty;
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            ViewBag.RootFolder = rootFolder;

            // With no posted file the form is shown again without any error message.
            if (file != null)
            {
                // The folder check runs before any file check, so a path with a ".." segment is
                // rejected even if the file is valid.
                if (!IsFolderInsideLibrary(rootFolder))
                {
                    ModelState.AddModelError("", "Недопустимое имя папки");
                    return View();
                }

                // This rejects empty files and names that contain the characters listed in the
                // message.
                if (!documentLibrary.IsTrueFileName(file))
                {
                    ModelState.AddModelError("","Недопустимое имя файла или файл пуст. Имя файла не должно содержать следующие знаки: \\ / : * ? \" < > | # { } % ~ &");
                    return View();
                }

                // An existing file is overwritten only when replaceFile is true. Otherwise a file
                // already present in this folder stops the upload with an error.
                if (!replaceFile)
                {
                    if (documentLibrary.FileExists(file, list,rootFolder))
                    {
                        ModelState.AddModelError("", "Файл уже загружен");
                        return View();
                    }
                }

                documentLibrary.SaveFile(file, list, dataBaseName,rootFolder);
                // The cache is reset after the save so that cached listings pick up the new file.
                SiteCache.ResetAllCache();

                return SiteUtilites.GetRedirect(URLsBuilder.GetDocumentLibraryItemsUrl(listStaticName,dataBaseName,rootFolder));
            }

            return View();
        }

        [HttpPost]
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult DeleteItem(string dataBaseName, string listStaticName, string id, string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder): string.Empty;
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.RootFolder = rootFolder;


            long itemId;
            // A non-numeric id skips the delete without an error, and the user is still redirected
            // to the folder listing.
            if (long.TryParse(id, out itemId))
            {
                documentLibrary.DeleteFile(itemId, list);
                SiteCache.ResetAllCache();
            }

            return SiteUtilites.GetRedirect(URLsBuilder.GetDocumentLibraryItemsUrl(listStaticName, dataBaseName, rootFolder));
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult EditItem(string dataBaseName, string listStaticName, string itemId)
        {
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.List = list;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;

            long intItemId;
            // A non-numeric id and a missing item both throw instead of returning a view.
            if (long.TryParse(itemId, out intItemId))
            {
                ListValueCollection item = documentLibrary.DataAdapter.AllData.GetListItem(list, intItemId);
                if (item != null)
                {
                    return View(EditListItemModel.Parse(item, list));
                }
                else throw new Exception("Элемент не найден");
            }
            else throw new Exception("Не правильное id элемента");
        }

        [HttpPost]
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult EditItem(string dataBaseName, string listStaticName, string itemId,object model)
        {
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

            // This stays empty when the updated row has no Folder column, which sends the redirect
            // to the library root.
            string rootFolder = string.Empty;

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;

            long intItemId;
            if (long.TryParse(itemId, out intItemId))
            {
                // Every posted form key is copied into a fresh row by name.
                ListValueCollection item = ListValues.GetRow();

                foreach (string key in Request.Form.AllKeys)
                    item[key].Value = Request.Form[key];
                // Id is set after the loop, so the route id overrides any Id field in the form.
                item["Id"].Value = intItemId;

                documentLibrary.DataAdapter.AllData.UpdateListItem(item, list);
                SiteCache.ResetAllCache();
                // The redirect returns to the folder stored in the row's Folder value.
                rootFolder = item.Columns.ContainsColumn("Folder") ? item["Folder"].Value.ToString(): string.Empty;
            }
            else throw new Exception("Не правильное id элемента");

            return SiteUtilites.GetRedirect(URLsBuilder.GetDocumentLibraryItemsUrl(listStaticName, dataBaseName, rootFolder));
        }

        private static bool IsFolderInsideLibrary(string folder)
        {
            // The path is split on both slash kinds and each segment is trimmed. "a/../b" and "a/
            // .. /b" give false, "a/..b" gives true, and an empty path gives one empty segment, so
            // it returns true.
            return !folder.Split('/', '\\').Any(x => x.Trim() == "..");
        }

    }
}

/*
 * An MVC controller for listing, viewing, adding, editing and deleting the rows of one list inside
 * a data library. Every action is gated by the class attributes and by CheckAccessEditDataBase on
 * the library name. Each action resolves the library through Modules, looks up the list by its
 * static name and works through DataAdapter.AllData. Rows are grouped into folders by their Folder
 * value. Write actions validate form data with FieldsValidation and show the form again with
 * errors on failure. On success they call SiteCache.ResetAllCache and redirect back to the
 * listing.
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
    [CheckPermission]
    [Authorize]
    public class AdminListItemsController : Controller
    {
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult Index(string dataBaseName, string listStaticName, string page, string rootFolder)
        {
            // rootFolder is URL-decoded here. A missing value stands for the top level and becomes
            // the empty string, the same value AddItem writes into Folder for rows added at the
            // top level.
            if (rootFolder != null)
            {
                rootFolder = System.Web.HttpUtility.UrlDecode(rootFolder);
            }
            else
            {
                rootFolder = string.Empty;
            }

            // The page size is fixed at 30. PagerData starts with a total of 0, and the real total
            // is filled in after the query.
            int itemsInPage = 30;
            PagerData pagerData = new PagerData(page, itemsInPage, 0, Request.Url.OriginalString);
            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);
            // getListItemsData carries the paging settings in and the total item count back out.
            GetListItemsData getListItemsData = new GetListItemsData() { ItemsInPage = pagerData.ItemsInPage, PageIndex = pagerData.Page };
            // Only rows whose Folder exactly equals the current folder are listed, so each folder
            // shows only its own items.
            getListItemsData.QueryWhere.Add(new SQLQueryWhereItem("Folder", rootFolder, SQLColumnType.String, "="));
            ListValues items = dataLibraryAccess.DataAdapter.AllData.GetListItems(listStaticName, getListItemsData);

            var listColumns = list.GetColumnsData();

            // A data column is shown if the list has no column definition with that static name,
            // or if its definition has ShowInView set. System columns are then removed in every
            // case. Example: a column "Price" defined with ShowInView false is hidden, while an
            // undefined column "Extra" is shown.
            var viewColumns = items.Columns.Items.Where(x =>
                {
                    if (listColumns.Where(col => col.StaticName == x.Name).Count() <= 0)
                        return true;
                    return listColumns.Where(col => col.StaticName == x.Name).First().ShowInView;
                }
                ).Where(x => !AllDataColumns.IsSystemColumn(x.Name)).ToList();

            // TotalItemsCount holds a value only after GetListItems has run, which is why the
            // pager is updated here rather than when it is created.
            pagerData.TotalItemsCount = getListItemsData.TotalItemsCount;
            // The subfolders of the current folder are loaded by a separate call, apart from the
            // paged items.
            ListValues folders = dataLibraryAccess.DataAdapter.AllData.GetFoldersInFolder(list, rootFolder);
            
            ViewBag.PagerData = pagerData;
            ViewBag.DataBaseName = dataBaseName;
            ViewBag.List = list;
            ViewBag.ListId = list.Id;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            ViewBag.ViewColumns = viewColumns;
            ViewBag.RootFolder = rootFolder;
            ViewBag.Folders = folders;
            return View(items);
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult ViewItem(string dataBaseName, string listStaticName, string itemId)
        {
            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ItemId = itemId;
            ViewBag.List = list;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            long iId;
            // A non-numeric id and a missing row both throw an exception instead of returning an
            // error view.
            if (long.TryParse(itemId, out iId))
            {
                ListValueCollection row = dataLibraryAccess.DataAdapter.AllData.GetListItem(list, iId);

                if (row != null)
                {
                    // The item's own Folder becomes RootFolder, so links from the view lead back
                    // to the folder that holds the item.
                    ViewBag.RootFolder = row["Folder"];
                    return View(ViewListItemModel.Parse(row, list));
                }
                else
                    throw new Exception("Элемент не найден");
            }
            else
                throw new Exception("Не правильное id элемента");

        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddItem(string dataBaseName, string listStaticName, string rootFolder)
        {
            if (rootFolder != null)
            {
                rootFolder = System.Web.HttpUtility.UrlDecode(rootFolder);
            }
            else
            {
                rootFolder = string.Empty;
            }

            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            ViewBag.RootFolder = rootFolder;

            // The model is the list's column definitions, from which the view builds an empty
            // form.
            return View(list.GetColumnsData());
        }

        /// <summary>
        /// Request validation is turned off, so posted field values that contain markup-like text
        /// are accepted and passed on to FieldsValidation.
        /// </summary>
        [ValidateInput(false)]
        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult AddItem(string dataBaseName, string listStaticName, FormCollection formCollection, string rootFolder)
        {
            if (rootFolder != null)
            {
                rootFolder = System.Web.HttpUtility.UrlDecode(rootFolder);
            }
            else
            {
                rootFolder = string.Empty;
            }

            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);
            // The posted fields are turned into a row of column values before validation.
            ListValueCollection row = ListValuesHelper.ParseFormCollection(formCollection);

            List<string> errors = new List<string>();
            // Each validation message is added under the empty key, as a model-level error. The
            // form is then shown again with the same ViewBag values that the GET action sets.
            if (!FieldsValidation.IsValid(row, list, errors))
            {
                foreach (string str in errors)
                {
                    ModelState.AddModelError("", str);
                }
                ViewBag.DataBaseName = dataBaseName;
                ViewBag.ListStaticName = listStaticName;
                ViewBag.ListTitle = list.Title;
                ViewBag.RootFolder = rootFolder;
                return View(list.GetColumnsData());
            }
            // Folder is taken from the rootFolder request value and replaces whatever the form
            // posted for it, so the new row lands in the folder being browsed.
            row["Folder"].Value = rootFolder;

            dataLibraryAccess.DataAdapter.AllData.AddListItem(row, list);
            // Every successful add, delete or update calls ResetAllCache before redirecting.
            SiteCache.ResetAllCache();

            // The redirect goes back to the listing of the same folder.
            return SiteUtilites.GetRedirect(URLsBuilder.GetListItemsUrl(listStaticName, dataBaseName, rootFolder));
        }

        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult DeleteItem(string dataBaseName, string listStaticName, string id, string rootFolder)
        {
            if (rootFolder != null)
            {
                rootFolder = System.Web.HttpUtility.UrlDecode(rootFolder);
            }
            else
            {
                rootFolder = string.Empty;
            }

            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);

            long iId;
            // A non-numeric id is ignored here: nothing is deleted, but the redirect still
            // happens. The view and edit actions throw in the same case.
            if (long.TryParse(id, out iId))
            {
                // The row is deleted by id alone; the list looked up above is not passed.
                dataLibraryAccess.DataAdapter.AllData.DeleteItem(iId);
                SiteCache.ResetAllCache();
            }
            
            return SiteUtilites.GetRedirect(URLsBuilder.GetListItemsUrl(listStaticName, dataBaseName, rootFolder));
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult EditItem(string dataBaseName, string listStaticName, string itemId)
        {
            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.List = list;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            long iId;
            if (long.TryParse(itemId, out iId))
            {
                ListValueCollection row = dataLibraryAccess.DataAdapter.AllData.GetListItem(list, iId);
                if (row != null)
                {
                    // The stored row is turned into the edit model together with the list's column
                    // definitions.
                    return View(EditListItemModel.Parse(row, list));
                }
                else
                    throw new Exception("Элемент не найден");
            }
            else
                throw new Exception("Не правильное id элемента");
        }

        [ValidateInput(false)]
        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult EditItem(string dataBaseName, string listStaticName, string itemId, FormCollection formCollection)
        {
            IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);

            // rootfolder stays empty unless a valid update goes through, and the redirect uses it
            // afterwards.
            string rootfolder = string.Empty;

            long iId;
            if (long.TryParse(itemId, out iId))
            {
                ListValueCollection row = ListValuesHelper.ParseFormCollection(formCollection);
                // The id from the URL is written into the row, so the row always carries it,
                // whatever the form sent.
                row["Id"].Value = iId;
                List<string> errors = new List<string>();
                if (!FieldsValidation.IsValid(row, list, errors))
                {
                    foreach (string str in errors)
                    {
                        ModelState.AddModelError("", str);
                    }
                    ViewBag.DataBaseName = dataBaseName;
                    ViewBag.List = list;
                    ViewBag.ListStaticName = listStaticName;
                    ViewBag.ListTitle = list.Title;
                    // On failure the posted values are parsed into the model, so the user's input
                    // is shown again rather than the stored row.
                    return View(EditListItemModel.Parse(row, list));
                }

                // The redirect goes to the folder named in the posted Folder value of the updated
                // row.
                rootfolder = row["Folder"].Value.ToString();
                dataLibraryAccess.DataAdapter.AllData.UpdateListItem(row, list);
                SiteCache.ResetAllCache();
            }
            else
                throw new Exception("Не правильное id элемента");

            return SiteUtilites.GetRedirect(URLsBuilder.GetListItemsUrl(listStaticName, dataBaseName, rootfolder));
        }
        
    }
}

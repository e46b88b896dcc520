/*
 * Serves the admin recycle bin. One GET action gathers deleted lists, document libraries, list
 * items, documents and pages into ViewBag, and the POST actions restore or permanently clear those
 * entries. Each library action resolves a data library from dataBaseName, a document library from
 * documentLibraryName, or both, through Modules. It then calls one operation on that library and
 * redirects back to /_admin/cart, so the listing reloads with fresh contents. Page actions skip
 * the library lookup and act on Pages directly.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>Корзина</summary>
    [CheckPermission]
    [System.Web.Mvc.Authorize]
    public class AdminCartController : Controller
    {
        #region GET Actions
        /// <summary>Главная страница</summary>
        /// <param name="dataBaseName">Имя базы данных, с которыми работает пользователь</param>
        /// <param name="documentLibraryName">Имя библиотеки документов, с которыми работает пользователь</param>
        /// <returns>Представление</returns>
        [CheckAccessEditDataBase("dataBaseName")]
        [CheckAccessEditDataBase("documentLibraryName")]
        public ActionResult Index(string dataBaseName, string documentLibraryName)
        {
            // Both names are checked here again, in addition to the attributes. A user without
            // edit access to either one is redirected to /accessdenied before any library is
            // loaded.
            if (!
                (
                    Users.HasAccessEditDataBase(User, dataBaseName) &&
                    Users.HasAccessEditDataBase(User, documentLibraryName)
                ))
            {
                return SiteUtilites.GetRedirect("/accessdenied");
            }

            ViewBag.DataBaseName = dataBaseName;
            ViewBag.DocumentLibraryName = documentLibraryName;

            // These are the same two Modules lookups the POST actions below use, with the same
            // parameter names, so the listing and the actions address the same stores.
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);

            //Списики
            var deletedLists = dataLibrary.DataAdapter.Lists.GetAllDeletedLists();
            ViewBag.DeletedLists = deletedLists;

            //Библиотеки документов
            var deletedDocumentLibraries = documentLibrary.DataAdapter.Lists.GetAllDeletedLists();
            ViewBag.DeletedDocumentLibraries = deletedDocumentLibraries;

            //Элементы списков
            var deletedListItems = dataLibrary.DataAdapter.AllData.GetDeletedItemsFromAllLists();
            // List items and documents come back as arrays, which the empty check below reads by
            // Length, while deleted lists and libraries are collections read by Count.
            ViewBag.DeletedListItems = deletedListItems;

            //Элементы библиотек документов
            var deletedDocuments = documentLibrary.DataAdapter.AllData.GetDeletedItemsFromAllLists();
            ViewBag.DeletedDocuments = deletedDocuments;

            //Страницы
            var deletedPages = Pages.GetAllDeletedPages();
            // Deleted pages are counted through the rows of DeletedItems. The empty-cart flag
            // computed next is true only when all five sources are empty: for example, one deleted
            // page gives Rows.Count of 1 and the flag is false.
            ViewBag.DeletedPages = deletedPages;

            //Проверяем, есть ли что нибудь в корзине
            ViewBag.IsEmptyCart = deletedLists.Count == 0 && deletedDocumentLibraries.Count == 0 && deletedListItems.Length == 0 && deletedDocuments.Length == 0 && deletedPages.DeletedItems.Rows.Count == 0;

            return View();
        }
        #endregion

        #region POST Actions
        #region Элементы списков
        /// <summary>
        /// Restores one deleted list item by its long id. Redirecting back to the cart after the
        /// POST means reloading the page does not resend the request.
        /// </summary>
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult RestoreItem(string dataBaseName, long id)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            dataLibrary.DataAdapter.AllData.RestoreListItem(id);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Списки
        /// <summary>
        /// Lists are addressed by an int id, while list items, documents and pages use long ids.
        /// </summary>
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult RestoreList(string dataBaseName, int id)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            dataLibrary.DataAdapter.Lists.RestoreList(id);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion        

        #region Очистка списка
        /// <summary>
        /// Permanently removes the deleted items of one list. The list is looked up by its static
        /// name, not its id, and that list object is passed to ClearDeletedItems.
        /// </summary>
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearListItems(string dataBaseName, string listStaticName)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);
            dataLibrary.DataAdapter.AllData.ClearDeletedItems(list);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка элемента
        /// <summary>
        /// Permanently removes a single deleted list item by its long id.
        /// </summary>
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearListItem(string dataBaseName, long id)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            dataLibrary.DataAdapter.AllData.ClearDeletedItem(id);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка списка
        /// <summary>
        /// Permanently removes one deleted list by its int id, as opposed to ClearListItems, which
        /// clears the deleted items inside a list.
        /// </summary>
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearList(string dataBaseName, int id)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            dataLibrary.DataAdapter.Lists.ClearList(id);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка всех списков
        /// <summary>
        /// Clears every deleted list. The deleted-list collection is cast to DataBase.ListData and
        /// reduced to an id array, so an element of another type makes Cast throw
        /// InvalidCastException. With no deleted lists, an empty array is passed to ClearLists.
        /// </summary>
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearAllLists(string dataBaseName)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            var deletedLists = dataLibrary.DataAdapter.Lists.GetAllDeletedLists();
            dataLibrary.DataAdapter.Lists.ClearLists(deletedLists.Cast<DataBase.ListData>().Select(x => x.Id).ToArray());
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Документы
        /// <summary>
        /// Document actions mirror the list-item actions but work on the document library resolved
        /// from documentLibraryName.
        /// </summary>
        [CheckAccessEditDataBase("documentLibraryName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult RestoreDocument(string documentLibraryName, long id)
        {
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);
            documentLibrary.DataAdapter.AllData.RestoreListItem(id);

            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Библиотеки документов
        [CheckAccessEditDataBase("documentLibraryName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult RestoreDocumentLibrary(string documentLibraryName, int id)
        {
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);
            documentLibrary.DataAdapter.Lists.RestoreList(id);

            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion        

        #region Очистка библиотеки
        /// <summary>
        /// Unlike ClearListItems, the clearing goes through the document library's own ClearFiles
        /// method rather than its DataAdapter. The list is again found by its static name.
        /// </summary>
        [CheckAccessEditDataBase("documentLibraryName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearDocumentsInDocumentLibrary(string documentLibraryName, string listStaticName)
        {
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);
            var list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);
            documentLibrary.ClearFiles(list);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка документа
        /// <summary>
        /// Needs both the list static name and the document id. The list is fetched first and then
        /// passed to ClearFile together with the id.
        /// </summary>
        [CheckAccessEditDataBase("documentLibraryName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearDocument(string documentLibraryName, string listStaticName, long id)
        {
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);
            var list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);
            documentLibrary.ClearFile(id, list);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка библиотеки документов
        [CheckAccessEditDataBase("documentLibraryName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearDocumentLibrary(string documentLibraryName, int id)
        {
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);
            documentLibrary.ClearDocumentLibrary(id);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка всех библиотек документов
        /// <summary>
        /// Gathers ids the same way as ClearAllLists, with the same cast rule and the same
        /// empty-array case, but hands the array to the document library's ClearDocumentLibraries.
        /// </summary>
        [CheckAccessEditDataBase("documentLibraryName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearDocumentLibraries(string documentLibraryName)
        {
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);
            var deletedLists = documentLibrary.DataAdapter.Lists.GetAllDeletedLists();
            
            documentLibrary.ClearDocumentLibraries(deletedLists.Cast<DataBase.ListData>().Select(x => x.Id).ToArray());
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Страницы
        /// <summary>
        /// The page actions carry no CheckAccessEditDataBase attribute, so only the class-level
        /// CheckPermission and Authorize attributes apply to them.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public ActionResult RestorePage(long id)
        {
            Pages.Restore(id);
            // The route table is registered again right after the restore, while ClearPages and
            // ClearPage leave routes untouched.
            Routing.RegisterRoutes(System.Web.Routing.RouteTable.Routes, true);
            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка страниц
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearPages()
        {
            // Removes every deleted page at once, independent of any data or document library.
            Pages.ClearAll();

            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка страницы
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearPage(long id)
        {
            Pages.Clear(id);

            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #region Очистка корзины
        /// <summary>
        /// Empties the whole cart through API.Cart.ClearAll, with both libraries resolved from the
        /// posted names. Each of the two access attributes covers one of those names.
        /// </summary>
        [CheckAccessEditDataBase("documentLibraryName")]
        [CheckAccessEditDataBase("dataBaseName")]
        [System.Web.Mvc.HttpPost]
        public ActionResult ClearAll(string dataBaseName, string documentLibraryName)
        {
            var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            var documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(documentLibraryName);

            API.Cart.ClearAll(dataLibrary, documentLibrary);

            return SiteUtilites.GetRedirect("/_admin/cart");
        }
        #endregion

        #endregion
    }
}

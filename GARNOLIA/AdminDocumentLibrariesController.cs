/*
 * Admin MVC controller for the lists of a document library tied to a named database: it shows
 * them, adds one, renames one and deletes one. Each action gets the library from
 * Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName) and puts dataBaseName in ViewBag
 * for the views. Each action is also gated by CheckAccessEditDataBase on that same parameter, on
 * top of the class-level Authorize and CheckPermission. Every POST writes the change, clears the
 * whole site cache and then redirects to the files URL of the same database.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminDocumentLibrariesController : Controller
    {
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult Index(string dataBaseName)
        {
            ViewBag.DataBaseName = dataBaseName;

            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListDataCollection lists = documentLibrary.DataAdapter.Lists.GetAllLists();
            return View(lists.Cast<ListData>().ToArray());
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddList(string dataBaseName)
        {
            ViewBag.DataBaseName = dataBaseName;

            return View(new ListDataModel());
        }

        [HttpPost]
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddList(string dataBaseName, ListDataModel listData)
        {
            ViewBag.DataBaseName = dataBaseName;

            if (!ModelState.IsValid)
            {
                return View(listData);
            }

            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);

            ListData newList = new ListData();
            // StaticName is taken from the title only when the list is created; EditList later
            // changes Title alone, so StaticName keeps the first title.
            newList.StaticName = listData.Title;
            newList.Title = listData.Title;

            documentLibrary.AddDocumentLibrary(newList);

            // The cache is cleared after the write, so later requests are not served data cached
            // before the new list existed.
            SiteCache.ResetAllCache();

            return SiteUtilites.GetRedirect(URLsBuilder.GetFilesUrl(dataBaseName));
        }

        [HttpPost]
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult DeleteList(string dataBaseName, int id)
        {
            ViewBag.DataBaseName = dataBaseName;

            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            // The list is deleted by its numeric id within the library resolved for dataBaseName.
            documentLibrary.DataAdapter.Lists.DeleteList(id);

            SiteCache.ResetAllCache();

            return SiteUtilites.GetRedirect(URLsBuilder.GetFilesUrl(dataBaseName));
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult EditList(string dataBaseName, int itemId)
        {
            ViewBag.DataBaseName = dataBaseName;

            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetListById(itemId);
            // The static name goes to the view through ViewBag as well as in the model.
            ViewBag.ListStaticName = list.StaticName;

            ListDataModel listModel = new ListDataModel();
            listModel.Id = list.Id;
            listModel.StaticName = list.StaticName;
            listModel.Title = list.Title;

            return View(listModel);
        }

        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult EditList(string dataBaseName, ListDataModel listData)
        {
            ViewBag.DataBaseName = dataBaseName;

            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);

            // The stored list is reloaded and only Title is copied from the post, so Id and
            // StaticName keep their stored values whatever the form sends.
            ListData list = documentLibrary.DataAdapter.Lists.GetListById(listData.Id);
            list.Title = listData.Title;

            documentLibrary.DataAdapter.Lists.UpdateList(list);
            SiteCache.ResetAllCache();

            return SiteUtilites.GetRedirect(URLsBuilder.GetFilesUrl(dataBaseName));
        }
    }
}

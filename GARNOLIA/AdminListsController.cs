/*
 * Admin create, edit and delete for the lists of a named data library. Each action resolves the
 * library from dataBaseName, works on lists through its DataAdapter, and after every write resets
 * the whole site cache and redirects to the list index. Each action carries the edit-access
 * attribute keyed on dataBaseName and puts that name in ViewBag for the view. The forms use
 * ListDataModel, which is copied to and from the stored ListData.
 */
using GARNOLIA.API;
using GARNOLIA.DataBase;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminListsController : Controller
    {
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult Index(string dataBaseName)
        {
            ViewBag.DataBaseName = dataBaseName;
            IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            var lists = dataLibrary.DataAdapter.Lists.GetAllLists();

            return View(lists.Cast<ListData>().ToArray());
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddList(string dataBaseName)
        {
            ViewBag.DataBaseName = dataBaseName;

            // An empty model gives the add form blank fields.
            return View(new ListDataModel());
        }

        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult AddList(string dataBaseName, ListDataModel listData)
        {
            ViewBag.DataBaseName = dataBaseName;
            // On validation failure the form is shown again with the posted values and nothing is
            // stored.
            if (!ModelState.IsValid)
                return View(listData);

            IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData ld = new ListData();
            // StaticName is taken from the title only here at creation; the edit post never
            // changes it.
            ld.StaticName = listData.Title;
            ld.Title = listData.Title;
            dataLibrary.DataAdapter.Lists.AddList(ld);
            
            // The whole cache is cleared after the write so later reads see the changed set of
            // lists.
            SiteCache.ResetAllCache();
            return SiteUtilites.GetRedirect(URLsBuilder.GetListsUrl(dataBaseName));
        }

        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult DeleteList(string dataBaseName, int id)
        {
            ViewBag.DataBaseName = dataBaseName;

            IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            // Deletion is by numeric id only; dataBaseName just picks the library and the redirect
            // target.
            dataLibrary.DataAdapter.Lists.DeleteList(id);
            
            SiteCache.ResetAllCache();
            return SiteUtilites.GetRedirect(URLsBuilder.GetListsUrl(dataBaseName));
        }

        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult EditList(string dataBaseName, int itemId)
        {
            ViewBag.DataBaseName = dataBaseName;

            IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            // The result is used without a null check, so itemId must match an existing list.
            ListData item = dataLibrary.DataAdapter.Lists.GetListById(itemId);

            ViewBag.ListStaticName = item.StaticName;

            ListDataModel model = new ListDataModel();
            model.Id = item.Id;
            model.StaticName = item.StaticName;
            model.Title = item.Title;

            return View(model);
        }

        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult EditList(string dataBaseName, ListDataModel listData)
        {
            ViewBag.DataBaseName = dataBaseName;
            IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            // The stored item is reloaded and only Title is copied from the form, so any
            // Id-matched StaticName in the post cannot overwrite the stored one.
            ListData item = dataLibrary.DataAdapter.Lists.GetListById(listData.Id);
            item.Title = listData.Title;
            dataLibrary.DataAdapter.Lists.UpdateList(item);
            SiteCache.ResetAllCache();
            return SiteUtilites.GetRedirect(URLsBuilder.GetListsUrl(dataBaseName));
        }
    }
}

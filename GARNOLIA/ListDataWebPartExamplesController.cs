/*
 * Builds a page of example list web parts for one list. Each action resolves a library from the
 * database name and fetches the list by its static name. It then fills the model with four
 * generated examples: last items, all items, paged items and an entry form. The database name,
 * list name and list title go through ViewBag. The data library action passes false and builds an
 * add-item form; the document library action passes true and builds a file upload form.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    /// <summary>
    /// Requests must be authenticated and must also pass the CheckPermission filter.
    /// </summary>
    [Authorize]
    [CheckPermission]
    public class ListDataWebPartExamplesController : Controller
    {
        // GET: /ListDataWebPartExamples/
        public ActionResult Index(string dataBaseName, string listStaticName)
        {
            IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
            ListData list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);
            ListDataWebPartExamplesModel model = new ListDataWebPartExamplesModel();
            model.ListItemLast = ListDataWebPartExamples.GetExampleListLastItems(dataBaseName, list, false);
            model.ListAllItems = ListDataWebPartExamples.GetExampleListAllItems(dataBaseName, list, false);
            model.ListItemsWithPages = ListDataWebPartExamples.GetExampleListItems(dataBaseName, list, false);
            model.AddItemForm = ListDataWebPartExamples.GetExampleAddItem(dataBaseName, list);
            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            return View(model);
        }

        public ActionResult DataLibraries(string dataBaseName, string listStaticName)
        {
            IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
            ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);
            ListDataWebPartExamplesModel model = new ListDataWebPartExamplesModel();
            // The true flag is the only difference from the Index calls above.
            model.ListItemLast = ListDataWebPartExamples.GetExampleListLastItems(dataBaseName, list, true);
            model.ListAllItems = ListDataWebPartExamples.GetExampleListAllItems(dataBaseName, list, true);
            model.ListItemsWithPages = ListDataWebPartExamples.GetExampleListItems(dataBaseName, list, true);
            model.AddItemForm = ListDataWebPartExamples.GetExampleUploadFile(dataBaseName, list);
            ViewBag.DataBaseName = dataBaseName;
            ViewBag.ListStaticName = listStaticName;
            ViewBag.ListTitle = list.Title;
            // Names the Index view explicitly so both actions share one template.
            return View("Index",model);
        }
    }
}

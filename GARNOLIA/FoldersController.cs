/*
 * Creates and deletes folders inside a list of either a data library or a document library. Both
 * POST actions first URL-decode rootFolder and source and build an AllDataFolderInfo from the
 * folder name and its parent. They then pick the library kind with Modules.ContainsDataLibrary,
 * find the list by its static name and call the folder operation on that library's AllData. After
 * that they clear the whole site cache and redirect back to the source page.
 * CheckAccessEditDataBase on every action checks the dataBaseName parameter before any of this
 * runs.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class FoldersController : Controller
    {
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddFolder(string dataBaseName, string source)
        {
            // source arrives URL-encoded; without it, the form returns to /_admin.
            ViewBag.Source = !String.IsNullOrEmpty(source) ? HttpUtility.UrlDecode(source) : "/_admin";

            return View(String.Empty);
        }

        [HttpPost]
        [CheckAccessEditDataBase("dataBaseName")]
        public ActionResult AddFolder(string dataBaseName, string listStaticName, string rootFolder, string source, string folderName)
        {
            // A missing rootFolder is passed on as an empty string rather than null.
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : String.Empty;
            string backUrl = !String.IsNullOrEmpty(source) ? HttpUtility.UrlDecode(source) : "/_admin";

            ViewBag.Source = backUrl;
            AllDataFolderInfo folderInfo = new AllDataFolderInfo(folderName, rootFolder);

            if (String.IsNullOrEmpty(folderName))
            {
                ModelState.AddModelError("", "Название папки не может быть пустым.");
                return View(folderName);
            }

            if (!FilesUtilites.IsTrueFolderName(folderName))
            {
                ModelState.AddModelError("", "Название папки не может содержать следующие знаки: . ~ \" # % & * : < > ? / \\ { | }..");
                return View(String.Empty);
            }

            // A name that is not a data library is taken as a document library. Both branches do
            // the same steps on different adapter types.
            if (Modules.ContainsDataLibrary(dataBaseName))
            {
                IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
                ListData list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);

                // If a folder with the same name and parent folder already exists, the form is
                // shown again with an error and nothing is added.
                if (dataLibrary.DataAdapter.AllData.ContainsFolder(list, folderInfo))
                {
                    ModelState.AddModelError("", "Папка с таким именем уже существует.");
                    // The cast to object makes folderName the view's model; View(string) would
                    // treat the string as a view name.
                    return View((object)folderName);
                }

                dataLibrary.DataAdapter.AllData.AddFolder(list, folderInfo);
            }
            else
            {
                IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
                ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

                if (documentLibrary.DataAdapter.AllData.ContainsFolder(list, folderInfo))
                {
                    ModelState.AddModelError("", "Папка с таким именем уже существует.");
                    return View((object)folderName);
                }

                documentLibrary.DataAdapter.AllData.AddFolder(list, folderInfo);
            }

            // The cache is cleared only after a folder has been added; every validation failure
            // returns earlier and leaves the cache as it is.
            SiteCache.ResetAllCache();
            return SiteUtilites.GetRedirect(backUrl);
        }

        [CheckAccessEditDataBase("dataBaseName")]
        [HttpPost]
        public ActionResult DeleteFolder(string dataBaseName, string listStaticName, string rootFolder, string source, string folderName)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : String.Empty;
            string backUrl = !String.IsNullOrEmpty(source) ? HttpUtility.UrlDecode(source) : "/_admin";

            // Unlike AddFolder, this action checks neither the folder name nor whether the folder
            // exists before calling DeleteFolder.
            AllDataFolderInfo folderInfo = new AllDataFolderInfo(folderName, rootFolder);

            if (Modules.ContainsDataLibrary(dataBaseName))
            {
                IDataLibraryAccess dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
                ListData list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);

                dataLibrary.DataAdapter.AllData.DeleteFolder(list, folderInfo);
            }
            else
            {
                IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
                ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);

                documentLibrary.DataAdapter.AllData.DeleteFolder(list, folderInfo);
            }

            // The cache is cleared after either branch, so cached pages stop showing the deleted
            // folder.
            SiteCache.ResetAllCache();
            return SiteUtilites.GetRedirect(backUrl);
        }
    }
}

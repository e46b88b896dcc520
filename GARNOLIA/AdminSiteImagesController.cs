/*
 * Admin pages that list, upload and delete site images inside a folder given by rootFolder. Each
 * action decodes rootFolder and maps null to an empty string, so the segment check and URL
 * building always get a string. Index returns one page of images plus the subfolders of the
 * current folder. Successful uploads and deletes clear the whole site cache before redirecting
 * back to the folder's image list.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    [AuthorizeAttribute]
    [CheckPermissionAttribute]
    public class AdminSiteImagesController : Controller
    {
        public ActionResult Index(string page, string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : String.Empty;

            PagerData pagerData = new PagerData(page, 30, 0, Request.Url.OriginalString);
            GetListItemsData data = new GetListItemsData() { PageIndex = pagerData.Page, ItemsInPage = pagerData.ItemsInPage };
            SiteImagesData[] items = SiteImages.Get(data, rootFolder);
            // TotalItemsCount is taken from data after SiteImages.Get has run, so the pager's
            // total depends on this order.
            pagerData.TotalItemsCount = data.TotalItemsCount;

            SiteImagesData[] folders = SiteImages.GetFolders(rootFolder);

            ViewBag.PagerData = pagerData;
            ViewBag.Folders = folders;
            ViewBag.RootFolder = rootFolder;

            return View(items);
        }

        public ActionResult AddItem(string dataBaseName, string listStaticName, string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : String.Empty;
            ViewBag.RootFolder = rootFolder;
            return View(new SiteImagesData());
        }

        [HttpPost]
        public ActionResult AddItem(HttpPostedFileBase file, bool replaceFile, string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : String.Empty;
            ViewBag.RootFolder = rootFolder;

            // A null file skips every check and save and goes straight to the redirect.
            if (file != null)
            {
                // Folder, name and duplicate checks run in that order. The first failure re-shows
                // the form with an error and stops before Save.
                if (!HasNoParentSegments(rootFolder))
                {
                    ModelState.AddModelError("", "Недопустимая папка");
                    return View();
                }
                if (!SiteImages.IsTrueFileName(file))
                {
                    ModelState.AddModelError("", @"Недопустимое имя файла или файл пуст. Имя файла не должно содержать следующие знаки: \ / : * ? "" < > | # { } % ~ &");
                    return View();
                }
                // Setting replaceFile bypasses the duplicate check, so an image with an existing
                // name is passed to Save.
                if (!replaceFile)
                {
                    if (SiteImages.Contains(file, rootFolder))
                    {
                        ModelState.AddModelError("", "Файл уже загружен");
                        return View();
                    }
                }
                SiteImages.Save(file, rootFolder);
                SiteCache.ResetAllCache();
            }

            return SiteUtilites.GetRedirect(URLsBuilder.GetUserImagesUrl(rootFolder));
        }

        [HttpPost]
        public ActionResult DeleteItem(string id, string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : String.Empty;

            long itemId;
            // If id does not parse as a long, nothing is deleted and the cache is left alone, yet
            // the redirect still happens.
            if (Int64.TryParse(id, out itemId))
            {
                SiteImages.Delete(itemId);
                SiteCache.ResetAllCache();
            }

            return SiteUtilites.GetRedirect(URLsBuilder.GetUserImagesUrl(rootFolder));
        }

        /// <summary>
        /// Splits on '/' and '\' and rejects the folder if any trimmed segment is "..". For
        /// example, "x\ .. \y" yields " .. ", which trims to ".." and fails. A folder of "" passes.
        /// </summary>
        private static bool HasNoParentSegments(string folder)
        {
            foreach (string part in folder.Split('/', '\\'))
            {
                if (part.Trim() == "..")
                    return false;
            }
            return true;
        }
    }
}

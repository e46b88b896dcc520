/*
 * Admin actions for site pages: a paged listing by folder, an add form and its save, delete, and
 * an edit form and its save. Each action that takes rootFolder URL-decodes it and turns null into
 * an empty string before use. The add and edit saves follow the same path: model validation, then
 * URL and uniqueness checks that gather every error before redisplaying the form, then the Pages
 * write, then the route table, sitemap and site cache are refreshed so the change is visible at
 * once.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    /// <summary>
    /// Определяет методы администрирования страниц
    /// </summary>
    [AuthorizeAttribute]
    [CheckPermission]
    public class AdminPagesController : Controller
    {
        /// <summary>
        /// Метод вывода страниц в административной части сайта
        /// </summary>
        /// <param name="page">Текущая страница отображения</param>
        public ActionResult Index(string page, string rootFolder)
        {
            // A missing rootFolder becomes an empty string, and that value is passed to both
            // Pages.Get and Pages.GetFolders.
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : string.Empty;

            PagerData pagerData = new PagerData(page, 30, 0, Request.Url.OriginalString);

            GetListItemsData getListItemsData = new GetListItemsData() 
            { 
                PageIndex = pagerData.Page,
                ItemsInPage = pagerData.ItemsInPage 
            };

            // Pages in the listing are sorted by Title.
            getListItemsData.QueryOrder.Add(new SQLQueryOrderByItem("Title"));

            // Besides returning the requested page of items, Pages.Get writes the overall count
            // into getListItemsData.TotalItemsCount, which the next line reads.
            PageData[] pages = Pages.Get(getListItemsData, rootFolder);
            pagerData.TotalItemsCount = getListItemsData.TotalItemsCount;

            // Subfolders of rootFolder are fetched separately and are not paged.
            PageData[] folders = Pages.GetFolders(rootFolder);

            ViewBag.PagerData = pagerData;
            ViewBag.Folders = folders;
            ViewBag.RootFolder = rootFolder;

            return View(pages);
        }

        /// <summary>
        /// Добавление страницы
        /// </summary>
        public ActionResult AddPage(string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : string.Empty;
            ViewBag.RootFolder = rootFolder;
            return View(new PageData());
        }

        [HttpPost]
        [ValidateInput(false)]
        /// <summary>
        /// Метод добавления страницы
        /// </summary>
        /// <param name="pageData">Данные страницы</param>
        public ActionResult AddPage(PageData pageData, string rootFolder)
        {
            // The decoded folder goes into ViewBag before validation, so the redisplayed form
            // keeps it on every error path.
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : string.Empty;
            ViewBag.RootFolder = rootFolder;

            if (!ModelState.IsValid)
                return View(pageData);

            // The page's static name is always copied from its title, so the name uniqueness check
            // below is really a check on the title.
            pageData.StaticName = pageData.Title;
            // Errors are collected rather than returned one by one, so the form shows every
            // problem at once.
            bool isError = false;

            if (Pages.IsAdminUrl(pageData.URL))
            {
                ModelState.AddModelError("", 
                    string.Format("Ссылка на страницу не может начинаться с '{0}'.", "/_admin"));
                isError = true;
            }

            if (Pages.Contains(pageData.StaticName))
            {
                ModelState.AddModelError("", "Страница с таким именем уже существует.");
                isError = true;
            }

            // The static name is passed along with the URL, the same way EditPage calls it.
            if (Pages.ContainsUrl(pageData.StaticName, pageData.URL))
            {
                ModelState.AddModelError("", "Страница с таким url уже существует.");
                isError = true;
            }

            if (isError)
                return View(pageData);
            
            // Web part ids are set on the page data before it is stored.
            ListDataWebPart.SetWebPartsIds(pageData);

            // The new page goes into the folder the user was browsing, or the empty folder when
            // none was given.
            pageData.Folder = rootFolder;
            long id = Pages.Add(pageData);
            
            // The routes are rebuilt only after Pages.Add, so the new page's URL is already stored
            // when routing is set up again.
            Routing.RegisterRoutes(RouteTable.Routes, true);
            SEO.SetupSiteMap(true);
            SiteCache.ResetAllCache();

            // After adding, the user goes straight to the edit form for the new id.
            return SiteUtilites.GetRedirect(URLsBuilder.GetEditPageUrl(id));
        }

        [HttpPost]
        /// <summary>
        /// Метод удаления страницы
        /// </summary>
        /// <param name="id">Id страницы</param>
        public ActionResult DeletePage(long id, string rootFolder)
        {
            rootFolder = rootFolder != null ? HttpUtility.UrlDecode(rootFolder) : string.Empty;

            // Deleting refreshes the sitemap and cache, and then goes back to the folder listing.
            Pages.Delete(id);

            SEO.SetupSiteMap(true);
            SiteCache.ResetAllCache();

            return SiteUtilites.GetRedirect(URLsBuilder.GetPagesUrl(rootFolder));
        }

        /// <summary>
        /// Форма редактирования страницы
        /// </summary>
        public ActionResult EditPage(long itemId, string isFullEdit)
        {
            PageData pageToEdit = Pages.Get(itemId);
            // The stored URL is decoded before it is shown in the form.
            pageToEdit.URL = HttpUtility.UrlDecode( pageToEdit.URL); 

            // Full edit mode is on only when the value is exactly "1"; null or any other value
            // turns it off.
            ViewBag.IsFullEdit = isFullEdit != null ? isFullEdit == "1" : false;
            ViewBag.RootFolder = pageToEdit.Folder;
            ViewBag.HTMLEditorScriptsDir = GARNOLIA.API.HTMLEditor.GetHTMLEditorScriptDir();
            ViewBag.HTMLEditorCSS = SiteConfig.CurrentSiteConfigsFromFile.HTMLEditorCSS;

            return View(pageToEdit);
        }

        [HttpPost]
        [ValidateInput(false)]
        /// <summary>
        /// Метод редактирования страницы
        /// </summary>
        /// <param name="pageData">Данные страницы</param>
        public ActionResult EditPage(PageData pageData, string isClose, string isFullEdit)
        {
            // ViewBag is filled before validation so the editor scripts and styles are there when
            // the form is shown again with errors.
            ViewBag.IsFullEdit = isFullEdit != null ? isFullEdit == "1" : false;
            ViewBag.RootFolder = pageData.Folder;
            ViewBag.HTMLEditorScriptsDir = GARNOLIA.API.HTMLEditor.GetHTMLEditorScriptDir();
            ViewBag.HTMLEditorCSS = SiteConfig.CurrentSiteConfigsFromFile.HTMLEditorCSS;

            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("", "Данные страницы введены не верно. Исправьте все замечания.");
                return View(pageData);
            }

            bool isError = false;

            if (Pages.IsAdminUrl(pageData.URL))
            {
                ModelState.AddModelError("",
                    string.Format("Ссылка на страницу не может начинаться с '{0}'.", "/_admin"));
                isError = true;
            }
   
            // Unlike AddPage, there is no name check here, and StaticName is kept as posted
            // instead of being copied from Title.
            if (Pages.ContainsUrl(pageData.StaticName, pageData.URL))
            {
                ModelState.AddModelError("", "Страница с таким url уже существует.");
                isError = true;
            }

            if (isError)
                return View(pageData);

            ListDataWebPart.SetWebPartsIds(pageData);

            Pages.Update(pageData);

            Routing.RegisterRoutes(RouteTable.Routes, true);
            SEO.SetupSiteMap(true);
            SiteCache.ResetAllCache();

            // A value of "True" in any letter case returns to the page's folder listing; any other
            // value reloads the edit form.
            if (isClose.Equals(bool.TrueString, System.StringComparison.OrdinalIgnoreCase))
                return SiteUtilites.GetRedirect(URLsBuilder.GetPagesUrl(pageData.Folder));

            return Redirect(URLsBuilder.GetEditPageUrl(pageData.Id));
        }
    }
}

/*
 * Admin actions for site patterns: listing them, building a new one from the current site's data,
 * deleting, downloading the pattern file, and restoring the site from a pattern. Patterns does the
 * storage work, and the controller only binds models, checks ModelState and picks the response. A
 * restore also hands the returned database list to the site configuration and rebuilds the routes.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    /// <summary>
    /// Определяет методы администрирования
    /// паттернов сайта
    /// </summary>
    [AuthorizeAttribute]
    [CheckPermission]
    public class AdminPatternsController : Controller
    {
        /// <summary>
        /// Метод вывода шаблонов сайтов
        /// в административной части сайта
        /// </summary>
        public ActionResult Index()
        {
            return View(Patterns.GetAllPatterns());
        }

        /// <summary>
        /// Метод вывода формы добавления
        /// нового паттерна сайта
        /// </summary>
        public ActionResult AddPattern()
        {
            // The add form starts from the current site's full data.
            return View(Patterns.GetFullSiteData());
        }

        [HttpPost]
        /// <summary>
        /// Метод добавления нового 
        /// паттерна сайта
        /// </summary>
        public ActionResult AddPattern(CreateSitePatternModel model)
        {
            if(!ModelState.IsValid)
                return View(model);

            // The bound model is turned into pattern data before it is stored.
            Patterns.CreateSitePattern(model.GetSitePatternData());

            return SiteUtilites.GetRedirect("/_admin/patterns");
        }

        [HttpPost]
        /// <summary>
        /// Метод удаления шаблона
        /// </summary>
        /// <param name="pattern">Название шаблона</param>
        public ActionResult DeletePattern(string pattern)
        {
            Patterns.DeletePattern(pattern);

            return SiteUtilites.GetRedirect("/_admin/patterns");
        }

        /// <summary>
        /// Метод скачивания шаблонов
        /// </summary>
        /// <param name="pattern">Название шаблона</param>
        public FileResult GetPattern(string pattern)
        {
            // The file path and the download name are looked up separately from the same pattern
            // name.
            string filepath = Patterns.GetPatternFilePath(pattern);
            string filename = Patterns.GetPatternFileName(pattern);

            // The generic binary type makes browsers save the file rather than display it.
            string contentType = "application/octet-stream";

            return File(
                filepath,
                contentType,
                filename);
        }

        /// <summary>
        /// Метод вывода
        /// формы восстановления
        /// сайта из шаблона
        /// </summary>
        public ActionResult RestoreFromPattern()
        {
            RestoreSitePatternModel model = new RestoreSitePatternModel();
            model.SetSitePatternsNames(Patterns.GetAllPatterns());

            return View(model);
        }

        [HttpPost]
        /// <summary>
        /// Метод восстановления сайта из
        /// шаблона
        /// </summary>
        public ActionResult RestoreFromPattern(RestoreSitePatternModel model, HttpPostedFileBase file)
        {
            // The pattern names are filled in before validation, so every view returned below has
            // the list.
            model.SetSitePatternsNames(Patterns.GetAllPatterns());

            if (ModelState.IsValid)
            {
                try
                {
                    // Attaching the uploaded file happens inside the try, so a failure here also
                    // ends in the general error message.
                    model.SetFileStream(file);
                    
                    DataBaseInfo[] dataBases;
                    // The restore returns the databases it brought in through the out parameter;
                    // these are added to the site configuration before the routes are rebuilt.
                    Patterns.RestoreSiteFromPattern(model, out dataBases);
                    SiteConfig.CurrentSiteConfigsFromFile.AddCustomDataBases(dataBases);
                    Routing.RegisterRoutes(RouteTable.Routes, true);

                    ViewBag.RestoreMessage = "Сайт успешно восстановлен из шаблона.";

                    // On success the same view is returned instead of a redirect, so the restore
                    // message in ViewBag is shown.
                    return View(model);
                }
                catch (System.Exception)
                {
                    // The exception itself is dropped, and the user sees only this general
                    // message.
                    ModelState.AddModelError("", "Не удалось восстановить сайт из шаблона.");
                }
            }

            return View(model);
        }
    }
}

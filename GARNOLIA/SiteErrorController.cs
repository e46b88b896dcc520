using System.Web.Mvc;

namespace GARNOLIA
{
    /// <summary>
    /// Страница ошибки сайта
    /// </summary>
    public class SiteErrorController : Controller
    {
        // GET: /error?errorId=
        public ActionResult Index(string errorId)
        {
            ViewBag.ErrorId = errorId;
            return View();
        }
    }
}

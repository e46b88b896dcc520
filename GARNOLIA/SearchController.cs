using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>
    /// Поиск по страницам сайта
    /// </summary>
    public class SearchController : Controller
    {
        // GET: /search?searchText=
        public ActionResult Index(string searchText)
        {
            ViewBag.SearchText = searchText;
            return View(GARNOLIASearch.Search(searchText));
        }
    }
}

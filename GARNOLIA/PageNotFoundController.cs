/*
 * Renders the default not-found view under MVC's HandleError filter.
 */
using System.Web.Mvc;

namespace GARNOLIA
{
    [HandleError]
    public class PageNotFoundController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }            
    }
}

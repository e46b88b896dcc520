/*
 * Renders the default view for the access-denied page, with no model.
 */
using System.Web.Mvc;

namespace GARNOLIA
{
    public class AccessDeniedController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}

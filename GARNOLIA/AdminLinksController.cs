/*
 * Admin page for authorized, permission-checked users that renders its default view without a
 * model.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminLinksController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}

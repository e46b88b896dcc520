/*
 * Redirects the admin root to the pages section; requires a signed-in user and the permission
 * attribute.
 */
using GARNOLIA.API;
using System;
using System.Web;
using System.Web.Mvc;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminController : Controller
    {
        public ActionResult Index()
        {
            return SiteUtilites.GetRedirect("/_admin/pages");
        }
    }
}

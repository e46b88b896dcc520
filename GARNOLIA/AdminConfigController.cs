/*
 * Admin controller for the configuration file; its single Index action returns the default view
 * without setting any data.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>Управление файлом конфигурации</summary>
    [CheckPermission]
    [System.Web.Mvc.Authorize]
    public class AdminConfigController : Controller
    {        
        public ActionResult Index()
        {
            return View();
        }
    }
}

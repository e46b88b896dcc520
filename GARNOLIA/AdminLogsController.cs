/*
 * Shows log entries fetched by Log.GetLogs for the given search text, returning both the entries
 * and the text through ViewBag.
 */
using GARNOLIA.API;
using System;
using System.Web;
using System.Web.Mvc;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminLogsController : Controller
    {
        public ActionResult Index(string searchText)
        {
            
            string[] logs = Log.GetLogs(searchText);
            // Passing the text back lets the view show the last search.
            ViewBag.LastSearchText = searchText;
            ViewBag.Logs = logs;

            return View();
        }

    }
}

/*
 * Builds the route table while holding its write lock. The order is: system routes, the log-off
 * route, one route per site page when the CMS is installed, and last a generic
 * {controller}/{action} route. MVC tries routes in the order they were added, so page URLs are
 * matched before the generic pattern.
 */
using System.Web.Mvc;
using System.Web.Routing;
using GARNOLIA.API;

namespace GARNOLIA
{
    public class Routing
    {
        /// <summary>
        /// Маршруты системных страниц, страниц сайта и действий контроллеров.
        /// </summary>
        /// <param name="reset"><c>true</c> - удалить прежние маршруты (страницы сайта изменились).</param>
        public static void RegisterRoutes(RouteCollection routes, bool reset)
        {
            // The write lock keeps requests from reading the table while reset clears and refills
            // it.
            using (routes.GetWriteLock())
            {
                if (reset)
                {
                    routes.Clear();
                }

                routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

                foreach (var route in GARNOLIAAPIConsts.ALL_SYSTEM_ROUTES)
                {
                    // ASP.NET rejects route URLs that start with '/', hence the trim.
                    routes.MapRoute(null, route.URL.TrimStart('/'), route.Defaults);
                }
                routes.MapRoute(null, URLsBuilder.URL_LOGOFF.TrimStart('/'), new { Controller = "AdminUsers", Action = "Logoff" });

                if (GARNOLIAInstall.IsCMSInstall())
                {
                    foreach (var page in Pages.GetAll())
                    {
                        // Slashes are trimmed at both ends, so for example "/about/" is mapped as
                        // "about".
                        routes.MapRoute(null, SEO.GetTruePageUrl(page.URL).Trim('/'), GARNOLIAAPIConsts.SITE_PAGES_DEFAULTS);
                    }
                }

                routes.MapRoute(null, "{controller}/{action}", GARNOLIAAPIConsts.SITE_PAGES_DEFAULTS);
            }
        }
    }
}

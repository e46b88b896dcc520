/*
 * Hooks the application life cycle. At start it configures the API without checking tables and
 * registers the routes; every request first goes through RequestChecker; unhandled errors are
 * logged unless they are 404s, then cleared and answered with a redirect.
 */
using System;
using System.Web;
using System.Web.Routing;
using GARNOLIA.API;

namespace GARNOLIA
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GARNOLIAConfig.StartUpConfig(false);
            Routing.RegisterRoutes(RouteTable.Routes, false);
        }

        protected void Application_BeginRequest()
        {
            RequestChecker.CheckRequest();
        }

        protected void Application_Error()
        {
            var httpException = Server.GetLastError() as HttpException;
            // Errors that are not an HttpException count as 500. A 404 goes to the fixed 404 page,
            // and any other code goes to the error URL built from that code.
            int code = httpException != null ? httpException.GetHttpCode() : 500;
            if (code != 404)
            {
                Errors.CheckError();
            }
            Server.ClearError();
            Response.Redirect(code == 404 ? GARNOLIAAPIConsts.SYSTEM_URL_404_ERROR.URL : URLsBuilder.GetErrorURL(code.ToString()));
        }
    }
}

using System.Web.Mvc;
using System.Web.Routing;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>
    /// Страницы супер пользователя (GARNOLIAAPIConsts.SA_ROUTES) открываются только ему, прочим - /accessdenied.
    /// </summary>
    public class CheckPermissionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var route = filterContext.RouteData.Route as Route;
            string url = route != null ? "/" + route.Url : filterContext.HttpContext.Request.Url.AbsolutePath;
            if (!Users.HasAccess(filterContext.HttpContext.User.Identity.Name, url))
            {
                filterContext.Result = new RedirectResult(URLsBuilder.URL_ACCESS_DENIED);
            }
        }
    }
}

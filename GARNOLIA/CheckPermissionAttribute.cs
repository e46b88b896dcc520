/*
 * An action filter that asks Users.HasAccess whether the current user name may open the checked
 * URL. If not, it sets a redirect to the access-denied URL as the result, which stops the action.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>
    /// Страницы супер пользователя (GARNOLIAAPIConsts.SA_ROUTES) открываются только ему, прочим - /accessdenied.
    /// Страница узнаётся по контроллеру и действию, каким бы адресом её ни открыли.
    /// </summary>
    public class CheckPermissionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var action = filterContext.ActionDescriptor;
            // Controller and action names are compared without regard to case. A new
            // RouteValueDictionary is built from each route's Defaults, so anonymous default
            // objects can be read by key.
            var saRoute = GARNOLIAAPIConsts.SA_ROUTES.FirstOrDefault(x =>
                string.Equals((string)new RouteValueDictionary(x.Defaults)["Controller"], action.ControllerDescriptor.ControllerName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals((string)new RouteValueDictionary(x.Defaults)["Action"], action.ActionName, StringComparison.OrdinalIgnoreCase));
            // If a super-user route matches, its own URL is checked, so another path that reaches
            // the same action gets the same verdict. Otherwise the request path itself is checked,
            // for example /_admin/users.
            string url = saRoute != null ? saRoute.URL : filterContext.HttpContext.Request.Url.AbsolutePath;
            if (!Users.HasAccess(filterContext.HttpContext.User.Identity.Name, url))
            {
                filterContext.Result = new RedirectResult(URLsBuilder.URL_ACCESS_DENIED);
            }
        }
    }
}

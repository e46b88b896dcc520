/*
 * An action filter that reads the library name from the action parameter named in its constructor.
 * If Users.HasAccessEditDataBase refuses the current user for that library, it sets a redirect to
 * the access-denied URL as the result, so the action itself does not run.
 */
using System;
using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>
    /// Библиотеку из параметра действия может изменять только пользователь с доступом к ней, прочим - /accessdenied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class CheckAccessEditDataBaseAttribute : ActionFilterAttribute
    {
        private readonly string _ParameterName;

        public CheckAccessEditDataBaseAttribute(string parameterName)
        {
            _ParameterName = parameterName;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            object dataBaseName;
            // If the parameter is missing or holds a non-string value, dataBaseName reaches the
            // access check as null.
            filterContext.ActionParameters.TryGetValue(_ParameterName, out dataBaseName);
            if (!Users.HasAccessEditDataBase(filterContext.HttpContext.User, dataBaseName as string))
            {
                filterContext.Result = new RedirectResult(URLsBuilder.URL_ACCESS_DENIED);
            }
        }
    }
}

/*
 * Logs site errors. The parameterless overload takes the current request's last server error,
 * unwraps it to its innermost exception and logs it as "Site error"; outside a request it does
 * nothing.
 */
using System;
using System.Web;
using System.Security.Principal;

namespace GARNOLIA.API
{
    public class Errors
    {
        public static void CheckError()
        {
            if (HttpContext.Current != null && HttpContext.Current.Server != null)
            {
                var err = HttpContext.Current.Server.GetLastError().GetBaseException();
                CheckError(err);
            }
        }

        public static void CheckError(Exception exception)
        {
            Log.Error("Site error", exception);
        }
    }

}

/*
 * Redirect helpers for the current HTTP request. One skips the redirect when the request is
 * already at the target path; the other uses a local "source" query parameter as the return URL
 * when present.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace GARNOLIA.API
{
    public class SiteUtilites
    {
        public static void Redirect(string redirectUrl)
        {
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
                Redirect(redirectUrl, HttpContext.Current.Request.Url.AbsolutePath);
        }

        public static void Redirect(string redirectUrl, string currentUrl)
        {
            if (HttpContext.Current != null && HttpContext.Current.Response != null)
                Redirect(redirectUrl, currentUrl, HttpContext.Current.Response);
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so "/Home" and "/home" still redirect;
        /// redirectUrl must not be null. HttpResponse.Redirect(url) ends the current response by
        /// default.
        /// </summary>
        public static void Redirect(string redirectUrl, string currentUrl, HttpResponse response)
        {
            if (!redirectUrl.Equals(currentUrl))
            {
                response.Redirect(redirectUrl);
            }
        }

        /// <summary>
        /// The source value is URL-decoded and used only if IsLocalUrl accepts it; otherwise the
        /// given url stays. For example, ?source=%2Fadmin redirects to /admin.
        /// </summary>
        public static RedirectResult GetRedirect(string url)
        {
            if (HttpContext.Current != null && HttpContext.Current.Request.QueryString.AllKeys.Contains("source"))
            {
                var source = HttpContext.Current.Request.QueryString["source"];
                if (!string.IsNullOrEmpty(source))
                {
                    var sourceUrl = HttpUtility.UrlDecode(source);
                    var urlHelper = new UrlHelper(HttpContext.Current.Request.RequestContext);
                    if (urlHelper.IsLocalUrl(sourceUrl))
                        url = sourceUrl;
                }
            }
            return new RedirectResult(url);
        }

    }
}

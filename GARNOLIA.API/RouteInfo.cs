/*
 * Finds the route data for any URI by giving the routing table a minimal HTTP context whose
 * request exposes only the URI's path. Routes are matched against "~" plus AbsolutePath with an
 * empty PathInfo, so the query string and host play no part.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace GARNOLIA.API.Controllers
{
    /// <summary>
    /// Данные маршрута для любой ссылки сайта
    /// </summary>
    public class RouteInfo
    {
        public static RouteData GetRouteData(Uri uri)
        {
            return RouteTable.Routes.GetRouteData(new UriHttpContext(uri));
        }

        /// <summary>
        /// Only Request is overridden; other members fall through to HttpContextBase, which throws
        /// NotImplementedException.
        /// </summary>
        private class UriHttpContext : HttpContextBase
        {
            private readonly HttpRequestBase _Request;

            public UriHttpContext(Uri uri)
            {
                _Request = new UriHttpRequest(uri);
            }

            public override HttpRequestBase Request
            {
                get { return _Request; }
            }
        }

        private class UriHttpRequest : HttpRequestBase
        {
            private readonly Uri _Uri;

            public UriHttpRequest(Uri uri)
            {
                _Uri = uri;
            }

            public override string AppRelativeCurrentExecutionFilePath
            {
                get { return "~" + _Uri.AbsolutePath; }
            }

            public override string PathInfo
            {
                get { return string.Empty; }
            }
        }
    }
}

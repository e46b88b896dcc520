/*
 * Exposes the master page named MasterPageMain through the cached loader. It also builds
 * page-parsing data from the current request's pagefor_ query parameters; outside a request the
 * page map is empty.
 */
using System.Collections.Generic;
using GARNOLIA.DataBase;
using System.Web;

namespace GARNOLIA.API
{
    public class MasterPageMainContent
    {
        public static MasterPageData Current 
        {
            get {
                return MasterPageContent.GetMasterPageContent("MasterPageMain");
            }
        }

        private static Dictionary<string, int> GetWebPartPages()
        {
            var currentWebPartsPages = new Dictionary<string, int>();
            if ((HttpContext.Current != null) && (HttpContext.Current.Request != null))
            {
                currentWebPartsPages = ListDataWebPartHelper.GetWebPartPages(HttpContext.Current.Request.QueryString);
            }
            return currentWebPartsPages;
        }

        private static ParsePageHTMLData GetParsePageHTMLData() 
        {
            return new ParsePageHTMLData() { WebPartsPages = GetWebPartPages() };
        }
    }
}

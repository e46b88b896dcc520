/*
 * Paging state for a list view: current page, page size, total item count and base URL. The page
 * count and the per-page links are derived from these.
 */
using GARNOLIA.DataBase;
using System;

namespace GARNOLIA.API
{
    public class PagerData
    {
        private const string URL_PARAM = "page";
        private int _PagesCount = int.MinValue;

        public PagerData(int page, int itemsInPage, int totalItemsCount, string startUrl)
        {
            Init(page, itemsInPage, totalItemsCount, startUrl);
        }

        /// <summary>
        /// Page text that is not a number falls back to page 1. Numbers are kept exactly as given,
        /// with no range check.
        /// </summary>
        public PagerData(string pageStr, int itemsInPage, int totalItemsCount, string startUrl)
        {
            int page;
            if (!int.TryParse(pageStr, out page)) page = 1;

            Init(page, itemsInPage, totalItemsCount, startUrl);
        }

        private void Init(int page, int itemsInPage, int totalItemsCount, string startUrl)
        {
            Page = page;
            ItemsInPage = itemsInPage;
            TotalItemsCount = totalItemsCount;
            StartUrl = startUrl;
        }

        public int Page
        {
            get;
            set;
        }

        public int ItemsInPage
        {
            get;
            set;
        }

        public int TotalItemsCount
        {
            get;
            set;
        }

        public string StartUrl
        {
            get;
            set;
        }

        public int PagesCount
        {
            get
            {
                // Rounds the division up. For example, 25 items at 10 per page gives 24/10 = 2.4,
                // truncated to 2, plus 1 = 3 pages. 0 items gives -0.1, truncated to 0, plus 1 = 1
                // page.
                _PagesCount = (int)((double)(TotalItemsCount - 1) / ItemsInPage) + 1;
                return _PagesCount;
            }
        }

        public string GetUrl(int page)
        {
            // A placeholder host turns a relative StartUrl into an absolute Uri that UriBuilder
            // can work with. PathAndQuery then drops that host again, so the result stays a
            // site-relative link carrying the "page" value passed to SetQueryParam.
            var host = new Uri("http://localhost");
            var curUrl = new Uri(host, StartUrl);
            var uriBuilder = new UriBuilder(curUrl);
            uriBuilder.SetQueryParam(URL_PARAM, page.ToString());
            return uriBuilder.Uri.PathAndQuery;
        }
    }
}

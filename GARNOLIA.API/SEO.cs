/*
 * Writes robots.txt and sitemap.xml into the site root directory, using the host name and root
 * directory from Config.Current. Each setup method leaves an existing file untouched unless reset
 * is set; with reset it deletes the file and builds it again. The robots file disallows each URL
 * in GARNOLIAAPIConsts.DISALLOW_URLS and points to the sitemap URL built from the host name. The
 * sitemap lists every page returned by Pages.GetAll. GetTruePageUrl separately brings a page URL
 * into the /path/ form.
 */
namespace GARNOLIA.API
{
    using GARNOLIA.DataBase;

    using System;
    using System.Text;
    using System.Web;
    using System.IO;

    public class SEO
    {
        public const string PAGE_URL_PATTERN = "/{0}/";

        public const string DEFAULT_PAGE_URL = "/";

        public static void ExecuteBasicSEOFunctions(bool reset = false)
        {
            SetupRobotsTxt(reset);
            SetupSiteMap(reset);
        }

        public static void SetupRobotsTxt(bool reset = false)
        {
            string robotTxtFilePath = GetRobotsTxtFilePath(Config.Current.SiteRootDir);
            SetupRobotsTxt(robotTxtFilePath, Config.Current.HostName, reset);
        }

        public static void SetupRobotsTxt(string robotTxtFilePath, string hostName, bool reset = false)
        {
            // With reset the old file is removed so the check below regenerates it. Without reset
            // an existing file is kept even after pages or disallow URLs change.
            if (reset && File.Exists(robotTxtFilePath))
            {
                File.Delete(robotTxtFilePath);
            }

            if (!File.Exists(robotTxtFilePath))
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("User-agent: *");
                foreach (string disallowUrl in GARNOLIAAPIConsts.DISALLOW_URLS)
                {
                    // Each entry is path-encoded; an empty entry produces a bare "Disallow: "
                    // line.
                    sb.AppendLine(string.Format("Disallow: {0}", GetTrueUrl(disallowUrl)));
                }

                string sitemapFileUrl = GetSitemapFileUrl(hostName);

                sb.AppendLine(string.Format("Sitemap: {0}", GetTrueUrl(sitemapFileUrl)));

                // Encoding.UTF8 makes WriteAllText put a byte-order mark at the start of the file.
                File.WriteAllText(robotTxtFilePath, sb.ToString(), Encoding.UTF8);
            }
        }

        public static void SetupSiteMap(bool reset = false)
        {
            string siteMapFilePath = GetSitemapFilePath(Config.Current.SiteRootDir);
            SetupSiteMap(siteMapFilePath, Config.Current.HostName, reset);
        }

        public static void SetupSiteMap(string siteMapFilePath, string hostName, bool reset = false)
        {
            if (reset && File.Exists(siteMapFilePath))
            {
                File.Delete(siteMapFilePath);
            }

            if (!File.Exists(siteMapFilePath))
            {
                StringBuilder sb = new StringBuilder();

                PageData[] pages = Pages.GetAll();

                // Every page gets the same weekly change frequency and priority 0.5.
                foreach (PageData page in pages)
                {
                    sb.AppendLine(string.Format("  <url>\r\n        <loc>{0}</loc>\r\n        <lastmod>{1}</lastmod>\r\n        <changefreq>{2}</changefreq>\r\n        <priority>{3}</priority>\r\n    </url>",
                        System.Security.SecurityElement.Escape(GetTrueUrl(string.Format("{0}/{1}", hostName.TrimEnd('/'), page.URL.TrimStart('/')))),
                        GetSitemapDate(page.ModifyDate),
                        "weekly",
                        "0.5"));
                }

                // With no pages the urlset element is written with an empty body.
                string siteMapFile = string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n\r\n<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">\r\n{0}\r\n</urlset>", sb);

                File.WriteAllText(siteMapFilePath, siteMapFile, Encoding.UTF8);
            }
        }

        public static void SetHostName(bool reset = false)
        {
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                string hostName = string.Format("{0}://{1}",
                                HttpContext.Current.Request.Url.Scheme,
                                HttpContext.Current.Request.Url.Authority);

                SetHostName(hostName, reset);
            }
        }

        public static void SetHostName(string hostName, bool reset = false)
        {
        }

        public static string GetTruePageUrl(string pageUrl)
        {
            // "/" returns as is, and null or empty map to the same default, so the root always
            // comes out as "/".
            if (pageUrl == "/")
            {
                return pageUrl;
            }

            if (string.IsNullOrEmpty(pageUrl))
            {
                return DEFAULT_PAGE_URL;
            }

            // Resolving against a placeholder base accepts both relative and absolute input.
            // AbsolutePath drops query and fragment and is percent-encoded. The pattern then wraps
            // the trimmed path in single slashes, so "news/today?p=2" becomes "/news/today/".
            Uri currentUrl = new Uri(new Uri("http://localhost"), pageUrl);

            return string.Format(PAGE_URL_PATTERN, currentUrl.AbsolutePath.Trim('/'));
        }

        private static string GetTrueUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            // Spaces and non-ASCII characters in the path are percent-encoded, so a space becomes
            // %20.
            return HttpUtility.UrlPathEncode(url);
        }

        private static string GetSitemapDate(DateTime date)
        {
            // Zero-padded year-month-day form, e.g. month 3 and day 5 become "-03-05"; time of day
            // and zone are dropped.
            return string.Format("{0}-{1}-{2}", date.Year.ToString("D4"), date.Month.ToString("D2"), date.Day.ToString("D2"));
        }

        private static string GetRobotsTxtFilePath(string siteRootDir)
        {
            // Trailing backslashes are trimmed before "/" is added, so a root ending in "\" does
            // not produce a doubled separator.
            return string.Format("{0}/{1}", siteRootDir.TrimEnd('\\'), "robots.txt");
        }

        private static string GetSitemapFilePath(string siteRootDir)
        {
            return string.Format("{0}/{1}", siteRootDir.TrimEnd('\\'), "sitemap.xml");
        }

        private static string GetSitemapFileUrl(string hostName)
        {
            // Trailing slashes on the host are trimmed, so the URL has a single slash before
            // sitemap.xml.
            return string.Format("{0}/{1}", hostName.TrimEnd('/'), "sitemap.xml");
        }
    }
}

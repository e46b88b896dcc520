namespace GARNOLIA
{
    /// <summary>
    /// Класс, определяющий методы классов администрирования SEO
    /// </summary>
    [System.Web.Mvc.AuthorizeAttribute]
    [CheckPermission]
    public class AdminSEOController : System.Web.Mvc.Controller
    {
        /// <summary>
        /// Метод вывода параметров SEO
        /// </summary>
        public System.Web.Mvc.ActionResult Index()
        {
            this.ViewBag.HostName = SiteConfig.CurrentSiteConfigsFromFile.HostName;
            return this.View();
        }

        /// <summary>
        /// Метод обновления имени хоста сайта
        /// </summary>
        /// <param name="hostName">Имя хоста сайта</param>
        [System.Web.Mvc.HttpPostAttribute]
        public System.Web.Mvc.ActionResult UpdateHostName(string hostName)
        {
            SiteConfig.CurrentSiteConfigsFromFile.HostName = hostName;
            GARNOLIAConfig.StartUpConfig(false);
            return API.SiteUtilites.GetRedirect("/_admin/seo");
        }

        /// <summary>
        /// Метод полного обновления SEO сайта
        /// </summary>
        [System.Web.Mvc.HttpPostAttribute]
        public System.Web.Mvc.ActionResult UpdateAll()
        {
            API.SEO.ExecuteBasicSEOFunctions(true);
            return API.SiteUtilites.GetRedirect("/_admin/seo");
        }

        /// <summary>
        /// Метод обновляет файл robots.txt
        /// </summary>
        [System.Web.Mvc.HttpPostAttribute]
        public System.Web.Mvc.ActionResult UpdateRobotTXT()
        {
            API.SEO.SetupRobotsTxt(true);
            return API.SiteUtilites.GetRedirect("/_admin/seo");
        }

        /// <summary>
        /// Метод обновляет файл sitemap.xml
        /// </summary>
        [System.Web.Mvc.HttpPostAttribute]
        public System.Web.Mvc.ActionResult UpdateSiteMap()
        {
            API.SEO.SetupSiteMap(true);
            return API.SiteUtilites.GetRedirect("/_admin/seo");
        }
    }
}

namespace GARNOLIA.API
{
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;

    using GARNOLIA.DataBase;
    using GARNOLIA.DataBase.ListsValues;
    using GARNOLIA.API.Controllers;

    public class RequestChecker
    {
        /// <summary>
        /// Пока сайт не установлен, все запросы идут на страницу установки.
        /// </summary>
        public static void CheckRequest()
        {
            if (!GARNOLIAInstall.IsCMSInstall())
            {
                SiteUtilites.Redirect(URLsBuilder.URL_INSTALL);
            }
        }
    }
}

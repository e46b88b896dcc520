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
        /// Одна проверка подключения на запрос: установленный сайт запускает ежедневную очистку,
        /// пока сайт не установлен, все запросы идут на страницу установки.
        /// </summary>
        public static void CheckRequest()
        {
            if (GARNOLIAInstall.IsCMSInstall())
            {
                Services.Run();
            }
            else
            {
                SiteUtilites.Redirect(URLsBuilder.URL_INSTALL);
            }
        }
    }
}

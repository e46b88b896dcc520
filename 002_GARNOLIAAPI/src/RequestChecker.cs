namespace GARNOLIA.API
{
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;

    using GARNOLIA.DataBase;
    using GARNOLIA.DataBase.ListsValues;
    using GARNOLIA.API.Controllers;
    using GARNOLIA.DataControllers;
    using GARNOLIA.DataControllers.Filters;

    public class RequestChecker
    {
        public static void CheckRequest()
        {
        }
    }
}

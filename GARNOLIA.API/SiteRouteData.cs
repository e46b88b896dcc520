namespace GARNOLIA.Common
{
    /// <summary>
    /// Ссылка системной страницы и ее значения по умолчанию (контроллер, действие, параметры)
    /// </summary>
    public class SiteRouteData
    {
        public SiteRouteData(string url, object defaults)
        {
            URL = url;
            Defaults = defaults;
        }

        public string URL { get; private set; }
        public object Defaults { get; private set; }
    }
}

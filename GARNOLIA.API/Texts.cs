namespace GARNOLIA.API
{
    public class Texts
    {
        /// <summary>
        /// Текст из ресурсов сайта для текущей культуры.
        /// </summary>
        public static string GetText(string key)
        {
            return Resources.Get(key);
        }
    }
}

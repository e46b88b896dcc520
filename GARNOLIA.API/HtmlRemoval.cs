/*
 * Removes every run from '<' to the next '>' in the text, and null gives an empty string; a '<'
 * with no closing '>' stays.
 */
using System.Text.RegularExpressions;

namespace GARNOLIA.API
{
    public class HtmlRemoval
    {
        private static readonly Regex HTML_TAG = new Regex("<[^>]*>", RegexOptions.Compiled);

        /// <summary>
        /// Удаляет теги HTML из текста.
        /// </summary>
        public static string ClearHTMLTags(string html)
        {
            return HTML_TAG.Replace(html ?? string.Empty, string.Empty);
        }
    }
}

/*
 * Passes XSLT text through unchanged; TransformData calls it before loading the stylesheet.
 */
using HtmlAgilityPack;
using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class ListDataWebPartParser
    {
        public static string Parse(string xslt)
        {
            return xslt;
        }
    }
}

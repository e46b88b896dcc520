/*
 * Exposes the configured HTML editor scripts directory from Config.Current.
 */
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class HTMLEditor
    {
        public static string GetHTMLEditorScriptDir()
        {
            return Config.Current.HTMLEditorScriptsDir;
        }
    }
}

/*
 * Display name attribute whose text is looked up by key through Texts.GetText once, when the
 * attribute instance is constructed.
 */
using System.ComponentModel;

namespace GARNOLIA.API
{
    public class DisplayCustomAttribute : DisplayNameAttribute
    {
        public DisplayCustomAttribute(string recourceKey)
        {
            DisplayNameValue = Texts.GetText(recourceKey);
        }
    }
}

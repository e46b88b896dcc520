/*
 * Carries page numbers keyed by web part id, starting as an empty dictionary.
 */
using System.Collections.Generic;

namespace GARNOLIA.API
{
    public class ParsePageHTMLData
    {
        public ParsePageHTMLData() 
        {
            WebPartsPages = new Dictionary<string, int>();
        }

        public Dictionary<string, int> WebPartsPages { get; set; }
    }
}

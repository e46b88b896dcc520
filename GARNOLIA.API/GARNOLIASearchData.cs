/*
 * Holds one search hit: the page title and URL, the quoted snippet, and its 1-based position in
 * the results.
 */
using System;

namespace GARNOLIA.API
{
    public class GARNOLIASearchData
    {
        public string Url { get; set; }

        public string Title { get; set; }

        public string ContentFound { get; set; }

        public int Index { get; set; }
    }
}

/*
 * Runs a full-text search over pages. Search splits the query into space-separated words and
 * builds a SQLinq query that asks for each word in the title or in one of the content fields. The
 * matching pages come from Pages.GetByQuery. ParsePageSearch then checks each page again in memory
 * on HTML-stripped text, picks one field to quote from, cuts a snippet around the first matching
 * word and numbers the kept results from 1. Null or empty input returns an empty array before any
 * query runs.
 */
using System;
using System.Collections.Generic;
using SQLinq;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class GARNOLIASearch
    {
        /// <summary>
        /// A text made only of spaces passes this check but yields no words, so no Where condition
        /// is added and every page is fetched; ParsePageSearch then finds no word in any field and
        /// returns an empty array.
        /// </summary>
        public static GARNOLIASearchData[] Search(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return new GARNOLIASearchData[] { };

            var findPages = SearchPages(searchText);

            return ParsePageSearch(findPages, searchText);
        }

        private static PageData[] SearchPages(string searchText)
        {
            var searchQuery = GetSearchQuery(searchText);
            return Pages.GetByQuery(searchQuery);
        }


        /// <summary>
        /// Each word adds its own Where condition, chained onto the same query object, and that
        /// condition is an OR over the title and all content fields.
        /// </summary>
        private static SQLinq<PageData> GetSearchQuery(string searchText)
        {
            var sqlinqQuery = new SQLinq<PageData>();
            var words = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var word in words)
            {
                sqlinqQuery = sqlinqQuery.Where(x => x.Title.Contains(word)
                        || x.MainContent.Contains(word)
                        || x.Content1.Contains(word)
                        || x.Content2.Contains(word)
                        || x.Content3.Contains(word)
                        || x.Content4.Contains(word)
                        || x.Content5.Contains(word)
                        || x.Content6.Contains(word)
                        || x.Content7.Contains(word)
                    );
            }
            return sqlinqQuery;
        }

        /// <summary>
        /// Matching here ignores case, runs on text with tags removed, and counts a field as a hit
        /// if it contains any one of the words. Fields are tried in a fixed order: Content4,
        /// MainContent, Content1 to Content3, then Content5 to Content7. The first hit supplies
        /// ContentFound. A page whose only hit is its title is kept with ContentFound left unset. A
        /// page with no hit anywhere after tag removal is dropped.
        /// </summary>
        private static GARNOLIASearchData[] ParsePageSearch(PageData[] searchPages, string searchText)
        {
            var searchResult = new List<GARNOLIASearchData>();
            var index = 0;
            foreach (var page in searchPages)
            {
                var isPageAdded = true;
                var pageData = new GARNOLIASearchData();

                pageData.Title = page.Title;
                pageData.Url = page.URL;

                if (IsContainsText(page.Content4, searchText))
                    pageData.ContentFound = GetContentFound(page.Content4, searchText);
                else if (IsContainsText(page.MainContent, searchText))
                    pageData.ContentFound = GetContentFound(page.MainContent, searchText);
                else if (IsContainsText(page.Content1, searchText))
                    pageData.ContentFound = GetContentFound(page.Content1, searchText);
                else if (IsContainsText(page.Content2, searchText))
                    pageData.ContentFound = GetContentFound(page.Content2, searchText);
                else if (IsContainsText(page.Content3, searchText))
                    pageData.ContentFound = GetContentFound(page.Content3, searchText);
                else if (IsContainsText(page.Content5, searchText))
                    pageData.ContentFound = GetContentFound(page.Content5, searchText);
                else if (IsContainsText(page.Content6, searchText))
                    pageData.ContentFound = GetContentFound(page.Content6, searchText);
                else if (IsContainsText(page.Content7, searchText))
                    pageData.ContentFound = GetContentFound(page.Content7, searchText);
                else if (!IsContainsText(page.Title, searchText))
                    isPageAdded = false;

                if (isPageAdded)
                {
                    // Index grows only for pages that are kept, so the numbers stay 1, 2, 3 even
                    // when some fetched rows are skipped.
                    pageData.Index = ++index;
                    searchResult.Add(pageData);
                }

            }
            return searchResult.ToArray();
        }

        /// <summary>
        /// Null or empty text never matches; otherwise one word found anywhere in the tag-stripped
        /// text is enough.
        /// </summary>
        private static bool IsContainsText(string text, string searchText)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            text = HtmlRemoval.ClearHTMLTags(text);
            var words = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var word in words)
                if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) != -1)
                    return true;

            return false;
        }

        /// <summary>
        /// Takes the words in query order and uses the position of the first one found; if none is
        /// found the window starts from position 0.
        /// </summary>
        private static string GetContentFound(string text, string searchText)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            text = HtmlRemoval.ClearHTMLTags(text);
            var words = searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var firstCharIndex = 0;
            foreach (var word in words)
            {
                if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    firstCharIndex = text.IndexOf(word, StringComparison.OrdinalIgnoreCase);
                    break;
                }
            }

            var result = string.Empty;
            var startIndex = 0;

            // Let S be the start offset and L the length, taken as 10 and 30 here for
            // illustration. A 100-character text with the match at 40 gives startIndex 30. The
            // window 30..59 fits, so the result is "..." + 30 characters + "...". The leading
            // "..." is added whenever the match is at or after S, including exactly at S where
            // startIndex is 0.
            if (text.Length > GARNOLIAAPIConsts.SEARCH_CONTENT_FOUND_LENGTH_INDEX)
            {
                startIndex = firstCharIndex < GARNOLIAAPIConsts.SEARCH_CONTENT_FOUND_START_INDEX ? 0 : firstCharIndex - GARNOLIAAPIConsts.SEARCH_CONTENT_FOUND_START_INDEX;
                result += firstCharIndex < GARNOLIAAPIConsts.SEARCH_CONTENT_FOUND_START_INDEX ? string.Empty : "...";
                // If the window would run past the end, the rest of the text from startIndex is
                // returned with no trailing "...", so the snippet can be shorter than L.
                if (startIndex + GARNOLIAAPIConsts.SEARCH_CONTENT_FOUND_LENGTH_INDEX > text.Length)
                {
                    result += text.Substring(startIndex);
                }
                else
                {
                    result += text.Substring(startIndex, GARNOLIAAPIConsts.SEARCH_CONTENT_FOUND_LENGTH_INDEX);
                    result += "...";
                }
            }
            else
            {
                // A text no longer than L is returned whole with no ellipsis, wherever the match
                // lies.
                result += text;
            }
            return result;
        }
    }

}

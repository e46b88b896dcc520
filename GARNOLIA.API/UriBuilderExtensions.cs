/*
 * Provides string joining and query-string editing for UriBuilder. SetQueryParam parses the
 * current query into a NameValueCollection and replaces the values of one key. It then flattens
 * the collection into key-value pairs, URL-encodes each pair and joins them with "&" through
 * ToConcatenatedString. For example, query a=1&a=2&b=3 with SetQueryParam("a", "5") becomes
 * a=5&b=3.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

namespace GARNOLIA.API
{
    public static class EnumerableExtensions
    {
        public static string ToConcatenatedString<T>(this IEnumerable<T> source,
            Func<T, string> stringSelector)
        {
            return ToConcatenatedString(source, stringSelector, string.Empty);
        }

        public static string ToConcatenatedString<T>(this IEnumerable<T> source,
            Func<T, string> stringSelector, string separator)
        {
            var sb = new StringBuilder();
            // The separator goes only between items: "x", "y", "z" with "," give "x,y,z", and an
            // empty source gives an empty string.
            bool notFirst = false;

            foreach (T item in source)
            {
                if (notFirst)
                {
                    sb.Append(separator);
                }

                sb.Append(stringSelector(item));
                notFirst = true;
            }

            return sb.ToString();
        }
    }

    public static class UriBuilderExtensions
    {
        public static UriBuilder SetQueryParam(this UriBuilder uri, string key, string value)
        {
            NameValueCollection query = uri.ParseQuery();

            // Set drops every existing value for the key, so a repeated key ends up with the
            // single new value.
            query.Set(key, value);

            // A pair with a null key, which a bare segment such as ?flag parses into, is written
            // as its encoded value alone.
            string newQuery = query.AsKeyValuePairs()
                .ToConcatenatedString(pair =>
                    pair.Key == null ? HttpUtility.UrlEncode(pair.Value) : HttpUtility.UrlEncode(pair.Key) + "=" + HttpUtility.UrlEncode(pair.Value), "&");

            uri.Query = newQuery;

            return uri;
        }

        public static IEnumerable<KeyValuePair<string, string>> GetQueryParams(this UriBuilder uri)
        {
            NameValueCollection query = uri.ParseQuery();

            return query.AsKeyValuePairs();
        }

        private static IEnumerable<KeyValuePair<string, string>> AsKeyValuePairs(this NameValueCollection collection)
        {
            foreach (string key in collection.AllKeys)
            {
                // Yields one pair per value, so a key repeated in the query produces several
                // pairs.
                foreach (string value in collection.GetValues(key))
                {
                    yield return new KeyValuePair<string, string>(key, value);
                }
            }
        }

        private static NameValueCollection ParseQuery(this UriBuilder uri)
        {
            return HttpUtility.ParseQueryString(uri.Query);
        }
    }
}

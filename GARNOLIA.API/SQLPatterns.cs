/*
 * Format pattern for a WHERE clause that compares a bracketed column name with a single-quoted
 * value.
 */
namespace GARNOLIA.API
{
    public class SQLPatterns
    {
        public const string SQL_QUERY_WHERE_PATTERN = "[{0}] = '{1}'";
    }
}

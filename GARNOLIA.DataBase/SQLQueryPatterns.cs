/*
 * Holds the format strings that SQL text is assembled from: value literals, bracketed names,
 * clause keywords, and guarded CREATE TABLE and ALTER TABLE statements that only run when the
 * table or column is absent.
 */
namespace GARNOLIA.DataBase
{
    internal class SQLQueryPatterns
    {
        internal const string SQL_NULL = "NULL";

        /// <summary>
        /// N marks a Unicode literal; GetValue doubles single quotes before filling it.
        /// </summary>
        internal const string VALUE_STRING_PATTERN = "N'{0}'";

        /// <summary>
        /// A .NET custom format with a 24-hour clock and no fractional seconds.
        /// </summary>
        internal const string SQL_DATE_PATTERN = "yyyy-MM-dd HH:mm:ss";
        internal const string COLUMN_PATTERN = "[{0}]";
        internal const string TOP_PATTERN = "TOP {0}";
        internal const string FROM_PATTERN = "FROM {0}";
        internal const string WHERE_PATTERN = "WHERE {0}";
        internal const string WHERE_ITEM_PATTERN = "{0} {1} {2}";
        internal const string WHERE_CHILDRENS_PATTERN = "({0})";
        internal const string ORDERBY_PATTERN = "ORDER BY {0}";

        internal const string INSERT_COLUMNS_PATTERN = "({0})";
        internal const string INSERT_VALUES_PATTERN = "VALUES ({0})";

        internal const string UPDATE_VALUE_PATTERN = "{0} = {1}";

        internal const string SQL_QUERY_CHECK_EXISTS_TABEL_PATTERN = "IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'{0}') AND type in (N'U')) BEGIN {1} END;";
        internal const string SQL_QUERY_CREATE_TABEL_PATTERN = "CREATE TABLE {0}";
        /// <summary>
        /// Placeholders start at {1}, so string.Format must get at least five arguments or it
        /// throws FormatException.
        /// </summary>
        internal const string SQL_QUERY_CREATE_TABEL_IDENTITY_PATTERN = "({1} {2} IDENTITY (1, 1) {3}, CONSTRAINT [PK_{4}] PRIMARY KEY CLUSTERED ({1} ASC)";

        internal const string SQL_QUERY_CHECK_EXISTS_COLUMN_PATTERN = "IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN {2} END;";
        internal const string SQL_QUERY_CREATE_COLUMN_PATTERN = "ALTER TABLE {0} ADD {1} {2} {3};";
    }
}

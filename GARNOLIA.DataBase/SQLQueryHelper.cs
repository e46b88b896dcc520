/*
 * Turns caller-supplied names and where-element lists into SQL Server text. Column names are
 * stripped of surrounding spaces and brackets, then re-bracketed with any inner ']' doubled. Table
 * references are cut down to a bare name, and where-element lists are flattened recursively into
 * one string. All methods are static and share no state.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.DataBase
{
    internal class SQLQueryHelper
    {
        /// <summary>
        /// Получить имя колонки в формате SQL [имя_колонки]
        /// </summary>
        /// <param name="column">Имя колонки</param>
        /// <returns></returns>
        internal static string GetTrueColumnName(string column)
        {
            // Stripping first keeps an already bracketed name from being wrapped twice, and
            // doubling ']' afterwards keeps it inside the new brackets. Example: " [a]b] " trims
            // to "a]b", escapes to "a]]b" and returns "[a]]b]".
            column = GetClearColumn(column);
            column = string.Format(SQLQueryPatterns.COLUMN_PATTERN, column.Replace("]", "]]"));

            return column;
        }

        /// <summary>
        /// Получить имена колонок в формате SQL [имя_колонки]
        /// </summary>
        /// <param name="columns">Колонки</param>
        /// <returns></returns>
        internal static string[] GetTrueColumnsNames(string[] columns)
        {
            return columns.Select(x => GetTrueColumnName(x)).ToArray();
        }

        /// <summary>
        /// Получить SQL запрос реальной колонки
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        internal static string GetClearColumn(string column)
        {
            return column.Trim().Trim('[', ']');
        }

        /// <summary>
        /// Получить SQL запрос сортировки
        /// </summary>
        /// <param name="orderBy"></param>
        /// <returns></returns>
        internal static string GetOrderBySQL(List<SQLQueryOrderByItem> orderBy)
        {
            // string.Join calls ToString on each item, so the clause text comes from that type; an
            // empty list gives an empty string.
            return string.Join(", ", orderBy);
        }

        /// <summary>
        /// Получить SQL запрос where
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        internal static string GetWhereSQL(List<SQLQueryWhereElement> items)
        {
            List<string> whereItems = new List<string>();
            string childrenStr;
            foreach (SQLQueryWhereElement child in items)
            {
                if (child is SQLQueryWhereItem)
                {
                    whereItems.Add(child.ToSQL());
                }
                else if (child is SQLQueryWhereItemString)
                {
                    whereItems.Add(child.ToSQL());
                }
                else if (child is SQLQueryWhereCondition)
                {
                    whereItems.Add(child.ToSQL());
                }
                else if (child is SQLQueryWhereItems)
                {
                    // Nested groups recurse and are wrapped in parentheses, so a group of two
                    // parts p1 and p2 becomes "(p1 p2)".
                    childrenStr = GetWhereSQL(((SQLQueryWhereItems)child).Items);
                    whereItems.Add(string.Format("({0})", childrenStr));
                }
            }

            // Parts are joined with a single space and nothing else, so no AND or OR is inserted
            // here; elements of any other type are skipped.
            return string.Join(" ", whereItems);
        }

        internal static string GetTableName(string table)
        {
            string tableName = table.Trim();

            // Example: "dbo.[Users] u" loses the alias at the first space, keeps the text after
            // the first dot, then loses its brackets, giving "Users".
            if (tableName.Contains(" "))
            {
                tableName = tableName.Substring(0, tableName.IndexOf(" "));
            }

            if (tableName.Contains("."))
            {
                tableName = tableName.Substring(tableName.IndexOf(".") + 1, tableName.Length - (tableName.IndexOf(".") + 1));
            }

            tableName = tableName.Trim('[', ']');

            return tableName;
        }

        internal static string GetColumnName(string column)
        {
            string columnName = column.Trim();
            columnName = columnName.Trim('[', ']');
            return columnName;
        }
    }
}

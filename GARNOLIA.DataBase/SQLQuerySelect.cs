/*
 * Builds a SELECT statement from a column list, optional ORDER BY items, and the table and WHERE
 * list inherited from the base class. Parse turns an SQLinq result into this form. Its columns,
 * where text and sort items can then be extended, for example with AddQueryWhereConditionAnd,
 * before ToSQL renders the final string.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// SELECT колонки FROM таблица WHERE ... ORDER BY ...
    /// </summary>
    public class SQLQuerySelect : SQLQueryWhere
    {
        public SQLQuerySelect(string table)
            : base(table)
        {
            Columns = new List<SQLQueryColumn>();
            OrderBy = new List<SQLQueryOrderByItem>();
        }

        public List<SQLQueryColumn> Columns { get; set; }
        public List<SQLQueryOrderByItem> OrderBy { get; set; }

        public static SQLQuerySelect Parse(SQLinq.SQLinqResult result)
        {
            // The SQLinq table text passes through GetTableName before it is stored, and ToSQL
            // later passes it through GetTrueColumnName.
            var query = new SQLQuerySelect(SQLQueryHelper.GetTableName(result.Table));
            query.Columns.AddRange(result.Select.Select(x => new SQLQueryColumn(x)));
            if (!string.IsNullOrEmpty(result.Where))
            {
                // The SQLinq where text is kept word for word as one element and is not split or
                // encoded.
                query.Where.Add(new SQLQueryWhereItemString(result.Where));
            }
            query.OrderBy.AddRange(result.OrderBy.Select(x => new SQLQueryOrderByItem(x)));
            return query;
        }

        public override string ToSQL()
        {
            // string.Join calls SQLQueryColumn.ToString on each column, so "*" stays bare and
            // every other name is converted.
            string sql = string.Format("SELECT {0} {1}{2}", string.Join(", ", Columns),
                string.Format(SQLQueryPatterns.FROM_PATTERN, GetTableSQL()), GetWhereSQL());
            // The ORDER BY clause is added only when there is at least one sort item.
            if (OrderBy.Count > 0)
            {
                sql += " " + string.Format(SQLQueryPatterns.ORDERBY_PATTERN, SQLQueryHelper.GetOrderBySQL(OrderBy));
            }
            return sql + ";";
        }
    }
}

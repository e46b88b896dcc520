/*
 * Builds a DELETE statement from the table and the inherited WHERE list. With no conditions, the
 * text has no WHERE clause and applies to every row of the table.
 */
namespace GARNOLIA.DataBase
{
    /// <summary>
    /// DELETE FROM таблица WHERE ...;
    /// </summary>
    public class SQLQueryDelete : SQLQueryWhere
    {
        public SQLQueryDelete(string table)
            : base(table)
        {
        }

        public override string ToSQL()
        {
            return string.Format("DELETE {0}{1};", string.Format(SQLQueryPatterns.FROM_PATTERN, GetTableSQL()), GetWhereSQL());
        }
    }
}

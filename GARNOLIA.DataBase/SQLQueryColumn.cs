/*
 * Wraps a column name for SQL output and sends it through SQLQueryHelper.GetTrueColumnName when
 * rendered. The implicit conversion lets a plain string be used wherever a column is expected.
 */
namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Колонка SQL запроса
    /// </summary>
    public class SQLQueryColumn
    {
        public SQLQueryColumn(string column)
        {
            SQLColumn = column;
        }

        /// <summary>
        /// Имя колонки, как оно задано
        /// </summary>
        public string SQLColumn { get; private set; }

        public static implicit operator SQLQueryColumn(string column)
        {
            return new SQLQueryColumn(column);
        }

        public override string ToString()
        {
            // The bare "*" wildcard is returned as is and never goes through GetTrueColumnName.
            return SQLColumn == "*" ? SQLColumn : SQLQueryHelper.GetTrueColumnName(SQLColumn);
        }
    }
}

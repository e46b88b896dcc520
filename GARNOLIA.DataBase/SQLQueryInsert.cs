/*
 * Builds an INSERT statement from a table name, a list of column names and a list of values. ToSQL
 * pairs columns and values only by position, so both lists must be filled in the same order and
 * with the same count. Each value renders itself through SQLQueryInsertValue.ToSQL.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// INSERT INTO таблица (колонки) VALUES (значения);
    /// </summary>
    public class SQLQueryInsert
    {
        public SQLQueryInsert(string table)
        {
            Table = table;
            Columns = new List<string>();
            Values = new List<SQLQueryInsertValue>();
        }

        public string Table { get; set; }
        public List<string> Columns { get; set; }
        public List<SQLQueryInsertValue> Values { get; set; }

        public string ToSQL()
        {
            // The table name goes through the same GetTrueColumnName conversion as the column
            // names.
            return string.Format("INSERT INTO {0} {1} {2};", SQLQueryHelper.GetTrueColumnName(Table),
                string.Format(SQLQueryPatterns.INSERT_COLUMNS_PATTERN, string.Join(", ", SQLQueryHelper.GetTrueColumnsNames(Columns.ToArray()))),
                string.Format(SQLQueryPatterns.INSERT_VALUES_PATTERN, string.Join(", ", Values.Select(x => x.ToSQL()))));
        }
    }
}

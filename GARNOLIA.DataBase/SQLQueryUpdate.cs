/*
 * Builds an UPDATE statement that sets each listed column to its encoded value, limited by the
 * inherited WHERE conditions. With no conditions, every row of the table is updated.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// UPDATE таблица SET значения WHERE ...;
    /// </summary>
    public class SQLQueryUpdate : SQLQueryWhere
    {
        public SQLQueryUpdate(string table)
            : base(table)
        {
            Values = new List<SQLQueryUpdateValue>();
        }

        public List<SQLQueryUpdateValue> Values { get; set; }

        public override string ToSQL()
        {
            // The lambda's static type is SQLQueryUpdateValue, so x.ToSQL calls that class's
            // hiding method and yields "column = value" pairs, not bare values.
            return string.Format("UPDATE {0} SET {1}{2};", GetTableSQL(), string.Join(", ", Values.Select(x => x.ToSQL())), GetWhereSQL());
        }
    }
}

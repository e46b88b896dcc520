/*
 * Extends an insert value with a target column so that it renders as an assignment. ToSQL hides
 * the base method rather than overriding it, so the assignment form appears only when the call is
 * made through this type.
 */
namespace GARNOLIA.DataBase
{
    /// <summary>
    /// [колонка] = значение
    /// </summary>
    public class SQLQueryUpdateValue : SQLQueryInsertValue
    {
        public SQLQueryUpdateValue(string column, object value, SQLColumnType type)
            : base(value, type)
        {
            Column = column;
        }

        public string Column { get; set; }

        public new string ToSQL()
        {
            // base.ToSQL encodes only the value, and the pattern places it after the converted
            // column name.
            return string.Format(SQLQueryPatterns.UPDATE_VALUE_PATTERN, SQLQueryHelper.GetTrueColumnName(Column), base.ToSQL());
        }
    }
}

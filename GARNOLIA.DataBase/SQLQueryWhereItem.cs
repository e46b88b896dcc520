/*
 * Compares one column with a value. SQLQueryValue encodes the value according to Type, while
 * Compare is inserted as given, so any operator text can be used.
 */
namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Сравнение колонки со значением: [колонка] сравнение значение
    /// </summary>
    public class SQLQueryWhereItem : SQLQueryWhereElement
    {
        public SQLQueryWhereItem()
        {
            // The parameterless constructor only sets equality as the default. Column and Value
            // stay null until they are assigned.
            Compare = "=";
        }

        public SQLQueryWhereItem(SQLQueryColumn column, object value, SQLColumnType type = SQLColumnType.String, string compare = "=")
        {
            Column = column;
            Value = value;
            Type = type;
            Compare = compare;
        }

        public SQLQueryColumn Column { get; set; }
        public string Compare { get; set; }
        public object Value { get; set; }
        public SQLColumnType Type { get; set; }

        public override string ToSQL()
        {
            // Column is written through SQLQueryColumn.ToString, so its name is converted unless
            // it is "*".
            return string.Format(SQLQueryPatterns.WHERE_ITEM_PATTERN, Column, Compare, SQLQueryValue.GetEncodeValue(Value, Type));
        }
    }
}

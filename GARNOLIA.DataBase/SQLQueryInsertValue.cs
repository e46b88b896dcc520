using System;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Значение для вставки; записывается по своему типу, тип колонки берется только для null
    /// </summary>
    public class SQLQueryInsertValue
    {
        public SQLQueryInsertValue(object value, SQLColumnType type)
        {
            Value = value is DBNull ? null : value;
            Type = type;
        }

        public object Value { get; set; }
        public SQLColumnType Type { get; set; }

        public string ToSQL()
        {
            return SQLQueryValue.GetEncodeValue(Value, Value == null ? Type : AllDataColumns.GetColumnType(Value));
        }
    }
}

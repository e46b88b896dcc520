/*
 * Renders a value as a SQL literal. Null becomes NULL, and numbers that parse are written unquoted
 * in invariant culture. Everything else, including dates, becomes an N'...' string with single
 * quotes doubled, after optional HTML encoding.
 */
using System;
using System.Globalization;
using System.Web;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Хелпер, преобразующий значения для SQL в строку
    /// </summary>
    public class SQLQueryValue
    {
        public static string GetEncodeValue(object value, SQLColumnType type)
        {
            return GetValue(value, type, true);
        }

        /// <summary>
        /// Получить строку для SQL запроса
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static string GetValue(object value, SQLColumnType type, bool encode = false)
        {
            if (value == null)
            {
                return SQLQueryPatterns.SQL_NULL;
            }

            if (type == SQLColumnType.DateTime)
            {
                // The cast throws InvalidCastException when the DateTime type is paired with any
                // other kind of value.
                value = GetSQLDate((DateTime)value);
            }
            else if (type == SQLColumnType.Int || type == SQLColumnType.Float)
            {
                string numberText = Convert.ToString(value, CultureInfo.InvariantCulture);
                // Example: 3.5 yields 3.5 unquoted, but double.NaN gives "NaN", which decimal
                // rejects, so it falls through and becomes N'NaN'.
                if (IsNumber(numberText))
                {
                    if (encode)
                    {
                        return HttpUtility.HtmlEncode(numberText);
                    }
                    else
                    {
                        return numberText;
                    }
                }

                value = encode ? HttpUtility.HtmlEncode(numberText) : numberText;
            }
            else if (encode)
            {
                // Example with encode on: "a<b" becomes N'a&lt;b'.
                value = HttpUtility.HtmlEncode(value);
            }

            string valueText = Convert.ToString(value) ?? string.Empty;
            // Doubling quotes keeps text such as O'Brien inside the literal as N'O''Brien'.
            return string.Format(SQLQueryPatterns.VALUE_STRING_PATTERN, valueText.Replace("'", "''"));
        }

        /// <summary>
        /// Получить дату в формате для SQL
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string GetSQLDate(DateTime date)
        {
            return date.ToString(SQLQueryPatterns.SQL_DATE_PATTERN);
        }

        private static bool IsNumber(string text)
        {
            decimal number;
            // Accepts a sign, a decimal point, an exponent and surrounding spaces but not group
            // separators; values beyond decimal's range, like "1E+30", fail.
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}

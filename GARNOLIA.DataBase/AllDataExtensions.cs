/*
 * Turns the parameters of an SQLinq result into SqlParameter objects, keeping each key as the
 * parameter name. Null and string values are HTML-encoded, so a null is sent as an empty string,
 * not as DBNull.
 */
using System.Collections.Generic;
using System.Linq;

using SQLinq;

using System.Data.SqlClient;
using System.Web;

namespace GARNOLIA.DataBase
{
    internal static class AllDataExtensions
    {
        internal static SqlParameter[] GetSQLParametrs(this SQLinqResult result)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            foreach (var p in result.Parameters)
            {
                // Строки сравниваются с хранимыми (кодированными в HTML), остальные значения передаются со своим типом
                object value = p.Value == null || p.Value is string ? GetEncodeValue(p.Value) : p.Value;
                parameters.Add(new SqlParameter(p.Key, value));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// A non-null value is turned into text with ToString before encoding. A null gives an
        /// empty string.
        /// </summary>
        private static string GetEncodeValue(object value)
        {
            if (value != null)
            {
                return GetEncodeValue(value.ToString());
            }

            return string.Empty;
        }

        private static string GetEncodeValue(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }
    }
}

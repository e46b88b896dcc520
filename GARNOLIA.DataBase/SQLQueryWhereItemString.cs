/*
 * Holds ready-made WHERE text that is written out exactly as given, with no encoding, such as the
 * where string taken from an SQLinq result.
 */
namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Готовый текст условия where
    /// </summary>
    public class SQLQueryWhereItemString : SQLQueryWhereElement
    {
        public SQLQueryWhereItemString(string sql)
        {
            SQL = sql;
        }

        public string SQL { get; set; }

        public override string ToSQL()
        {
            return SQL;
        }
    }
}

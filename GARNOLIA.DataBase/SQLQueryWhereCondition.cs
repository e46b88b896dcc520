/*
 * Joins WHERE elements with a connector. It renders the enum member's name in upper case, so a
 * member named Or is written as "OR".
 */
namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Связка условий: AND или OR
    /// </summary>
    public class SQLQueryWhereCondition : SQLQueryWhereElement
    {
        public SQLQueryWhereCondition(SQLQueryCondition condition)
        {
            Condition = condition;
        }

        public SQLQueryCondition Condition { get; set; }

        public override string ToSQL()
        {
            return Condition.ToString().ToUpperInvariant();
        }
    }
}

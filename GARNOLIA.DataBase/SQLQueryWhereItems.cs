/*
 * Gathers nested WHERE elements into a single element that renders as a sub-expression through
 * SQLQueryHelper.GetWhereSQL. The list is kept by reference, so items added to it later still show
 * up in the output.
 */
using System.Collections.Generic;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Группа условий в скобках
    /// </summary>
    public class SQLQueryWhereItems : SQLQueryWhereElement
    {
        public SQLQueryWhereItems()
            : this(new List<SQLQueryWhereElement>())
        {
        }

        public SQLQueryWhereItems(List<SQLQueryWhereElement> items)
        {
            Items = items;
        }

        public List<SQLQueryWhereElement> Items { get; set; }

        public override string ToSQL()
        {
            return string.Format(SQLQueryPatterns.WHERE_CHILDRENS_PATTERN, SQLQueryHelper.GetWhereSQL(Items));
        }
    }
}

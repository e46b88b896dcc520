/*
 * Base class for the SELECT, UPDATE and DELETE builders. It holds the table name and an ordered
 * list of WHERE elements, and subclasses build their text from GetTableSQL and GetWhereSQL.
 */
using System.Collections.Generic;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Запрос с условием where (select, update, delete)
    /// </summary>
    public abstract class SQLQueryWhere
    {
        protected SQLQueryWhere(string table)
        {
            Table = table;
            Where = new List<SQLQueryWhereElement>();
        }

        public string Table { get; set; }
        public List<SQLQueryWhereElement> Where { get; set; }

        public void AddQueryWhereConditionAnd(SQLQueryWhereElement queryWhere)
        {
            // Adding a condition with AND is handed to GetListItemsData. It works on a copy of the
            // current list, and its resulting list then replaces Where, so the old list object is
            // not passed in.
            var data = new GetListItemsData(new List<SQLQueryWhereElement>(Where), null);
            data.AddQueryWhereConditionAnd(queryWhere);
            Where = data.QueryWhere;
        }

        public abstract string ToSQL();

        public override string ToString()
        {
            return ToSQL();
        }

        protected string GetTableSQL()
        {
            return SQLQueryHelper.GetTrueColumnName(Table);
        }

        protected string GetWhereSQL()
        {
            // An empty list produces no clause at all. Otherwise a leading space separates the
            // clause from the text before it.
            return Where.Count == 0 ? string.Empty
                : " " + string.Format(SQLQueryPatterns.WHERE_PATTERN, SQLQueryHelper.GetWhereSQL(Where));
        }
    }
}

/*
 * Holds the columns of a ListValues table and keeps its rows in step with them. Column names are
 * unique: adding a name already present throws. A new column gets a null value appended to every
 * existing row, so each row keeps one value per column. Lookups throw when a name is missing,
 * while CheckAndGetColumn adds the column first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.DataBase.ListsValues
{
    /// <summary>
    /// Содержит столбцы таблицы.
    /// </summary>
    public class ListColumnCollection
    {
        /// <summary>
        /// Owning table whose rows receive a value for each added column.
        /// </summary>
        private ListValues _ListValues;
        public ListColumnCollection(ListValues listValues)
        {
            _ListValues = listValues;
            Items = new List<ListColumn>();
        }

        /// <summary>
        /// Получить все столбцы.
        /// </summary>
        public List<ListColumn> Items { get; set; }

        /// <summary>
        /// Exact, case-sensitive name match.
        /// </summary>
        public bool ContainsColumn(string columnName)
        {
            return Items.Where(x => x.Name == columnName).Count() > 0;
        }

        /// <summary>
        /// Добавить новый столбец.
        /// </summary>
        public ListColumn AddColumn(string columnName)
        {
            if (ContainsColumn(columnName))
            {
                throw new Exception("Column already exists.");
            }

            ListColumn col = new ListColumn(columnName);

            Items.Add(col);

            AddColumnValuesToAllRows(col);

            return col;
        }

        /// <summary>
        /// Получить столбец.
        /// </summary>
        public ListColumn GetColumn(string columnName)
        {
            var cols = Items.Where(x => x.Name == columnName);
            if (cols.Count() > 0)
            {
                return cols.First();
            }
            throw new Exception("Column not found.");
        }

        public ListColumn CheckAndGetColumn(string columnName)
        {
            if (!ContainsColumn(columnName))
            {
                AddColumn(columnName);
            }
            return GetColumn(columnName);
        }

        /// <summary>
        /// Gives each existing row a value for the new column, null until it is filled.
        /// </summary>
        private void AddColumnValuesToAllRows(ListColumn column)
        {
            foreach (var values in _ListValues.Rows)
            {
                values.Values.Add(new ListValue(null, column));
            }
        }
    }
}

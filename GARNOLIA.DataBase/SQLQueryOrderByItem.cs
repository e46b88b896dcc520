/*
 * Splits an ORDER BY fragment into a column and an optional direction. ToString then writes it
 * back with the column converted by GetTrueColumnName.
 */
using System;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Колонка сортировки, с необязательным ASC или DESC
    /// </summary>
    public class SQLQueryOrderByItem
    {
        public SQLQueryOrderByItem(string column)
        {
            Column = column.Trim();
            // Example: "Name desc" ends with " DESC" when case is ignored, so Direction becomes
            // "DESC" (upper case, from the array) and Column becomes "Name". The suffix counts
            // only after a space, so a column named just "Desc" stays a column.
            foreach (string direction in new[] { "ASC", "DESC" })
            {
                if (Column.EndsWith(" " + direction, StringComparison.OrdinalIgnoreCase))
                {
                    Direction = direction;
                    // Removing the direction leaves a trailing space, and Trim removes it.
                    Column = Column.Substring(0, Column.Length - direction.Length).Trim();
                }
            }
        }

        public string Column { get; set; }
        public string Direction { get; set; }

        public override string ToString()
        {
            string column = SQLQueryHelper.GetTrueColumnName(Column);
            // Direction is null when no suffix was given, and then only the column is written.
            return Direction == null ? column : column + " " + Direction;
        }
    }
}

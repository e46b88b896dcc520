/*
 * Builds a read-only view of one list row. Each column becomes a ViewListItemData with name,
 * display title, type and value, and the row's Folder string is kept alongside. It mirrors
 * EditListItemModel.Parse but adds titles instead of a system flag.
 */
using System.Collections.Generic;
using GARNOLIA.DataBase.ListsValues;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class ViewListItemModel
    {
        public static ViewListItemModel Parse(ListValueCollection row, ListData list)
        {
            List<ViewListItemData> parsedItems = new List<ViewListItemData>();
            foreach (var column in row.Columns.Items)
            {
                var columnName = column.Name;
                var item = new ViewListItemData();
                item.Column = columnName;
                // A column defined in the list supplies both type and title. Otherwise, system
                // columns get their built-in type and all other columns get Unknown. In both of
                // those cases, the raw column name serves as the title.
                if (list.ContainsColumn(columnName))
                {
                    var listColumn = list.GetColumn(columnName);
                    item.Type = listColumn.Type;
                    item.ColumnTitle = listColumn.Title;
                }
                else if (AllDataColumns.IsSystemColumn(columnName))
                {
                    item.Type = AllDataColumns.GetSystemColumnType(columnName);
                    item.ColumnTitle = columnName;
                }
                else
                {
                    item.Type = SQLColumnType.Unknown;
                    item.ColumnTitle = columnName;
                }
                item.Value = row[column];

                parsedItems.Add(item);
            }

            // Folder comes from the row's "Folder" entry and is converted with ToString.
            return new ViewListItemModel() { Folder = row["Folder"].Value.ToString(), Items = parsedItems.ToArray() };
        }

        public ViewListItemData[] Items
        {
            get;
            set;
        }

        public string Folder
        {
            get;
            set;
        }
    }
}

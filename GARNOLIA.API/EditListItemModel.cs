/*
 * Builds an edit view of one list row by turning each of its columns into an EditListItemData and
 * reading the row's Folder value.
 */
using System.Collections.Generic;
using GARNOLIA.DataBase.ListsValues;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class EditListItemModel
    {
        public static EditListItemModel Parse(ListValueCollection row, ListData list)
        {
            List<EditListItemData> parsedItems = new List<EditListItemData>();
            // Type lookup order is: a column defined in the list wins, then a system column's
            // built-in type, otherwise Unknown. For example, a system column that the list also
            // defines takes the list's type.
            foreach (var column in row.Columns.Items)
            {
                var columnName = column.Name;
                var item = new EditListItemData();
                item.Column = columnName;
                // IsSystem comes from the column name alone, whichever branch below supplies the
                // Type.
                item.IsSystem = AllDataColumns.IsSystemColumn(columnName);
                if (list.ContainsColumn(columnName))
                {
                    var listColumn = list.GetColumn(columnName);
                    item.Type = listColumn.Type;
                }
                else if (AllDataColumns.IsSystemColumn(columnName))
                {
                    item.Type = AllDataColumns.GetSystemColumnType(columnName);
                }
                else item.Type = SQLColumnType.Unknown;
                item.Value = row[column];

                parsedItems.Add(item);
            }

            // Folder is read through the "Folder" key of the same row and converted with ToString.
            return new EditListItemModel() { Folder = row["Folder"].Value.ToString(), Items = parsedItems.ToArray() };
        }

        public EditListItemData[] Items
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

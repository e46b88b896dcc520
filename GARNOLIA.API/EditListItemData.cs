/*
 * One column of a list item prepared for editing: the column name, its value, its SQLColumnType
 * and whether it is a system column. EditListItemModel.Parse fills it.
 */
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class EditListItemData
    {
        public string Column
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        public SQLColumnType Type
        {
            get;
            set;
        }

        public bool IsSystem
        {
            get;
            set;
        }
    }
}

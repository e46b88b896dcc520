/*
 * One column of a list item prepared for display: the internal name, the title shown to the user,
 * the value and the SQLColumnType. ViewListItemModel.Parse fills it.
 */
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class ViewListItemData
    {
        public string Column
        {
            get;
            set;
        }

        public string ColumnTitle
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
    }
}

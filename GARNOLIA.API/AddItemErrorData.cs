/*
 * Holds a form row's values and its error messages, starting with a fresh row from
 * ListValues.GetRow and an empty error array.
 */
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA.API
{
    public class AddItemErrorData
    {
        public AddItemErrorData() 
        {
            Values = ListValues.GetRow();
            Errors = new string[0];
        }

        public ListValueCollection Values { get; set; }

        public string[] Errors { get; set; }
    }
}

/*
 * Form data for a list: a numeric Id, a StaticName, and a Title that RequiredCustom requires to be
 * non-empty.
 */
using GARNOLIA.DataBase;
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class ListDataModel
    {
        public int Id
        {
            get;
            set;
        }

        public string StaticName
        {
            get;
            set;
        }

        [RequiredCustom]
        public string Title
        {
            get;
            set;
        }
    }
}

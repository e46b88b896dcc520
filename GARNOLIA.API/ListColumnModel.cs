/*
 * Form data for a list column. Title is required. Type is required and must parse as an
 * SQLColumnType name, ignoring case. StaticName is not validated here.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class ListColumnModel
    {
        public ListColumnModel()
        {
            // New columns are shown in the view unless the form turns this off.
            ShowInView = true;
        }

        [RequiredCustom]
        public string Title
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
        [CheckAllDataColumnType]
        public string Type
        {
            get;
            set;
        }

        public bool ShowInView
        {
            get;
            set;
        }
    }
}

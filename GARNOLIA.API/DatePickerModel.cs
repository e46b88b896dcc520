/*
 * Holds an Id and a Class string for a date picker. IsID reports whether an Id was given.
 */
namespace GARNOLIA.API
{
    public class DatePickerModel
    {
        public string Id
        {
            get;
            set;
        }

        public string Class
        {
            get;
            set;
        }

        /// <summary>
        /// True only when Id is neither null nor empty.
        /// </summary>
        public bool IsID
        {
            get
            {
                return !string.IsNullOrEmpty(Id);
            }
        }
    }
}

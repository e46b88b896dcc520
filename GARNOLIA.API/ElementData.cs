/*
 * Carries database, list, item and folder names of a request; IsValid needs only non-null database
 * and list names.
 */
namespace GARNOLIA.API
{
    public class ElementData
    {
        public string DataBaseName { get; set; }
        public string ListName { get; set; }
        public string ItemId { get; set; }
        public string RootFolder { get; set; }

        public bool IsValid()
        {
            return DataBaseName != null && ListName != null;
        }
    }
}

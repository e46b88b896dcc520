/*
 * A plain container for three settable strings: Title, Head and Content.
 */
namespace GARNOLIA.API
{
    public class ViewPageDataModel
    {
        public string Title { get; set; }
        public string Head { get; set; }
        public string Content { get; set; }
    }
}

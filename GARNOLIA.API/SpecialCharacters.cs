/*
 * HTML numeric entities for a right-pointing angle quotation mark and a non-breaking space.
 */
namespace GARNOLIA.API
{
    public class SpecialCharacters
    {
        public const string ANGLE_QUOTATION = "&#187;";
        public const string NO_BRAKE_SPACE= "&#160;";
    }
}

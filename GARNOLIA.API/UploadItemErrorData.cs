/*
 * Holds upload error messages, starting as an empty array rather than null.
 */
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class UploadItemErrorData
    {
        public UploadItemErrorData()
        {
            Errors = new string[0];
        }

        public string[] Errors { get; set; }
    }
}

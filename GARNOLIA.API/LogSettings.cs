/*
 * Holds the log file path, the size in bytes that triggers rotation, and the number of backups
 * kept.
 */
namespace GARNOLIA.API
{
    public class LogSettings
    {

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public long FilesCount { get; set; }
    }

}

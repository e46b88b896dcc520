/*
 * Static file-path helpers: one creates a file's parent directory and reports the result as a bool
 * instead of throwing, and two test strings against fixed sets of forbidden characters.
 */
using System;
using System.IO;

namespace GARNOLIA.API
{
    public class FilesUtilites
    {
        private static readonly char[] BAD_URL_CHARS = "~\"#%&*:<>?\\{|}".ToCharArray();
        /// <summary>
        /// Same set as BAD_URL_CHARS plus '.' and '/'; for example "docs" passes, while "a/b" and
        /// "v1.2" fail.
        /// </summary>
        private static readonly char[] BAD_FOLDER_NAME_CHARS = ".~\"#%&*:<>?/\\{|}".ToCharArray();

        /// <summary>
        /// Создает папку файла, если ее нет.
        /// </summary>
        /// <returns><c>true</c>, если папка есть.</returns>
        public static bool CheckDirForFile(string filePath)
        {
            try
            {
                // The path is made absolute first, so a relative path resolves against the current
                // directory.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsTrueUrlPath(string url)
        {
            // A null url throws here, because IndexOfAny is called on it directly.
            return url.IndexOfAny(BAD_URL_CHARS) < 0;
        }

        public static bool IsTrueFolderName(string folderName)
        {
            return folderName.IndexOfAny(BAD_FOLDER_NAME_CHARS) < 0;
        }
    }
}

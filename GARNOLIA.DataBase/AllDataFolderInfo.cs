/*
 * Splits and joins slash-separated folder paths, where a folder is described by its own name and
 * its parent path. A full path has its outer slashes trimmed and is cut at its last slash, so
 * "/a/b/c/" has parent "a/b" and name "c". FullFolder joins the two parts again, so "a/b" and "c"
 * give "a/b/c".
 */
using System;

namespace GARNOLIA.DataBase
{
    public class AllDataFolderInfo
    {
        public AllDataFolderInfo(string fullFolder)
        {
            this.Name = GetFolderName(fullFolder);
            this.ParentFolder = GetParentFolder(fullFolder);
        }

        public AllDataFolderInfo(string folderName, string folder)
        {
            this.Name = folderName;
            this.ParentFolder = folder;
        }

        public string Name { get; set; }
        public string ParentFolder { get; set; }

        public string FullFolder
        {
            get
            {
                return GetFullFolderName(Name, ParentFolder);
            }
        }

        /// <summary>
        /// An empty or null parent gives the bare name; a leading slash on the parent is dropped,
        /// so "/a" and "b" give "a/b".
        /// </summary>
        public static string GetFullFolderName(string folderName, string folder)
        {
            if (!string.IsNullOrEmpty(folder))
            {
                return string.Format("{0}/{1}", folder.TrimStart('/'), folderName);
            }
            return folderName;
        }

        /// <summary>
        /// Throws on null. A path that is empty, made only of slashes, or has no inner slash has no
        /// parent, so the result is an empty string.
        /// </summary>
        public static string GetParentFolder(string folder)
        {
            if (folder == null)
            {
                throw new Exception("Folder name is empty.");
            }
            folder = folder.Trim('/');
            if (string.IsNullOrEmpty(folder))
            {
                return string.Empty;
            }
            if (!folder.Contains("/"))
            {
                return string.Empty;
            }
            int slashIndex = -1;
            for (int i = folder.Length - 1; i >= 0; i--)
            {
                if (folder[i] == '/') 
                {
                    slashIndex = i;
                    break;
                }            
            }
            return folder.Substring(0, slashIndex);
        }

        /// <summary>
        /// Trims the path the same way as GetParentFolder, then returns the part after the last
        /// slash, or the whole trimmed path when there is no slash.
        /// </summary>
        public static string GetFolderName(string folder)
        {
            if (folder == null)
            {
                throw new Exception("Folder name is empty.");
            }
            folder = folder.Trim('/');
            if (string.IsNullOrEmpty(folder))
            {
                return string.Empty;
            }
            if (!folder.Contains("/"))
            {
                return folder;
            }
            int slashIndex = -1;
            for (int i = folder.Length - 1; i >= 0; i--)
            {
                if (folder[i] == '/')
                {
                    slashIndex = i;
                    break;
                }
            }
            return folder.Substring(slashIndex + 1);
        }
    }
}

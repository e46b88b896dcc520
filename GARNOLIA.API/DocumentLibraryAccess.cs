/*
 * Stores uploaded files on disk and records each one as a row in a document list, with URL, name,
 * file path and folder columns. The disk folder and the URL both come from a configured root, the
 * database name, the list name and the folder path. SaveFile looks for an existing row with the
 * same name and folder, so a repeat upload overwrites the file and updates that row. DeleteFile
 * marks only the row; the disk file is removed later, by CheckFiles or by the Clear methods, which
 * read file paths from deleted rows before the rows are cleared.
 */
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace GARNOLIA.API
{
    // Работа с библиотекой документов: списки с колонками документов, файлы на диске
    public class DocumentLibraryAccess : DataLibraryAccess, IDocumentLibraryAccess
    {
        /// <summary>
        /// IsTrueFileName rejects names containing any of these characters, which cover both path
        /// separators and the URL-special characters, since the name goes into a disk path and into
        /// a URL.
        /// </summary>
        private static readonly char[] BAD_FILE_NAME_CHARS = "\\/:*?\"<>|#{}%~&".ToCharArray();

        public DocumentLibraryAccess(string connectionString, string databaseName)
            : base(connectionString, databaseName)
        {
        }

        /// <summary>
        /// Adds each document column the list lacks and keeps columns it already has, then creates
        /// the list, so IsDocument is true for it afterwards.
        /// </summary>
        public void AddDocumentLibrary(ListData documentLibrary)
        {
            foreach (var column in GARNOLIAAPIConsts.ALL_DOCUMENT_COLUMN_NAMES)
            {
                if (!documentLibrary.ContainsColumn(column.StaticName))
                {
                    documentLibrary.AddColumn(new ListColumnBase { StaticName = column.StaticName, Title = column.Title, Type = column.Type });
                }
            }
            DataAdapter.Lists.AddList(documentLibrary);
        }

        /// <summary>
        /// A null file or one with zero-length content is rejected before the name is checked.
        /// </summary>
        public bool IsTrueFileName(HttpPostedFileBase file)
        {
            return file != null && file.ContentLength > 0 && IsTrueFileName(file.FileName);
        }

        public bool IsTrueFileName(string fileName)
        {
            // Example: "report.pdf" passes, while "a/b.txt" and "50%.doc" fail; null and empty
            // fail too.
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(BAD_FILE_NAME_CHARS) < 0;
        }

        /// <summary>
        /// Checks the list rows only, matching by name and folder; whether the file is on disk is
        /// not checked.
        /// </summary>
        public bool FileExists(HttpPostedFileBase file, ListData list, string rootFolder)
        {
            return FileExists(file.FileName, list, rootFolder);
        }

        public bool FileExists(string fileName, ListData list, string rootFolder)
        {
            return GetFileItem(fileName, list, rootFolder) != null;
        }

        public bool FileExists<T>(HttpPostedFileBase file, string rootFolder)
        {
            return FileExists(file.FileName, DataAdapter.Lists.GetList<T>(), rootFolder);
        }

        public bool FileExists<T>(string fileName, string rootFolder)
        {
            return FileExists(fileName, DataAdapter.Lists.GetList<T>(), rootFolder);
        }

        public long SaveFile(HttpPostedFileBase file, ListData list, string dataBaseName, string rootFolder)
        {
            return SaveFile(file.InputStream, file.FileName, list, dataBaseName, rootFolder);
        }

        /// <summary>
        /// Записывает файл в папку библиотеки и добавляет его элемент, или обновляет элемент файла с тем же именем.
        /// </summary>
        public long SaveFile(Stream file, string fileName, ListData list, string dataBaseName, string rootFolder)
        {
            // A null folder becomes empty, so the stored Folder value and the lookup in
            // GetFileItem use the same value.
            rootFolder = rootFolder ?? string.Empty;
            string filesDir = GetListFilesDir(list.StaticName, dataBaseName, rootFolder);
            try
            {
                // If the directory cannot be created, the error is rethrown as an Exception
                // carrying the directory path, with the original as inner exception.
                Directory.CreateDirectory(filesDir);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(GARNOLIAAPIConsts.FILES_DIRECTORY_IS_BAD_PATTERN, filesDir), ex);
            }
            string filePath = GetListFilePath(filesDir, fileName);
            // File.Create replaces any existing file at this path, so a second upload with the
            // same name overwrites the first.
            using (var stream = File.Create(filePath))
            {
                file.CopyTo(stream);
            }

            // The row with the same name and folder is reused, which keeps one row per file; with
            // no match, a new empty row is used.
            ListValueCollection item = GetFileItem(fileName, list, rootFolder) ?? ListValues.GetRow();
            item[GARNOLIAAPIConsts.DOCUMENT_COLUMN_URL_NAME].Value = GetListFileUrl(GetListFilesDirUrl(list.StaticName, dataBaseName, rootFolder), fileName);
            item[GARNOLIAAPIConsts.DOCUMENT_COLUMN_NAME_NAME].Value = fileName;
            item[GARNOLIAAPIConsts.DOCUMENT_COLUMN_FILEPATH_NAME].Value = filePath;
            item[AllDataColumns.COLUMN_FOLDER].Value = rootFolder;
            // Only a reused row carries an Id, so it is updated and its id returned; a new row is
            // inserted and the insert's scalar is returned.
            if (item.ContainsValue(AllDataColumns.COLUMN_ID))
            {
                DataAdapter.AllData.UpdateListItem(item, list);
                return (long)item[AllDataColumns.COLUMN_ID].Value;
            }
            return DataAdapter.AllData.AddListItem(item, list);
        }

        public long SaveFile<T>(HttpPostedFileBase file, string dataBaseName, string rootFolder)
        {
            return SaveFile(file, DataAdapter.Lists.GetList<T>(), dataBaseName, rootFolder);
        }

        public long SaveFile<T>(Stream file, string fileName, string dataBaseName, string rootFolder)
        {
            return SaveFile(file, fileName, DataAdapter.Lists.GetList<T>(), dataBaseName, rootFolder);
        }

        public void DeleteFile(long id, ListData list)
        {
            DataAdapter.AllData.DeleteItem(id);
        }

        public void DeleteFile<T>(long id)
        {
            DataAdapter.AllData.DeleteItem(id);
        }

        /// <summary>
        /// Удаляет файлы и элементы, удаленные раньше, чем expiredTimeSpan назад.
        /// </summary>
        public void CheckFiles(TimeSpan expiredTimeSpan)
        {
            // The cutoff is in local time; with a 30-day span, rows modified 31 days ago fall
            // before it.
            DateTime expiredDate = DateTime.Now - expiredTimeSpan;
            // Deleted rows come from the existing lists and also from lists that are themselves
            // deleted.
            var deletedItems = DataAdapter.AllData.GetDeletedItemsFromAllLists().ToList();
            foreach (ListData list in DataAdapter.Lists.GetAllDeletedLists())
            {
                deletedItems.Add(DataAdapter.AllData.GetDeletedItems(list));
            }
            foreach (var data in deletedItems)
            {
                // Files are removed only for rows whose ModifyDate holds a DateTime earlier than
                // the cutoff; rows without a date keep their files.
                DeleteFiles(data.DeletedItems, x => x[AllDataColumns.COLUMN_MODIFY_DATE].Value is DateTime
                    && (DateTime)x[AllDataColumns.COLUMN_MODIFY_DATE].Value < expiredDate);
            }
            // The rows are purged only after the files go, because the file paths are read from
            // those rows.
            DataAdapter.AllData.CheckAllDataItems(expiredTimeSpan);
        }

        public void DeleteDocumentLibrary(int id)
        {
            DataAdapter.Lists.DeleteList(id);
        }

        public void ClearFiles(ListData list)
        {
            // Deletes the disk files of every deleted row in the list, then clears those rows.
            DeleteFiles(DataAdapter.AllData.GetDeletedItems(list).DeletedItems);
            DataAdapter.AllData.ClearDeletedItems(list);
        }

        public void ClearFile<T>(long id)
        {
            ClearFile(id, DataAdapter.Lists.GetList<T>());
        }

        public void ClearFile(long id, ListData list)
        {
            DeleteFiles(DataAdapter.AllData.GetDeletedItem(id, list));
            DataAdapter.AllData.ClearDeletedItem(id);
        }

        public void ClearDocumentLibrary(int id)
        {
            // If no deleted list has this id, the file step is skipped but ClearList still runs.
            ListData list = DataAdapter.Lists.GetDeletedList(id);
            if (list != null)
            {
                DeleteFiles(DataAdapter.AllData.GetDeletedItems(list).DeletedItems);
            }
            DataAdapter.Lists.ClearList(id);
        }

        public void ClearDocumentLibraries(int[] ids)
        {
            foreach (int id in ids)
            {
                ClearDocumentLibrary(id);
            }
        }

        public bool IsDocument(ListData list)
        {
            // True only when the list has every document column, not just some of them.
            return GARNOLIAAPIConsts.ALL_DOCUMENT_COLUMN_NAMES.All(x => list.ContainsColumn(x.StaticName));
        }

        public string GetListFilesDir(string listName, string dataBaseName, string rootFolder)
        {
            return GetListFilesDir(Config.Current.DocumentLibraryFilesDir, listName, dataBaseName, rootFolder);
        }

        public string GetListFilesDir(string rootDir, string listName, string dataBaseName, string rootFolder)
        {
            // A trailing '/' on rootDir is trimmed before it goes into the pattern, and an empty
            // database name falls back to the adapter's own.
            string dataBaseDir = string.Format(GARNOLIAAPIConsts.DATABASE_FILES_DIR_PATTERN, rootDir.TrimEnd('/'), GetDataBaseName(dataBaseName));
            // The final TrimEnd means the result never ends with '/'.
            return string.Format(GARNOLIAAPIConsts.LIST_FILES_DIR_PATTERN, dataBaseDir, listName, rootFolder).TrimEnd('/');
        }

        public string GetListFilesDirUrl(string listName, string dataBaseName, string rootFolder)
        {
            return GetListFilesDirUrl(Config.Current.DocumentLibraryFilesDirUrl, listName, dataBaseName, rootFolder);
        }

        public string GetListFilesDirUrl(string rootDir, string listName, string dataBaseName, string rootFolder)
        {
            // The database part of the URL is built with the same pattern that GetListFileUrl uses
            // for a file URL.
            string dataBaseUrl = string.Format(GARNOLIAAPIConsts.DOCUMENT_FILE_URL_PATTERN, rootDir.TrimEnd('/'), GetDataBaseName(dataBaseName));
            return string.Format(GARNOLIAAPIConsts.DOCUMENT_FILES_DIR_URL_PATTERN, dataBaseUrl, listName, rootFolder).TrimEnd('/');
        }

        public string GetListFilePath(string listFilesDir, string fileName)
        {
            return string.Format(GARNOLIAAPIConsts.DOCUMENT_FILE_NAME_PATTERN, listFilesDir, fileName);
        }

        public string GetListFileUrl(string listFilesDirUrl, string fileName)
        {
            return string.Format(GARNOLIAAPIConsts.DOCUMENT_FILE_URL_PATTERN, listFilesDirUrl, fileName);
        }

        private string GetDataBaseName(string dataBaseName)
        {
            // Null or empty gives the database name of this adapter's DataAdapter.
            return string.IsNullOrEmpty(dataBaseName) ? DataAdapter.DataBaseName : dataBaseName;
        }

        /// <summary>
        /// Finds a live row by exact name and folder, both required; it returns the first match or
        /// null.
        /// </summary>
        private ListValueCollection GetFileItem(string fileName, ListData list, string rootFolder)
        {
            var getData = new GetListItemsData();
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem(GARNOLIAAPIConsts.DOCUMENT_COLUMN_NAME_NAME, fileName));
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem(AllDataColumns.COLUMN_FOLDER, rootFolder ?? string.Empty));
            ListValues items = DataAdapter.AllData.GetListItems(list, getData);
            return items.Rows.FirstOrDefault();
        }

        private static void DeleteFiles(ListValues items, Func<ListValueCollection, bool> filter = null)
        {
            // A null filter keeps every row; each path comes from the FilePath column, and files
            // already missing on disk are skipped.
            foreach (ListValueCollection item in items.Rows.Where(filter ?? (x => true)))
            {
                string filePath = DataTableUtilites.GetFieldValue(item[GARNOLIAAPIConsts.DOCUMENT_COLUMN_FILEPATH_NAME]);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }
    }
}

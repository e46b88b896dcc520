/*
 * Builds, lists, deletes and restores site templates, which are zip archives with the "sp"
 * extension kept in a "Patterns" folder under the site root. To create one, GetFullSiteData first
 * offers a selection model of pages and non-system lists. CreateSitePattern then adds the system
 * master pages, lists and document libraries, and writes a serialized SitePatternData to
 * SitePattern.xml in a per-template working folder. It copies document library files into a Data
 * subfolder, zips the working folder next to it and deletes the folder. Restoring runs the other
 * way: the archive is extracted into the same kind of working folder, the XML is read back, and
 * pages, master pages, lists and document libraries are written in that order before the folder is
 * removed. Every path built from a template name is checked to stay inside the Patterns folder,
 * and a working folder is wiped before each use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;
using System.IO.Compression;

namespace GARNOLIA.API
{
    /// <summary>
    /// Предоставляет операции с шаблонами сайта
    /// </summary>
    public class Patterns
    {
        #region Получение исходных данных для создания шаблона

        /// <summary>
        /// Получает полные данные о сайте для шаблона
        /// </summary>
        /// <returns></returns>
        public static CreateSitePatternModel GetFullSiteData()
        {
            // The model is only a selection form: each page and each non-system list is wrapped in
            // a CreateSitePatternCheckedElement so a caller can tick what goes into the template,
            // while the system databases are skipped here because AddSystemData adds them
            // unconditionally at creation time.
            var data = new CreateSitePatternModel();

            var pages = Pages.GetAll();
            // Only StaticName and Title are copied; the chosen names later come back through
            // CreateSitePatternData.Pages and GetPages reloads the full PageData by that name.
            var pagesModels = pages.Select(x => new CreateSitePatternCheckedElement<CreateSitePatternPageData>(
                new CreateSitePatternPageData
                    {
                        Name = x.StaticName,
                        Title = x.Title,
                    }
                )).ToList();
            data.Pages = pagesModels;

            CreatePatternListsCollectionModel listsData;
            foreach (var library in Modules.GetAllDataLibraryes())
            {
                // The test is an ordinal, case-sensitive match on the database name, so only a
                // database named exactly "SystemDataLibrary" is left out; the document loop below
                // does the same for "SystemDocumentLibrary".
                if (!library.DataAdapter.DataBaseName.Equals("SystemDataLibrary"))
                {
                    listsData = GetDataBaseListsModel(library.DataAdapter.DataBaseName);
                    data.Lists.Add(listsData);
                }
            }
            CreatePatternListsCollectionModel documentLibrariesData;
            foreach (var library in Modules.GetAllDocumentLibraryes())
            {
                // Document databases get their own collection in data.DocumentLibraries, built
                // with DataBaseType.Documents, so creation later reads them through the document
                // library adapter and copies their files.
                if (!library.DataAdapter.DataBaseName.Equals("SystemDocumentLibrary"))
                {
                    documentLibrariesData = GetDataBaseDocumentLibrariesModel(library.DataAdapter.DataBaseName);
                    data.DocumentLibraries.Add(documentLibrariesData);
                }
            }

            return data;
        }

        #endregion
        #region Создание шаблона

        /// <summary>
        /// Создает шаблон сайта
        /// </summary>
        /// <param name="data">Данные для создания шаблона</param>
        /// <returns>Путь к файлу шаблона</returns>
        public static string CreateSitePattern(CreateSitePatternData data)
        {
            // AddSystemData changes the caller's object before serialization: MasterPages is
            // replaced and system entries are appended to Lists and DocumentLibraries, so passing
            // the same object twice appends the system entries a second time.
            AddSystemData(data);
            string patternXml = GetSitePatternXML(data);

            // Returns the full path of the written "<PatternName>.sp" archive in the Patterns
            // folder.
            return CreateSitePatternFile(data, patternXml);
        }

        #endregion
        #region Шаблоны

        /// <summary>
        /// Получает все имена шаблонов
        /// </summary>
        /// <returns></returns>
        public static string[] GetAllPatterns()
        {
            // Names are returned without their extension; when the Patterns folder is missing this
            // returns an empty array and, unlike GetPatternFilePath, does not create the folder.
            string folder = GetPatternsFolder();

            if (!Directory.Exists(folder))
            {
                return new string[0];
            }

            var dir = new DirectoryInfo(folder);
            // The file search pattern comes from GARNOLIAAPIConsts.PATTERN_FILE_SEARCH, and each
            // match is turned into a name by stripping its extension.
            FileInfo[] files = dir.GetFiles(GARNOLIAAPIConsts.PATTERN_FILE_SEARCH);

            return files.Select(x => GetPatternName(x)).ToArray();
        }
        /// <summary>
        /// Проверяет, существует ли шаблон
        /// </summary>
        /// <param name="patternName"></param>
        /// <returns></returns>
        public static bool IsPatternExists(string patternName)
        {
            // GetPatternFilePath creates the Patterns folder when it is missing and throws
            // ArgumentException when the name would resolve outside it, so this check can both
            // create a folder and throw.
            string patternFilePath = GetPatternFilePath(patternName);
            return File.Exists(patternFilePath);
        }
        /// <summary>
        /// Удаляет шаблон
        /// </summary>
        /// <param name="patternName"></param>
        public static void DeletePattern(string patternName)
        {
            string patternFilePath = GetPatternFilePath(patternName);
            // A name with no file is a no-op, because DeletePatternFile ignores paths that do not
            // exist.
            DeletePatternFile(patternFilePath);
        }
        /// <summary>
        /// Удаляет файл шаблона
        /// </summary>
        /// <param name="patternFilePath">Путь к файлу</param>
        public static void DeletePatternFile(string patternFilePath)
        {
            if (File.Exists(patternFilePath))
            {
                File.Delete(patternFilePath);
            }
        }

        #endregion
        #region Восстановление шаблона на сайте

        /// <summary>
        /// Восстанавливает сайт из заранее созданного шаблона
        /// </summary>
        /// <param name="data"></param>
        public static void RestoreSiteFromPattern(RestoreSitePatternModel data, out DataBaseInfo[] newDataBases)
        {
            // Both branches end in RestoreSiteFromPatternFromPatternFile; newDataBases lists the
            // databases named in the template that were not registered before the restore created
            // them.
            if (data.RestoreFromFile)
            {
                RestoreSiteFromPatternFromFile(data, out newDataBases);
            }
            else
            {
                RestoreSiteFromPatternFromSitePattern(data, out newDataBases);
            }
        }

        #endregion

        #region private

        #region Получение исходных данных для создания шаблона

        /// <summary>
        /// Получает спиcок объектов, удовлетворяющих
        /// условию вхождения в шаблон
        /// </summary>
        /// <param name="dataBaseName">Имя базы данных списков</param>
        /// <returns></returns>
        private static CreatePatternListsCollectionModel GetDataBaseListsModel(string dataBaseName)
        {
            // Produces the checkbox model for one data database: lists named Pages, MasterPages or
            // Users are dropped and every other list is offered with its StaticName and Title.
            var ret = new CreatePatternListsCollectionModel();
            ret.DataBase = new DataBaseInfo(dataBaseName, DataBaseType.Data);

            IDataLibraryAccess library;

            library = Modules.GetDataLibraryOrUserDataLibrary(ret.DataBase.Name);

            var lists = library.DataAdapter.Lists.GetAllLists();

            // Cast<ListData> throws InvalidCastException if the adapter returns any element that
            // is not a ListData.
            ret.ListsNames = lists
                .Cast<ListData>()
                .Where(x => IsNotSystemList(x.StaticName)) //исключаем системные списки
                .Select(x => new CreateSitePatternCheckedElement<CreateSitePatternListData>(
                        new CreateSitePatternListData
                            {
                                Name = x.StaticName,
                                Title = x.Title,
                            }
                    )).ToList();

            return ret;
        }
        /// <summary>
        /// Получает спиcок объектов, удовлетворяющих
        /// условию вхождения в шаблон
        /// </summary>
        /// <param name="dataBaseName">Имя базы данных списков</param>
        /// <returns></returns>
        private static CreatePatternListsCollectionModel GetDataBaseDocumentLibrariesModel(string dataBaseName)
        {
            // Mirrors GetDataBaseListsModel for a document database; the Documents type stored in
            // DataBase travels into the template XML with the selection.
            var ret = new CreatePatternListsCollectionModel();
            ret.DataBase = new DataBaseInfo(dataBaseName, DataBaseType.Documents);

            IDocumentLibraryAccess library;

            library = Modules.GetDocumentLibraryOrUserDocumentLibrary(ret.DataBase.Name);

            var lists = library.DataAdapter.Lists.GetAllLists();

            ret.ListsNames = lists
                .Cast<ListData>()
                .Where(x => IsNotSystemList(x.StaticName)) //исключаем системные списки
                .Select(x => new CreateSitePatternCheckedElement<CreateSitePatternListData>(
                        new CreateSitePatternListData
                        {
                            Name = x.StaticName,
                            Title = x.Title,
                        }
                    )).ToList();

            return ret;
        }
        /// <summary>
        /// Получает спиcок объектов, удовлетворяющих
        /// условию вхождения в шаблон
        /// </summary>
        /// <param name="dataBaseName">Имя базы данных списков</param>
        /// <returns></returns>
        private static CreatePatternListsCollection GetDataBaseLists(string dataBaseName)
        {
            // Unlike the model variant, this returns bare list names ready for
            // CreatePatternListsCollection; AddSystemData uses it so the system databases skip the
            // selection step.
            var ret = new CreatePatternListsCollection();
            ret.DataBase = new DataBaseInfo(dataBaseName, DataBaseType.Data);

            IDataLibraryAccess library;

            library = Modules.GetDataLibraryOrUserDataLibrary(ret.DataBase.Name);

            var lists = library.DataAdapter.Lists.GetAllLists();

            ret.ListsNames = lists
                .Cast<ListData>()
                .Where(x => IsNotSystemList(x.StaticName)) //исключаем системные списки
                .Select(x => x.StaticName).ToList();

            return ret;
        }
        /// <summary>
        /// Получает спиcок объектов, удовлетворяющих
        /// условию вхождения в шаблон
        /// </summary>
        /// <param name="dataBaseName">Имя базы данных списков</param>
        /// <returns></returns>
        private static CreatePatternListsCollection GetDataBaseDocumentLibraries(string dataBaseName)
        {
            // Document counterpart of GetDataBaseLists, used only for "SystemDocumentLibrary" by
            // AddSystemData; the same three list names are excluded.
            var ret = new CreatePatternListsCollection();
            ret.DataBase = new DataBaseInfo(dataBaseName, DataBaseType.Documents);

            IDocumentLibraryAccess library;

            library = Modules.GetDocumentLibraryOrUserDocumentLibrary(ret.DataBase.Name);

            var lists = library.DataAdapter.Lists.GetAllLists();

            ret.ListsNames = lists
                .Cast<ListData>()
                .Where(x => IsNotSystemList(x.StaticName)) //исключаем системные списки
                .Select(x => x.StaticName).ToList();

            return ret;
        }
        /// <summary>
        /// Проверяет, что список не системный
        /// </summary>
        /// <param name="listName"></param>
        /// <returns></returns>
        private static bool IsNotSystemList(string listName)
        {
            // The comparison is ordinal and case-sensitive, so "pages" counts as a non-system
            // list. The same filter runs when lists are collected and again in RestoreLists and
            // RestoreDocumentLibraries, so these three names are never written back as lists.
            // Pages and master pages travel separately in SitePatternData.Pages and MasterPages.
            bool is_system = listName.Equals("Pages") ||
                listName.Equals("MasterPages") ||
                listName.Equals("Users");

            return !is_system;
        }

        /// <summary>
        /// Добавляет данные, необходимые для корректной работы системы,
        /// которые должны быть включены в шаблон
        /// </summary>
        /// <param name="data"></param>
        private static void AddSystemData(CreateSitePatternData data)
        {
            //добавляем мастер-страницы по умолчанию
            MasterPageData[] masterPages = MasterPages.GetAll();
            // Every master page on the site is included whatever the caller selected, because the
            // names replace data.MasterPages outright.
            string[] masterPagesNames = masterPages.Select(x => x.StaticName).ToArray();
            data.MasterPages = masterPagesNames.ToList();

            //добавляем системный список страниц
            CreatePatternListsCollection systemLists = GetDataBaseLists("SystemDataLibrary");
            // Because GetDataBaseLists applies IsNotSystemList, the entry added for
            // "SystemDataLibrary" holds only its lists other than Pages, MasterPages and Users.
            data.Lists.Add(systemLists);

            //добавляем системные библиотеки документов
            CreatePatternListsCollection systemDocumentLibraries = GetDataBaseDocumentLibraries(
                "SystemDocumentLibrary");
            // This system entry is appended after the user's selections, so CopySiteFiles and
            // GetDocumentLibraries process it last.
            data.DocumentLibraries.Add(systemDocumentLibraries);
        }

        /// <summary>
        /// Получает xml представление шаблона
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string GetSitePatternXML(CreateSitePatternData data)
        {
            // The four collections are filled in a fixed order from the caller's names: pages and
            // master pages are reloaded by name, and lists and document libraries are read with
            // all their rows.
            var sitePattern = new SitePatternData();
            //добавляем страницы
            var pages = GetPages(data.Pages);
            sitePattern.Pages.AddRange(pages);
            //добавляем мастер-страницы
            var masterPages = GetMasterPages(data.MasterPages);
            sitePattern.MasterPages.AddRange(masterPages);
            //добавляем списки
            var lists = GetLists(data.Lists);
            sitePattern.Lists.AddRange(lists);
            //добавляем библиотеки документов
            var documentLibrares = GetDocumentLibraries(data.DocumentLibraries);
            sitePattern.DocumentLibraries.AddRange(documentLibrares);
            //формируем xml
            return Serializer.GetXML(sitePattern);
        }
        /// <summary>
        /// Получает элементы списков для шаблона
        /// </summary>
        /// <param name="listsData"></param>
        /// <returns></returns>
        private static List<SitePatternListsData> GetLists(List<CreatePatternListsCollection> listsData)
        {
            // Produces one SitePatternListsData for each input collection, in the same order, by
            // opening each data database by name and copying every named list's definition and
            // rows into it.
            var ret = new List<SitePatternListsData>();

            SitePatternListsData sitePatternData;
            IDataLibraryAccess library;
            foreach (var data in listsData)
            {
                sitePatternData = new SitePatternListsData();
                sitePatternData.DataBase = data.DataBase;
                // Both list kinds go through the same GetListsData, so the adapter of a data
                // library and of a document library are both passed as SimpleDataAdapter.
                library = Modules.GetDataLibraryOrUserDataLibrary(data.DataBase.Name);

                GetListsData(data, sitePatternData, library.DataAdapter);

                ret.Add(sitePatternData);
            }
            return ret;
        }
        /// <summary>
        /// Получает элементы библиотек документов для шаблона
        /// </summary>
        /// <param name="listsData"></param>
        /// <returns></returns>
        private static List<SitePatternListsData> GetDocumentLibraries(List<CreatePatternListsCollection> listsData)
        {
            // Same walk as GetLists over document databases; only the rows are captured here,
            // while the files behind them are copied separately by CopySiteFiles.
            var ret = new List<SitePatternListsData>();

            SitePatternListsData sitePatternData;
            IDocumentLibraryAccess library;
            foreach (var data in listsData)
            {
                sitePatternData = new SitePatternListsData();
                sitePatternData.DataBase = data.DataBase;
                library = Modules.GetDocumentLibraryOrUserDocumentLibrary(data.DataBase.Name);

                GetListsData(data, sitePatternData, library.DataAdapter);

                ret.Add(sitePatternData);
            }
            return ret;
        }
        /// <summary>
        /// For each named list this stores the ListData definition plus two row sets: Folders, from
        /// a query with the condition IsFolder = true, and ListItems, from a query given null
        /// options. Restore inserts the Folders rows before the ListItems rows, mirroring this
        /// split.
        /// </summary>
        private static void GetListsData(CreatePatternListsCollection lists, SitePatternListsData listsPattern, SimpleDataAdapter dataSource)
        {
            SitePatternListData listPattern;
            ListData list;
            ListValues items;
            List<SitePatternListItemData> foldersPattern;
            ListValues values;
            List<SitePatternListItemData> listItemsPattern;

            foreach (string listName in lists.ListsNames)
            {
                listPattern = new SitePatternListData();
                list = dataSource.Lists.GetList(listName);
                listPattern.List = list;

                //папки
                items = dataSource.AllData.GetListItems(list,
                    new GetListItemsData
                        {
                            QueryWhere = new List<SQLQueryWhereElement>
                            {
                                new SQLQueryWhereItem(
                                    "IsFolder",
                                    true,
                                    SQLColumnType.Boolean,
                                    "=")
                            }
                        });
                foldersPattern = GetItemsData(items);
                listPattern.Folders.AddRange(foldersPattern);

                //элементы не папки
                values = dataSource.AllData.GetListItems(list, null);

                listItemsPattern = GetItemsData(values);
                listPattern.ListItems.AddRange(listItemsPattern);

                listsPattern.Lists.Add(listPattern);
            }
        }
        /// <summary>
        /// Flattens each row into name/value pairs with one pair per column of items.Columns.Items,
        /// so every saved item holds the same columns in the same order. For example, two rows over
        /// columns Name and Folder give two SitePatternListItemData with two values each.
        /// RestoreLists and RestoreDocumentLibraries map these pairs back by column name.
        /// </summary>
        private static List<SitePatternListItemData> GetItemsData(ListValues items)
        {
            var ret = new List<SitePatternListItemData>();
            SitePatternListItemData itemPattern;
            SitePatternListItemValueData valuePattern;
            foreach (ListValueCollection item in items.Rows)
            {
                itemPattern = new SitePatternListItemData();
                foreach (ListColumn col in items.Columns.Items)
                {
                    valuePattern = new SitePatternListItemValueData();
                    valuePattern.Column = col.Name;
                    // DataTableUtilites.GetFieldValue turns the cell into the stored string, so
                    // the template carries values as text and restore assigns them back as such.
                    valuePattern.Value = DataTableUtilites.GetFieldValue(item[col]);
                    itemPattern.Values.Add(valuePattern);
                }
                ret.Add(itemPattern);
            }
            return ret;
        }
        /// <summary>
        /// Получает выбранные мастер-страницы для шаблона
        /// </summary>
        /// <param name="masterPagesNames"></param>
        /// <returns></returns>
        private static List<MasterPageData> GetMasterPages(List<string> masterPagesNames)
        {
            // Names are resolved one by one with MasterPages.Get and kept in input order; the
            // result of Get is added as returned.
            var ret = new List<MasterPageData>();
            MasterPageData masterPageData;
            foreach (var name in masterPagesNames)
            {
                masterPageData = MasterPages.Get(name);
                ret.Add(masterPageData);
            }
            return ret;
        }
        /// <summary>
        /// Получает выбранные страницы для шаблона
        /// </summary>
        /// <param name="pagesNames"></param>
        /// <returns></returns>
        private static List<PageData> GetPages(List<string> pagesNames)
        {
            // Same lookup for pages: Pages.Get is called for each selected name, and the order of
            // the names is kept in the template.
            var ret = new List<PageData>();
            PageData pageData;
            foreach (var name in pagesNames)
            {
                pageData = Pages.Get(name);
                ret.Add(pageData);
            }
            return ret;
        }

        /// <summary>
        /// Создает файл шаблона
        /// </summary>
        /// <param name="data"></param>
        /// <param name="patternXml">xml представление шаблона</param>
        /// <returns>Путь к файлу шаблона</returns>
        private static string CreateSitePatternFile(CreateSitePatternData data, string patternXml)
        {
            // The working folder "<root>/Patterns/<PatternName>" is recreated empty and filled
            // with SitePattern.xml and the Data files. It is then zipped into
            // "<root>/Patterns/<PatternName>.sp", and the finally block deletes the working folder
            // whether zipping succeeded or not. An invalid name makes GetPatternFolder throw
            // before the try, so the cleanup is not reached then.
            string allPatternsFolder = GetPatternsFolder();
            string patternFolder = GetPatternFolder(data.PatternName);
            try
            {
                if (CheckPatternFolder(patternFolder))
                {
                    // The XML is written first and the files second, so the archive holds
                    // SitePattern.xml at its root and the copied files under Data.
                    CreateSitePatternXMLFile(patternFolder, patternXml);
                    CopySiteFiles(patternFolder, data.DocumentLibraries);
                    // The archive goes next to the working folder rather than inside it, so the
                    // finally cleanup leaves it in place.
                    return CreateSitePatternFileZip(allPatternsFolder, patternFolder, data.PatternName);
                }
                else
                {
                    // CheckPatternFolder has already logged the underlying error; this turns its
                    // false result into an exception that names the template.
                    throw new Exception(
                        string.Format("Не удалось создать шаблон '{0}'.", data.PatternName));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ClearSitePatternFiles(patternFolder);
            }
        }
        /// <summary>
        /// Создает файл шаблона
        /// </summary>
        /// <param name="patternFolder">Папка для создания шаблона</param>
        /// <param name="patternXml">xml представление шаблона</param>
        private static void CreateSitePatternXMLFile(string patternFolder, string patternXml)
        {
            string filePath = GetPatternXMLFileName(patternFolder);
            // WriteAllText overwrites any existing file and writes UTF-8 without a byte order
            // mark.
            File.WriteAllText(filePath, patternXml);
        }
        /// <summary>
        /// Копирует файлы сайта, собранные по указанным библиотекам документов,
        /// в папку шаблона
        /// </summary>
        /// <param name="patternFolder">Путь к папке шаблона</param>
        /// <param name="documentLibrariesCollection">Данные из которых необходимо собрать файлы</param>
        private static void CopySiteFiles(string patternFolder, List<CreatePatternListsCollection> documentLibrariesCollection)
        {
            // For every row of every chosen document list, this reads the Folder, Name and
            // FilePath columns and copies the file at FilePath to a path the library builds under
            // the Data folder. RestoreDocumentLibraries rebuilds the same path from the same
            // Folder and Name values with GetListFilesDir and GetListFilePath, so both sides must
            // keep calling them with the same arguments.
            string filesFolderPath = GetPatternFilesFolder(patternFolder);

            IDocumentLibraryAccess documentLibrary;
            ListData list;
            string documentFolder;
            string siteFolder;
            string siteFileName;
            string siteFilePath;
            string patternFilePath;
            ListValues fileItems;
            foreach (var collection in documentLibrariesCollection)
            {
                documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(collection.DataBase.Name);
                foreach (string listName in collection.ListsNames)
                {
                    list = documentLibrary.DataAdapter.Lists.GetList(listName);
                    // Each row returned for the list is treated as a file entry; rows whose
                    // FilePath is empty or points to a missing file are skipped inside CopyFile.
                    fileItems = documentLibrary.DataAdapter.AllData.GetListItems(list, null);
                    foreach (ListValueCollection item in fileItems.Rows)
                    {
                        documentFolder = DataTableUtilites.GetFieldValue(item["Folder"]);
                        // The target folder is derived from the Data folder, the list name, the
                        // database name and the row's folder value, which keeps files from
                        // different libraries and folders apart.
                        siteFolder = documentLibrary.GetListFilesDir(filesFolderPath,
                            listName, collection.DataBase.Name, documentFolder);
                        siteFileName = DataTableUtilites.GetFieldValue(item["Name"]);
                        siteFilePath = DataTableUtilites.GetFieldValue(item["FilePath"]);
                        patternFilePath = documentLibrary.GetListFilePath(siteFolder, siteFileName);
                        //копируем файл
                        CopyFile(siteFilePath, patternFilePath);
                    }
                }
            }
        }
        /// <summary>
        /// Копирует файл
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="destFilePath"></param>
        private static void CopyFile(string sourceFilePath, string destFilePath)
        {
            // Empty paths and missing source files are skipped silently, so a template can be
            // created even when some stored files are gone; those entries are then skipped again
            // on restore.
            if(string.IsNullOrEmpty(sourceFilePath) ||
                string.IsNullOrEmpty(destFilePath))
            {
                return;
            }
            if (!File.Exists(sourceFilePath))
            {
                return;
            }

            var info = new FileInfo(destFilePath);
            string folder = info.DirectoryName;

            // CheckFolder creates the target directory with any missing parents and always returns
            // true. File.Copy without overwrite throws IOException when the destination exists, so
            // two rows resolving to the same folder and name abort the whole creation.
            if(CheckFolder(folder))
            {
                File.Copy(sourceFilePath, destFilePath);
            }
        }
        /// <summary>
        /// Создает файл шаблона
        /// </summary>
        /// <param name="allPatternsFolder">Папка, где находяться все файлы шаблонов</param>
        /// <param name="patternFolder">Папка для создания шаблона</param>
        /// <param name="patternName">Имя файла шаблона</param>
        /// <returns>Путь к файлу шаблона</returns>
        private static string CreateSitePatternFileZip(string allPatternsFolder,
            string patternFolder, string patternName)
        {
            // ZipFile.CreateFromDirectory throws when the destination file already exists, so an
            // earlier template of the same name is deleted first and thereby replaced.
            string patternFilePath = GetPatternFilePath(allPatternsFolder, patternName);
            if (File.Exists(patternFilePath))
            {
                File.Delete(patternFilePath);
            }

            ZipFile.CreateFromDirectory(patternFolder, patternFilePath);

            return patternFilePath;
        }
        /// <summary>
        /// Очищает папку шаблона
        /// </summary>
        /// <param name="patternFolder">Папка для шаблонов</param>
        private static void ClearSitePatternFiles(string patternFolder)
        {
            // The delete is recursive. It is called from finally blocks after both creation and
            // restore, so the working folder does not outlive either operation.
            Directory.Delete(patternFolder, true);
        }

        #endregion
        #region Восстановление шаблона на сайте

        /// <summary>
        /// Получает данные для создания новых баз данных
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static DataBaseInfo[] GetNewDataBases(SitePatternData data)
        {
            // Checks each database named in the template against the modules registered right now.
            // It must run before RestoreLists and RestoreDocumentLibraries create the missing
            // ones, and a database named by two entries is reported twice.
            var newDataBases = new List<DataBaseInfo>();

            //для списков
            foreach (var list in data.Lists)
            {
                if (!Modules.ContainsDataLibrary(list.DataBase.Name))
                {
                    newDataBases.Add(list.DataBase);
                }
            }
            //для библиотек документов
            foreach (var lib in data.DocumentLibraries)
            {
                if (!Modules.ContainsDocumentLibrary(lib.DataBase.Name))
                {
                    newDataBases.Add(lib.DataBase);
                }
            }

            return newDataBases.ToArray();
        }

        /// <summary>
        /// Востанавливает данные сайта из шаблона
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="newDataBases">Данные для создания новых баз данных</param>
        private static void RestoreSiteFromPatternFromFile(RestoreSitePatternModel data, out DataBaseInfo[] newDataBases)
        {
            // The upload is first saved as a GUID-named ".sp" file in the Patterns folder so it
            // can go through the same path as a stored template. The finally block deletes this
            // temporary file whether or not the restore succeeds.
            string tempFilePath = SaveTempPatternFile(data.FileStream);
            try
            {
                RestoreSiteFromPatternFromPatternFile(tempFilePath, data.ClearSiteData, out newDataBases);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                DeletePatternFile(tempFilePath);
            }
        }
        /// <summary>
        /// Востанавливает данные сайта из шаблона
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="newDataBases">Данные для создания новых баз данных</param>
        private static void RestoreSiteFromPatternFromSitePattern(RestoreSitePatternModel data, out DataBaseInfo[] newDataBases)
        {
            // A stored template is read where it lies and is not deleted after the restore.
            string patternFilePath = GetPatternFilePath(data.SitePatternName);
            RestoreSiteFromPatternFromPatternFile(patternFilePath, data.ClearSiteData, out newDataBases);
        }
        /// <summary>
        /// Востанавливает данные сайта из шаблона
        /// </summary>
        /// <param name="patternFilePath">Путь к файлу шаблона</param>
        /// <param name="clearSiteData">Признак, указывающий нужно ли очистить сайт перед сохранением данных из шаблона</param>
        /// <param name="newDataBases">Данные для создания новых баз данных</param>
        private static void RestoreSiteFromPatternFromPatternFile(string patternFilePath, bool clearSiteData, out DataBaseInfo[] newDataBases)
        {
            // The working folder is named after the archive file without its extension, e.g.
            // "<root>/Patterns/Shop.sp" gives "<root>/Patterns/Shop". Restoring a template
            // therefore wipes any working folder of the same name, and an uploaded file uses its
            // GUID name.
            string patternName = GetPatternName(patternFilePath);
            string patternFolder = GetPatternFolder(patternName);
            try
            {
                // Extraction fills the folder, and RestoreSiteData then reads SitePattern.xml and
                // writes pages, master pages, lists and document libraries, in that order, from
                // it.
                DecompressPatternFile(patternFilePath, patternFolder);
                RestoreSiteData(patternFolder, clearSiteData, out newDataBases);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ClearSitePatternFiles(patternFolder);
            }
        }
        /// <summary>
        /// Сохраняет временный файл шаблона 
        /// </summary>
        /// <param name="file">Файл</param>
        /// <returns>Путь к временному файлу шаблона</returns>
        private static string SaveTempPatternFile(Stream file)
        {
            // A GUID string has only hex digits and hyphens, so the path check in
            // GetPatternFilePath accepts it and clashes with real template names are unlikely.
            string tempFileName = Guid.NewGuid().ToString();
            string tempFilePath = GetPatternFilePath(tempFileName);
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }
            using (var fileStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write))
            {
                // The stream is copied in 256-byte blocks from its current position until Read
                // returns 0, so a stream that was already partly read yields only its remainder.
                int readBlockSize = 256;
                var buffer = new byte[readBlockSize];
                int readed = file.Read(buffer, 0, readBlockSize);
                while (readed > 0)
                {
                    fileStream.Write(buffer, 0, readed);
                    readed = file.Read(buffer, 0, readBlockSize);
                }
            }
            return tempFilePath;
        }
        /// <summary>
        /// Распаковывает файл шаблона во временную папку
        /// </summary>
        /// <param name="patternFilePath">Путь к файлу шаблона</param>
        /// <param name="patternFolder">Папка для извлечения шаблона</param>
        private static void DecompressPatternFile(string patternFilePath, string patternFolder)
        {
            // CheckPatternFolder empties and recreates the folder, so ExtractToDirectory never
            // meets existing files; when preparing the folder fails, the error is logged and
            // nothing is extracted.
            if (CheckPatternFolder(patternFolder))
            {
                ZipFile.ExtractToDirectory(patternFilePath, patternFolder);
            }
        }
        /// <summary>
        /// Восстанавливает данные сайта из шаблона
        /// </summary>
        /// <param name="patternFolder">Папка для извлечения шаблона</param>
        /// <param name="clearSiteData">Признак, указывающий нужно ли очистить сайт перед сохранением данных из шаблона</param>
        /// <param name="newDataBases">Данные для создания новых баз данных</param>
        private static void RestoreSiteData(string patternFolder, bool clearSiteData, out DataBaseInfo[] newDataBases)
        {
            //данные для восстановления
            SitePatternData pattern = GetRestoreData(patternFolder);
            //данные для создания новых баз данных
            newDataBases = GetNewDataBases(pattern);
            //страницы
            RestorePages(pattern.Pages, clearSiteData);
            //мастер-страницы
            RestoreMasterPages(pattern.MasterPages, clearSiteData);
            //элементы списков
            RestoreLists(pattern.Lists, clearSiteData);
            //библиотеки документов
            RestoreDocumentLibraries(pattern.DocumentLibraries, patternFolder, clearSiteData);
        }
        /// <summary>
        /// Получает данные для восстановления
        /// </summary>
        /// <param name="patternFolder">Папка с временными файлами для получения шаблона</param>
        /// <returns></returns>
        private static SitePatternData GetRestoreData(string patternFolder)
        {
            string patternXML = GetPatternXMLFileName(patternFolder);
            // The file name is fixed, matching the one CreateSitePatternXMLFile writes, and the
            // root element must deserialize as SitePatternData.
            return (SitePatternData)Serializer.ReadObject(patternXML, typeof(SitePatternData));
        }
        /// <summary>
        /// Востанавливает страницы сайта из шаблона
        /// </summary>
        /// <param name="pages"></param>
        /// <param name="clearSiteData"></param>
        private static void RestorePages(List<PageData> pages, bool clearSiteData)
        {
            // With clearSiteData every existing page is removed first; otherwise only pages whose
            // StaticName also appears in the template are deleted and re-added, and other pages
            // stay.
            if (clearSiteData)
            {
                Pages.DeleteAll();
            }
            AllDataFolderInfo folder;
            foreach (var page in pages)
            {
                folder = new AllDataFolderInfo(page.Folder);
                // The page's folder is added to the pages database before the page itself when it
                // does not yet exist there.
                if (!Pages.CurrentDatabase.DataAdapter.AllData.ContainsFolder<PageData>(folder))
                {
                    Pages.CurrentDatabase.DataAdapter.AllData.AddFolder<PageData>(folder);
                }
                if (Pages.Contains(page.StaticName))
                {
                    // A same-named page is looked up again to get its Id, because deletion is by
                    // Id while matching is by StaticName.
                    Pages.Delete(Pages.Get(page.StaticName).Id);
                }
                Pages.Add(page);
            }
        }
        /// <summary>
        /// Востанавливает мастер-страницы сайта из шаблона
        /// </summary>
        /// <param name="masterPages"></param>
        /// <param name="clearSiteData"></param>
        private static void RestoreMasterPages(List<MasterPageData> masterPages, bool clearSiteData)
        {
            // Master pages follow the same rule as pages: clear everything on request, otherwise
            // replace only those matched by StaticName.
            if (clearSiteData)
            {
                MasterPages.DeleteAll();
            }
            foreach (var masterPage in masterPages)
            {
                if (MasterPages.Contains(masterPage.StaticName))
                {
                    MasterPages.Delete(MasterPages.Get(masterPage.StaticName).Id);
                }
                MasterPages.Add(masterPage);
            }
        }
        /// <summary>
        /// Востанавливает элементы списков сайта из шаблона
        /// </summary>
        /// <param name="listsData"></param>
        /// <param name="clearSiteData"></param>
        private static void RestoreLists(List<SitePatternListsData> listsData, bool clearSiteData)
        {
            // Each database is opened by name or created when missing, and every non-system list
            // in the template replaces a same-named list by deletion and re-adding. Lists that are
            // not in the template are not touched here.
            IDataLibraryAccess library;
            ListData libraryList;
            ListData list;
            ListValues items;
            ListValues values;

            foreach (var listsPattern in listsData)
            {
                if (Modules.ContainsDataLibrary(listsPattern.DataBase.Name))
                {
                    library = Modules.GetDataLibrary(listsPattern.DataBase.Name);
                }
                else
                {
                    library = Modules.CreateDataLibrary(listsPattern.DataBase.Name);
                }

                foreach (var data in listsPattern.Lists)
                {
                    if (IsNotSystemList(data.List.StaticName))
                    {
                        if (library.DataAdapter.Lists.IsListExists(data.List.StaticName))
                        {
                            libraryList = library.DataAdapter.Lists.GetList(data.List.StaticName);
                            library.DataAdapter.Lists.DeleteList(libraryList.Id);
                        }
                        library.DataAdapter.Lists.AddList(data.List);

                        // The list is read back after AddList, and that stored definition is the
                        // target for the row inserts below.
                        list = library.DataAdapter.Lists.GetList(data.List.StaticName);

                        //папки
                        items = new ListValues();
                        foreach (var item in data.Folders)
                        {
                            // Each saved pair is written into a fresh row by column name, e.g. the
                            // pairs ("Title","A") and ("Folder","") set vals["Title"].Value to "A"
                            // and vals["Folder"].Value to "".
                            ListValueCollection vals = ListValues.GetRow();
                            item.Values.ForEach(x => vals[x.Column].Value = x.Value);
                            items.Rows.Add(vals);
                        }
                        // The folder rows are inserted in one batch before the other items, in the
                        // same split GetListsData made when reading them.
                        library.DataAdapter.AllData.AddListItems(items, list);

                        //элементы-не папки
                        values = new ListValues();
                        foreach (var item in data.ListItems)
                        {
                            ListValueCollection vals = ListValues.GetRow();
                            item.Values.ForEach(x => vals[x.Column].Value = x.Value);
                            values.Rows.Add(vals);
                        }
                        library.DataAdapter.AllData.AddListItems(values, list);
                    }
                }
            }
        }
        /// <summary>
        /// Востанавливает элементы библиотек документов сайта из шаблона
        /// </summary>
        /// <param name="documentLibrariesData"></param>
        /// <param name="clearSiteData"></param>
        /// <param name="patternFolder">Папка шаблона</param>
        private static void RestoreDocumentLibraries(List<SitePatternListsData> documentLibrariesData,
            string patternFolder, bool clearSiteData)
        {
            // Works like RestoreLists for the databases and list definitions, using
            // DeleteDocumentLibrary and AddDocumentLibrary. Folder rows are inserted directly, but
            // file items are not: each file is found under the extracted Data folder and handed to
            // library.SaveFile. Items whose file is missing are skipped.
            string patternFilesFolder = GetPatternFilesFolder(patternFolder);

            IDocumentLibraryAccess library;
            ListData libraryList;
            ListData list;
            ListValues items;
            foreach (var listsPattern in documentLibrariesData)
            {
                if (Modules.ContainsDocumentLibrary(listsPattern.DataBase.Name))
                {
                    library = Modules.GetDocumentLibrary(listsPattern.DataBase.Name);
                }
                else
                {
                    library = Modules.CreateDocumentLibrary(listsPattern.DataBase.Name);
                }

                foreach (var data in listsPattern.Lists)
                {
                    if (IsNotSystemList(data.List.StaticName))
                    {
                        if (library.DataAdapter.Lists.IsListExists(data.List.StaticName))
                        {
                            libraryList = library.DataAdapter.Lists.GetList(data.List.StaticName);
                            // Replacement goes through the library's own delete and add methods
                            // instead of the list adapter, unlike RestoreLists.
                            library.DeleteDocumentLibrary(libraryList.Id);
                        }
                        library.AddDocumentLibrary(data.List);

                        list = library.DataAdapter.Lists.GetList(data.List.StaticName);

                        //папки
                        items = new ListValues();
                        foreach (var item in data.Folders)
                        {
                            ListValueCollection vals = ListValues.GetRow();
                            item.Values.ForEach(x => vals[x.Column].Value = x.Value);
                            items.Rows.Add(vals);
                        }
                        library.DataAdapter.AllData.AddListItems(items, list);

                        //элементы-не папки
                        foreach (var item in data.ListItems)
                        {
                            // The Folder value is optional and becomes an empty string when the
                            // item has none, while Name is required: First throws
                            // InvalidOperationException when no Name pair exists.
                            string folder = item.Values.Where(x => x.Column == "Folder").Count() > 0 ?
                                    item.Values.Where(x => x.Column == "Folder").First().Value : string.Empty;
                            // The path is rebuilt exactly as CopySiteFiles built it, with the Data
                            // folder, list name, database name and folder value, so the file
                            // written at creation is found again.
                            string columnFolder = library.GetListFilesDir(patternFilesFolder, list.StaticName,
                                listsPattern.DataBase.Name, folder);
                            string name = item.Values.Where(x => x.Column == "Name").First().Value;
                            string patternFilePath = library.GetListFilePath(columnFolder, name);

                            // A missing file means nothing was copied for that row at creation
                            // time, for example because its FilePath was empty, so the item is
                            // left out of the restored library.
                            if (File.Exists(patternFilePath))
                            {
                                using (var file = File.OpenRead(patternFilePath))
                                {
                                    library.SaveFile(file, name, list, listsPattern.DataBase.Name, folder);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Операции с файлами шаблонов

        /// <summary>
        /// Получает полный путь к каталогу шаблонов
        /// </summary>
        /// <returns></returns>
        private static string GetPatternsFolder()
        {
            // Trailing backslashes are trimmed from SiteRootDir and '/' is used as the separator,
            // e.g. "D:\web\" gives "D:\web/Patterns"; Path.GetFullPath later normalizes the mixed
            // separators.
            string format = @"{0}/{1}";
            string rootFolder = Config.Current.SiteRootDir.TrimEnd('\\');
            string patternsFolder = "Patterns";
            return string.Format(format, rootFolder, patternsFolder.TrimEnd('\\'));
        }

        /// <summary>
        /// Получает полный путь к папке шаблона
        /// </summary>
        /// <param name="patternName"></param>
        /// <returns></returns>
        private static string GetPatternFolder(string patternName)
        {
            // Gives "<root>/Patterns/<patternName>" and rejects names that leave the Patterns
            // folder, e.g. "..\Other" resolves beside it and makes CheckPathInFolder throw
            // ArgumentException.
            string format = @"{0}/{1}/{2}";
            string rootFolder = Config.Current.SiteRootDir.TrimEnd('\\');
            string patternsFolder = "Patterns";
            string path = string.Format(format, rootFolder, patternsFolder.TrimEnd('\\'), patternName);
            CheckPathInFolder(GetPatternsFolder(), path, patternName);
            return path;
        }

        /// <summary>
        /// Проверяет, что путь находится внутри указанной папки
        /// </summary>
        /// <param name="baseFolder">Папка</param>
        /// <param name="path">Путь</param>
        /// <param name="patternName">Имя шаблона</param>
        private static void CheckPathInFolder(string baseFolder, string path, string patternName)
        {
            // The base gets a trailing separator so that a sibling such as "PatternsOld" does not
            // pass the prefix test. GetFullPath resolves ".." segments and separators before the
            // case-insensitive comparison.
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(
                    string.Format("Недопустимое имя шаблона '{0}'.", patternName));
            }
        }

        /// <summary>
        /// Проверяет наличие и создает папку для файлов шаблона
        /// </summary>
        /// <param name="patternFolder">Папка для файлов шаблона</param>
        /// <returns></returns>
        private static bool CheckPatternFolder(string patternFolder)
        {
            try
            {
                // Any earlier contents are deleted recursively, so a working folder from a failed
                // run, or from another operation on the same name, never leaks into this one.
                if (Directory.Exists(patternFolder))
                {
                    Directory.Delete(patternFolder, true);
                }
                CheckFolder(patternFolder);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false instead of thrown; callers decide
                // whether that is fatal.
                Log.Error(string.Format("Не удалось создать папку '{0}' для шаблона.", patternFolder), ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Проверяет наличие папки и создает ее при необходимости
        /// </summary>
        /// <param name="patternFolder">Папка</param>
        /// <returns></returns>
        private static bool CheckFolder(string patternFolder)
        {
            // CreateDirectory also creates missing parent folders, so this result is always true
            // and a failure shows only as an exception.
            if (!Directory.Exists(patternFolder))
            {
                Directory.CreateDirectory(patternFolder);
            }
            return true;
        }

        /// <summary>
        /// Получает полный путь к xml файлу шаблона
        /// </summary>
        /// <param name="patternFolder">Папка шаблона</param>
        /// <returns></returns>
        private static string GetPatternXMLFileName(string patternFolder)
        {
            string format = @"{0}/{1}";
            // The fixed name is shared by CreateSitePatternXMLFile and GetRestoreData, and it
            // lands at the root of the archive.
            return string.Format(format, patternFolder.TrimEnd('\\'),
                "SitePattern.xml");
        }
        /// <summary>
        /// Получает полный путь к папке файлов шаблона
        /// </summary>
        /// <param name="patternFolder">Папка шаблона</param>
        /// <returns></returns>
        private static string GetPatternFilesFolder(string patternFolder)
        {
            string format = @"{0}/{1}";
            // Copied document files live under this Data subfolder, both in the working folder at
            // creation and after extraction.
            return string.Format(format, patternFolder.TrimEnd('\\'),
                "Data");
        }

        /// <summary>
        /// Получает имя шаблона по полному пути к файлу
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static string GetPatternName(string filePath)
        {
            var file = new FileInfo(filePath);
            return GetPatternName(file);
        }
        /// <summary>
        /// Получает имя шаблона по файлу
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private static string GetPatternName(FileInfo file)
        {
            // Only the last extension is removed: "Shop.sp" gives "Shop", "a.b.sp" gives "a.b",
            // and a name without an extension comes back unchanged.
            string patternName = file.Name;
            if (!string.IsNullOrEmpty(file.Extension))
            {
                patternName = patternName.Substring(0, patternName.Length - file.Extension.Length);
            }
            return patternName;
        }
        /// <summary>
        /// Получает путь к файлу шаблона
        /// </summary>
        /// <param name="patternName"></param>
        /// <returns></returns>
        public static string GetPatternFilePath(string patternName)
        {
            // Creates the Patterns folder as a side effect, so even IsPatternExists and
            // DeletePattern create it when it is missing.
            string allPatternsFolder = GetPatternsFolder();
            CheckFolder(allPatternsFolder);
            return GetPatternFilePath(allPatternsFolder, patternName);
        }
        /// <summary>
        /// Получает путь к файлу шаблона
        /// </summary>
        /// <param name="allPatternsFolder">Папка, где находяться все файлы шаблонов</param>
        /// <param name="patternName"></param>
        /// <returns></returns>
        private static string GetPatternFilePath(string allPatternsFolder, string patternName)
        {
            string format = @"{0}/{1}.{2}";
            // Gives "<folder>/<patternName>.sp", e.g. "Shop" gives ".../Patterns/Shop.sp", and
            // then checks that the result stays inside the folder.
            string path = string.Format(format, allPatternsFolder.TrimEnd('\\'),
                patternName, "sp");
            CheckPathInFolder(allPatternsFolder, path, patternName);
            return path;
        }
        /// <summary>
        /// Получает имя файла шаблона
        /// </summary>
        /// <param name="patternName"></param>
        /// <returns></returns>
        public static string GetPatternFileName(string patternName)
        {
            // Builds only the bare file name, without a folder or a path check, in the same
            // "<name>.sp" form that GetPatternFilePath uses.
            string format = "{0}.{1}";
            return string.Format(format, patternName,
                "sp");
        }
        #endregion

        #endregion
    }
}

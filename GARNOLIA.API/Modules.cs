/*
 * Keeps one process-wide registry of data and document library access objects keyed by name. It is
 * built lazily from Config.Current.CustomDataBases on first access and dropped whenever
 * ConnectionString changes, so the next access rebuilds it with the new connection. Every library
 * has its tables checked before it is stored. All writes to the registry happen under a single
 * lock, and lookups by an unknown name throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.API
{
    /// <summary>
    /// Библиотеки данных и документов сайта: по одной на каждую запись Config.Current.CustomDataBases.
    /// </summary>
    public class Modules
    {
        /// <summary>
        /// This one lock guards the connection string change, the lazy load and the Create methods.
        /// </summary>
        private static readonly object _lock = new object();
        private static string _ConnectionString;
        /// <summary>
        /// Null means not loaded yet; Load tests only this field.
        /// </summary>
        private static Dictionary<string, IDataLibraryAccess> _DataLibraries;
        private static Dictionary<string, IDocumentLibraryAccess> _DocumentLibraries;

        /// <summary>
        /// Подключение к серверу бд; при смене библиотеки создаются заново.
        /// </summary>
        public static string ConnectionString
        {
            get { return _ConnectionString; }
            set
            {
                lock (_lock)
                {
                    // Setting the same value keeps the loaded libraries, while a new value drops
                    // both dictionaries so they are rebuilt on the next access.
                    if (_ConnectionString != value)
                    {
                        _ConnectionString = value;
                        _DataLibraries = null;
                        _DocumentLibraries = null;
                    }
                }
            }
        }

        public static IDataLibraryAccess SystemDataLibrary
        {
            get { return GetDataLibrary(GARNOLIAAPIConsts.SYSTEM_DATA_LIBRARY_NAME); }
        }

        public static IDocumentLibraryAccess SystemDocumentLibrary
        {
            get { return GetDocumentLibrary(GARNOLIAAPIConsts.SYSTEM_DOCUMENT_LIBRARY_NAME); }
        }

        public static IDocumentLibraryAccess UserDocumentLibrary
        {
            get { return GetDocumentLibrary(GARNOLIAAPIConsts.USER_DOCUMENT_LIBRARY_NAME); }
        }

        public static bool ContainsDataLibrary(string name)
        {
            // Null returns false instead of reaching the dictionary, which would throw on a null
            // key.
            return name != null && DataLibraries.ContainsKey(name);
        }

        public static bool ContainsDocumentLibrary(string name)
        {
            return name != null && DocumentLibraries.ContainsKey(name);
        }

        /// <summary>
        /// Throws a plain Exception with the formatted name when the library is not registered.
        /// </summary>
        public static IDataLibraryAccess GetDataLibrary(string name)
        {
            if (!ContainsDataLibrary(name))
            {
                throw new Exception(string.Format(GARNOLIAAPIConsts.DATA_Library_NOT_EXISTS_PATTERN, name));
            }
            return DataLibraries[name];
        }

        public static IDocumentLibraryAccess GetDocumentLibrary(string name)
        {
            if (!ContainsDocumentLibrary(name))
            {
                throw new Exception(string.Format(GARNOLIAAPIConsts.DOCUMENT_Library_NOT_EXISTS_PATTERN, name));
            }
            return DocumentLibraries[name];
        }

        /// <summary>
        /// Библиотека данных по имени; для пустого имени - пользовательская библиотека.
        /// </summary>
        public static IDataLibraryAccess GetDataLibraryOrUserDataLibrary(string name)
        {
            // Null or "" selects the user data library; any other name is looked up as given.
            return GetDataLibrary(string.IsNullOrEmpty(name) ? GARNOLIAAPIConsts.USER_DATA_LIBRARY_NAME : name);
        }

        /// <summary>
        /// Библиотека документов по имени; для пустого имени - пользовательская библиотека.
        /// </summary>
        public static IDocumentLibraryAccess GetDocumentLibraryOrUserDocumentLibrary(string name)
        {
            return GetDocumentLibrary(string.IsNullOrEmpty(name) ? GARNOLIAAPIConsts.USER_DOCUMENT_LIBRARY_NAME : name);
        }

        public static IDataLibraryAccess CreateDataLibrary(string name)
        {
            lock (_lock)
            {
                // The tables are checked before the entry is stored, so a failure leaves the
                // registry unchanged; an existing entry with this name is replaced. DataLibraries
                // calls Load, which takes the same lock again, and Monitor allows that on the same
                // thread.
                var library = CheckTables(new DataLibraryAccess(ConnectionString, name));
                DataLibraries[name] = library;
                return library;
            }
        }

        public static IDocumentLibraryAccess CreateDocumentLibrary(string name)
        {
            lock (_lock)
            {
                var library = CheckTables(new DocumentLibraryAccess(ConnectionString, name));
                DocumentLibraries[name] = library;
                return library;
            }
        }

        public static IDataLibraryAccess[] GetAllDataLibraryes()
        {
            // Returns a copy, so later registry changes do not alter the array.
            return DataLibraries.Values.ToArray();
        }

        public static IDocumentLibraryAccess[] GetAllDocumentLibraryes()
        {
            return DocumentLibraries.Values.ToArray();
        }

        private static Dictionary<string, IDataLibraryAccess> DataLibraries
        {
            get
            {
                // Load runs on every access but builds only the first time after a reset.
                Load();
                return _DataLibraries;
            }
        }

        private static Dictionary<string, IDocumentLibraryAccess> DocumentLibraries
        {
            get
            {
                Load();
                return _DocumentLibraries;
            }
        }

        private static void Load()
        {
            lock (_lock)
            {
                // _DataLibraries is assigned after _DocumentLibraries, so when it is non-null both
                // dictionaries are ready.
                if (_DataLibraries != null)
                {
                    return;
                }
                var dataLibraries = new Dictionary<string, IDataLibraryAccess>();
                var documentLibraries = new Dictionary<string, IDocumentLibraryAccess>();
                // A Documents entry becomes a document library and any other type a data library;
                // if a name repeats within one kind, the later entry wins.
                foreach (DataBaseInfo info in Config.Current.CustomDataBases)
                {
                    if (info.Type == DataBaseType.Documents)
                    {
                        documentLibraries[info.Name] = CheckTables(new DocumentLibraryAccess(ConnectionString, info.Name));
                    }
                    else
                    {
                        dataLibraries[info.Name] = CheckTables(new DataLibraryAccess(ConnectionString, info.Name));
                    }
                }
                _DocumentLibraries = documentLibraries;
                _DataLibraries = dataLibraries;
            }
        }

        /// <summary>
        /// Создает таблицы библиотеки, если их еще нет.
        /// </summary>
        private static T CheckTables<T>(T library) where T : IDataLibraryAccess
        {
            // Checks the lists table first, then the shared items table.
            library.DataAdapter.Lists.CheckTable();
            library.DataAdapter.AllData.CheckTable();
            return library;
        }
    }
}

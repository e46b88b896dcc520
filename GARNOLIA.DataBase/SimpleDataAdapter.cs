/*
 * Serves as the entry object for one data library. It derives the names of its two tables from the
 * library name, then creates a shared DatabaseAccess and the TableCreator, AllData and Lists
 * helpers. Each helper receives this adapter while the constructor is still running. When
 * checkTables is set, Lists gets the flag in its constructor and the AllData table is checked
 * after all the helpers exist.
 */
using GARNOLIA.DataBase.DataAdapter;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Библиотека данных: таблица списков и таблица данных, названные по имени библиотеки
    /// </summary>
    public class SimpleDataAdapter
    {
        /// <summary>
        /// Example: the library name "Shop" gives the tables "Shop_AllData" and "Shop_Lists".
        /// </summary>
        private const string TABLE_ALL_DATA_NAME_PATTERN = "{0}_AllData";
        private const string TABLE_LISTS_NAME_PATTERN = "{0}_Lists";

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connectionString">Подключение к серверу бд</param>
        /// <param name="dataBaseName">Имя библиотеки</param>
        /// <param name="checkTables">Создать таблицы, если их нет</param>
        public SimpleDataAdapter(string connectionString, string dataBaseName, bool checkTables)
        {
            DataBaseName = dataBaseName;
            Config = new SimpleDataAdapterConfig
            {
                TableAllDataName = string.Format(TABLE_ALL_DATA_NAME_PATTERN, dataBaseName),
                TableListsName = string.Format(TABLE_LISTS_NAME_PATTERN, dataBaseName)
            };
            // Config and DatabaseAccess are assigned before any helper is created. Each helper is
            // handed this adapter early and can only see members that are already set.
            DatabaseAccess = new DatabaseAccess(connectionString);
            TableCreator = new TableCreator(this);
            AllData = new AllData(this);
            Lists = new Lists(this, checkTables);
            // The AllData table check runs only after Lists has been built, because Lists may
            // already have acted on the same flag.
            if (checkTables)
            {
                AllData.CheckTable();
            }
        }

        public string DataBaseName { get; private set; }
        public SimpleDataAdapterConfig Config { get; private set; }
        public Lists Lists { get; private set; }
        public AllData AllData { get; private set; }
        internal DatabaseAccess DatabaseAccess { get; private set; }
        internal TableCreator TableCreator { get; private set; }
    }
}

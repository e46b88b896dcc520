using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA.API
{
    /// <summary>
    /// Загрузчик данных веб-части списка.
    /// </summary>
    public class ListDataWebPartDataLoader
    {
        /// <summary>
        /// Разобрать xml с данными по запросу списка в коллекцию объектов.
        /// </summary>
        /// <param name="queryWhereXML">XML с данными по запросу списка.</param>
        /// <returns>Коллекция данных по запросу списка.</returns>
        public static System.Collections.Generic.List<SQLQueryWhereElement> ParseQueryWhere(string queryWhereXML)
        {
            if (string.IsNullOrEmpty(queryWhereXML))
            {
                return new System.Collections.Generic.List<SQLQueryWhereElement>();
            }

            // удалить все комментарии из xml строки
            queryWhereXML = ListDataWebPartHelper.GetClearComments(queryWhereXML);

            return SQLQueryParser.GetSQLQueryWhere(queryWhereXML);
        }

        /// <summary>
        /// Разобрать xml с данными по запросу списка в коллекцию объектов.
        /// </summary>
        /// <param name="queryOrderBy">Строка с данными по запросу списка.</param>
        /// <returns>Коллекция данных по запросу списка.</returns>
        public static System.Collections.Generic.List<SQLQueryOrderByItem> ParseQueryOrderBy(string queryOrderBy)
        {
            if (string.IsNullOrEmpty(queryOrderBy))
            {
                return new System.Collections.Generic.List<SQLQueryOrderByItem>();
            }

            return SQLQueryParser.ParseSQLQueryColumns(queryOrderBy);
        }

        /// <summary>
        /// Загрузить данные списка.
        /// </summary>
        /// <param name="listName">Имя списка данных, из которого нужно получить данные.</param>
        /// <param name="dataBaseName">Имя базы данных списка.</param>
        /// <param name="getData">Данныt запроса.</param>
        /// <param name="isDocumentLibrary">Данные получаем из библиотеки документов или библиотеки данных.</param>
        /// <returns>Данные списка.</returns>
        public static ListValues LoadData(string listName, string dataBaseName, GetListItemsData getData, string isDocumentLibrary)
        {
            // работаем с библиотекой документов?
            if (isDocumentLibrary.Equals(bool.TrueString, System.StringComparison.OrdinalIgnoreCase) )
            {
                IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
                return documentLibrary.DataAdapter.AllData.GetListItems(listName, getData);
            }
            else
            {
                IDataLibraryAccess dataBase = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
                return dataBase.DataAdapter.AllData.GetListItems(listName, getData);
            }
        }
    }
}

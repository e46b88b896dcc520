using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Коллекция списков
    /// </summary>
    public class Lists
    {
        /// <summary>
        /// Шаблон имени для списков
        /// </summary>
        private const string NEW_STATIC_NAME_PATTERN = "List{0}";

        private const string CACHE_LISTS_KEY = "DataBaseListsCacheKey";
        private SimpleDataAdapter _Parent;
        private object _lock = new object();
        private DateTime cahceDate = DateTime.MinValue;
        private readonly TimeSpan cacheTimeSpan = new TimeSpan(0, 5, 0);
        private DataTable dtCache;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Родительский объект база данных</param>
        /// <param name="checkTable">Проверять ли таблицу</param>
        internal Lists(SimpleDataAdapter parent, bool checkTable = false)
        {
            _Parent = parent;

            if (checkTable)
            {
                CheckTable();
            }
        }

        #region Helpers

        #region Names

        /// <summary>
        /// Имя главной таблицы
        /// </summary>
        private string ListsTableName
        {
            get
            {
                return _Parent.Config.TableListsName;
            }
        }

        #endregion Names
        
        #region SQL

        /// <summary>
        /// Формирует SQL запрос на получение данных списка
        /// </summary>
        /// <param name="deletedState">состояние удаления данных</param>
        /// <returns>Строка запроса</returns>
        private string GetSQLQueryGetAllLists(ItemsState deletedState)
        {
            string termWhere = string.Empty;
            if (deletedState != ItemsState.All)
            {
                bool deletedTerm = deletedState == ItemsState.Deleted;
                termWhere = string.Format("WHERE [{0}] = {1}", AllDataColumns.IsDeleted,
                                            SQLQueryValue.GetValue(deletedTerm, SQLColumnType.Bool));
            }

            return string.Format("SELECT * FROM [{0}] {1};", ListsTableName, termWhere);
        }

        /// <summary>
        /// Получает шаблон для запроса добавления списка
        /// </summary>
        /// <returns>Строка запроса</returns>
        private string GetSQLQueryPatternAddList()
        {
            return string.Format("INSERT INTO [{0}] ([{1}] ,[{2}] ,[{3}] ,[{4}]) VALUES ({{0}}, {{1}}, {{2}}, {{3}});", ListsTableName,
               ListTableColumns.Title,
               ListTableColumns.StaticName,
               ListTableColumns.Columns,
               AllDataColumns.IsDeleted);
        }

        /// <summary>
        /// Получает шаблон для обновления списка
        /// </summary>
        /// <returns>Строка запроса</returns>
        private string GetSQLQueryPatternUpdateList()
        {
            return string.Format("UPDATE [{0}] SET [{2}] = {{1}}, [{3}] = {{2}}, [{4}] = {{3}} WHERE [{1}] = {{0}};", ListsTableName, 
                AllDataColumns.Id,
               ListTableColumns.Title,
               ListTableColumns.StaticName,
               ListTableColumns.Columns);
        }

        #endregion SQL

        #endregion Helpers

        #region Функции

        #region Списки

        #region Добавление

        /// <summary>
        /// Добавляет список
        /// </summary>
        /// <param name="listData">Данные списка</param>
        public void AddList(ListData listData)
        {
            AddLists(new[] { listData });
        }

        /// <summary>
        /// Добавляет списки
        /// </summary>
        /// <param name="newLists">Новые данные списка</param>
        public void AddLists(ListData[] newLists)
        {
            //Результирующий запрос
            string vResQuery = string.Empty;

            //Временные списки со случайными именами
            List<string> vTempStaticName = new List<string>();

            foreach (ListData list in newLists)
            {
                //Если такого списка не существует, добавляем
                if (!IsListExists(list.StaticName))
                {
                    //Если имя не валидное, заменяем его временным
                    if (!Validator.IsValidStaticName(list.StaticName))
                    {
                        string tempName = Guid.NewGuid().ToString();
                        vTempStaticName.Add(tempName);
                        list.StaticName = tempName;
                    }

                    //Получаем строку запроса для добавления списка
                    vResQuery += string.Format(GetSQLQueryPatternAddList(), 
                        SQLQueryValue.GetEncodeValue(list.Title, SQLColumnType.String),
                        SQLQueryValue.GetEncodeValue(list.StaticName, SQLColumnType.String),
                        SQLQueryValue.GetValue(list.Columns, SQLColumnType.String),
                        SQLQueryValue.GetValue(false, SQLColumnType.Bool));
                }
                else
                {
                    throw new Exception(string.Format("Список '{0}' уже существует.", list.StaticName));
                }
            }

            //Выполняем запрос
            _Parent.DatabaseAccess.ExecuteQuery(vResQuery);

            //Сброос кэша списоков
            ResetAllListsCache();

            //Даем нормальный "статик нейм"
            foreach (string tempName in vTempStaticName)
            {
                ListData currentList = GetListByStaticName(tempName);

                //Ставим уникальное имя в БД
                currentList.StaticName = string.Format(NEW_STATIC_NAME_PATTERN, currentList.Id);
                UpdateList(currentList);
            }
        }
        #endregion Добавление

        #region Обновление

        /// <summary>
        /// Обновляет список
        /// </summary>
        /// <param name="list">Данные списка</param>
        public void UpdateList(ListData list)
        {
            UpdateLists(new[] { list });
        }

        /// <summary>
        /// Обновляет списки
        /// </summary>
        /// <param name="lists">Новые данные списков</param>
        public void UpdateLists(ListData[] lists)
        {
            string queryPattern = GetSQLQueryPatternUpdateList();
            StringBuilder queryBilder = new StringBuilder();
            foreach (ListData list in lists)
            {
                queryBilder.AppendLine(string.Format(queryPattern,
                    SQLQueryValue.GetEncodeValue(list.Id, SQLColumnType.Int),
                    SQLQueryValue.GetEncodeValue(list.Title, SQLColumnType.String),
                    SQLQueryValue.GetEncodeValue(list.StaticName, SQLColumnType.String),
                    SQLQueryValue.GetValue(list.Columns, SQLColumnType.String)));
            }

            //Выполняем запрос
            _Parent.DatabaseAccess.ExecuteQuery(queryBilder.ToString());

            //Сброос кэша списоков
            ResetAllListsCache();
        }

        #endregion Обновление

        #region Удаление

        /// <summary>
        /// Удаялет списк
        /// </summary>
        /// <param name="id">Идентификатор списка</param>
        public void DeleteList(int id)
        {
            DeleteLists(new[] { id });
        }

        /// <summary>
        /// Удаялет списки
        /// </summary>
        /// <param name="ids">Идентификаторы списков</param>
        public void DeleteLists(int[] ids)
        {
            //Удаляем все итемы из списка
            foreach (int listId in ids)
            {
                ListData list = GetListById(listId);

                ListsValues.ListValues allListItems = _Parent.AllData.GetListItems(list);
                List<long> lstItemIds = new List<long>();

                foreach (ListsValues.ListValueCollection item in allListItems.Rows)
                {
                    if (item[AllDataColumns.Id].Value is long)
                    {
                        lstItemIds.Add((long)item[AllDataColumns.Id].Value);
                    }
                }

                _Parent.AllData.DeleteItems(lstItemIds.ToArray());
            }

            //Удаляем все папки в списке
            foreach (int listId in ids)
            {
                ListData list = GetListById(listId);

                ListsValues.ListValues allListItems = _Parent.AllData.GetListItems(list, new GetListItemsData
                {
                    QueryWhere = new List<SQLQueryWhereElement>
                    { 
                        new SQLQueryWhereItem(AllDataColumns.IsFolder, true, SQLColumnType.Bool)
                    }
                });
                List<long> lstItemIds = new List<long>();

                foreach (ListsValues.ListValueCollection item in allListItems.Rows)
                {
                    if (item[AllDataColumns.Id].Value is long)
                    {
                        lstItemIds.Add((long)item[AllDataColumns.Id].Value);
                    }
                }

                _Parent.AllData.DeleteItems(lstItemIds.ToArray());
            }

            //Удаляем спсиок
            string deleteQuery = string.Empty;

            foreach (int id in ids)
            {
                deleteQuery += string.Format("UPDATE [{0}] SET [{1}] = 1, [{2}] = '{3}' WHERE [{4}] = {5};",
                    _Parent.Config.TableListsName,
                    AllDataColumns.IsDeleted,
                    AllDataColumns.DeletedDate,
                    SQLQueryValue.GetSQLDate(DateTime.Now),
                    AllDataColumns.Id,
                    id);
            }

            //Выполняем запрос
            _Parent.DatabaseAccess.ExecuteQuery(deleteQuery);

            //Сброос кэша списоков
            ResetAllListsCache();
        }

        #endregion Удаление

        #region Получить

        /// <summary>
        /// Получить коллекцию всех списков
        /// </summary>
        /// <returns>Коллекия списков</returns>
        public ListDataCollection GetAllLists()
        {
            DataTable dt = GetListsData();
            return new ListDataCollection(dt, this);
        }

        /// <summary>
        /// "Списки из базы"
        /// </summary>
        /// <param name="listName">имя списка</param>
        /// <returns>Список</returns>
        public ListData GetList(string listName)
        {
            ListData result = GetListByStaticName(listName);

            //Если фиг знает что передали, пробуем и в статик и в заголовок
            if (result == null)
            {
                result = GetListByTitle(listName);
            }

            return result;
        } 

        /// <summary>
        /// Возвращает данные о листе по типу записей
        /// </summary>
        /// <typeparam name="T">Тип записей</typeparam>
        public ListData GetList<T>()
        {
            ListName listNameAttr = GetListaNameAttribute<T>();
            if(IsListExists(listNameAttr.StaticName))
            {
                return this[listNameAttr.StaticName];
            }

            return null;
        }

        /// <summary>
        /// Возвращает данные о листе по типу записей, создавая его и обновляя колонки
        /// </summary>
        /// <typeparam name="T">Тип записей</typeparam>
        public ListData CheckAndGetList<T>()
        {
            if (CheckList<T>())
            {
                ListName listNameAttr = GetListaNameAttribute<T>();
                return this[listNameAttr.StaticName];
            }

            return null;
        }

        /// <summary>
        /// Проверяет наличие списка по типу записей, создавая его и обновляя колонки 
        /// </summary>
        /// <typeparam name="T">Тип записей</typeparam>
        public bool CheckList<T>()
        {
            Type type = typeof(T);
            ListName listNameAttr = GetListaNameAttribute<T>();

            //Проверяем наличие таблицы, если нет - создем
            if (!IsListExists(listNameAttr.StaticName))
            {
                ListData newList = new ListData
                {
                    StaticName = listNameAttr.StaticName,
                    Title = listNameAttr.Title
                };

                AddList(newList);
            }
            ListData list = this[listNameAttr.StaticName];

            CheckColumnsInList(list, type);

            return true;
        }

        /// <summary>
        /// "Спиок по статическому имени"
        /// </summary>
        /// <param name="listName">Статическое имя списка</param>
        /// <returns>Данные списка</returns>
        public ListData GetListByStaticName(string listName)
        {
            //защита
            listName = HttpUtility.HtmlEncode(listName);
            DataRow listRow = SelectFirstRow(string.Format("{0} = '{1}'", ListTableColumns.StaticName, listName));
            if (listRow != null)
            {
                return new ListData(listRow, this);
            }

            return null;
        }

        /// <summary>
        /// "Спиок по заголовку"
        /// </summary>
        /// <param name="listName">Имя спика</param>
        /// <returns>Данные списка</returns>
        public ListData GetListByTitle(string listName)
        {
            //защита
            listName = HttpUtility.HtmlEncode(listName);
            DataRow listRow = SelectFirstRow(string.Format("{0} = '{1}'", ListTableColumns.Title, listName));
            if (listRow != null)
            {
                return new ListData(listRow, this);
            }

            return null;
        }

        /// <summary>
        /// Получает данные о списке по id
        /// </summary>
        /// <param name="id">идентификатор списка</param>
        /// <returns>Данные списка</returns>
        public ListData GetListById(int id)
        {
            DataRow listRow = SelectFirstRow(string.Format("{0} = {1}", AllDataColumns.Id, id));
            if (listRow != null)
            {
                return new ListData(listRow, this);
            }

            return null;
        }
        
        #endregion Получить

        #region Проверки

        /// <summary>
        /// Проверяет наличие списка с указанным именем
        /// </summary>
        /// <param name="listName">Имя списка</param>
        /// <returns>Результат проверки</returns>
        public bool IsListExists(string listName)
        {
            ListData list = GetList(listName);

            //Если есть список, отдаем true
            return list != null;
        }

        /// <summary>
        /// Проверяет наличие таблицы для списков
        /// </summary>
        public void CheckTable()
        {
            _Parent.TableCreator.CheckListsTable();
        }

        #endregion Проверки

        #region Для удаленных

        #region Получить удалённый

        public ListData GetDeletedList(int id)
        {
            ListDataCollection dCol = GetAllDeletedLists();

            var lst = from ListData x in dCol
                      where x.Id == id
                      select x;

            if (lst.Count() > 0)
            {
                return lst.First();
            }

            return null;
        }

        /// <summary>
        /// Получает все архивные списки
        /// </summary>
        /// <returns>Коллекция списков</returns>
        public ListDataCollection GetAllDeletedLists()
        {
            string query = GetSQLQueryGetAllLists(ItemsState.Deleted);
            DataTable dt = _Parent.DatabaseAccess.GetData(query);
            return new ListDataCollection(dt, this);
        }

        #endregion Получить удалённый

        #region Восстановление

        /// <summary>
        /// Восстанавливает удаленный список
        /// </summary>
        /// <param name="id">Идентификатор списка</param>
        public void RestoreList(int id)
        {
            RestoreLists(new[] { id });
        }

        /// <summary>
        /// Восстанавливает удаленные списки
        /// </summary>
        /// <param name="ids">Идентификаторы списков</param>
        public void RestoreLists(int[] ids)
        {
            string query = string.Empty;
            foreach (int id in ids)
            {
                query += string.Format("UPDATE [{0}] SET [{1}] = 0 WHERE [{2}] = {3};",
                    _Parent.Config.TableListsName,
                    AllDataColumns.IsDeleted,
                    AllDataColumns.Id,
                    id);
            }
            _Parent.DatabaseAccess.ExecuteQuery(query);

            //Сброос кэша списоков
            ResetAllListsCache();
        }

        #endregion Восстановление

        #region Очистка

        /// <summary>
        /// Удаляет удаленный список
        /// </summary>
        /// <param name="id">Идентификатор списка</param>
        public void ClearList(int id)
        {
            ClearLists(new[] { id });
        }

        /// <summary>
        /// Удаляет удаленные списки
        /// </summary>
        /// <param name="ids">Идентификаторы списков</param>
        public void ClearLists(int[] ids)
        {
            //Удаляем все итемы из списка
            foreach (int listId in ids)
            {
                ListData list = GetDeletedList(listId);

                DeletedListItemsData allListItems = _Parent.AllData.GetDeletedItems(list);
                List<long> lstItemIds = new List<long>();

                foreach (ListsValues.ListValueCollection item in allListItems.DeletedItems.Rows)
                {
                    if (item[AllDataColumns.Id].Value is long)
                    {
                        lstItemIds.Add((long)item[AllDataColumns.Id].Value);
                    }
                }
                
                _Parent.AllData.ClearDeletedItems(lstItemIds.ToArray());
            }

            string query = string.Empty;
            foreach (int id in ids)
            {
                query += string.Format("DELETE FROM [{0}] WHERE [{1}] = {2};",
                _Parent.Config.TableListsName,
                AllDataColumns.Id,
                id);
            }
            _Parent.DatabaseAccess.ExecuteQuery(query);

            //Сброос кэша списоков
            ResetAllListsCache();
        }

        #endregion Очистка
        #endregion  Для удаленных

        #endregion Списки

        #endregion Функции

        #region Индексаторы

        /// <summary>
        /// Возвращает список по индексу в таблице списков
        /// </summary>
        /// <param name="index">Индекс таблицы с данными</param>
        /// <returns>Данные списка</returns>
        public ListData this[int index]
        {
            get
            {
                DataTable dt = GetListsData();
                return new ListData(dt.Rows[index], this);
            }
        }

        /// <summary>
        /// Возвращает список по его имени/заголовку
        /// </summary>
        /// <param name="listName">Имя спсика</param>
        /// <returns>Данные списка</returns>
        public ListData this[string listName]
        {
            get
            {
                return GetList(listName);
            }
        }

        #endregion Индексаторы

        #region Lists cache

        /// <summary>
        /// Получает таблицу с данными о списках из кэша, талица списков / метод
        /// </summary>
        /// <returns>коллекция Listdata / метод</returns>
        private DataTable GetListsData()
        {
            DataTable result;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(_lock, ref lockTaken);

                //Если таблицы данных с талицами нет в кэше, наполняем его данными из базы
                if (!TryGetAllListsFromCache(out result))
                {
                    //Загружаем данные о списках
                    result = GetAllListsFromDataBase();
                    SetAllListsCache(result);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }

            return result;
        }

        #region Plain get/set Cahce

        /// <summary>
        /// Пытается получить из кэша или обновить кэш из базы, таблица списков / метод
        /// </summary>
        /// <param name="dt">таблица с данными из бд/метод</param>
        /// <returns>Результат наличия таблицы/ метод</returns>
        private bool TryGetAllListsFromCache(out DataTable dt)
        {
            //Если есть таблица в кэше, берем оттуда
            if (IsAllListsCache())
            {
                dt = GetAllListsFromCache();
                return true;
            }

            dt = null;
            return false;
        }

        /// <summary>
        /// Проверка наличия кэша в таблице списков /метод
        /// </summary>
        /// <returns>Результат проверки/метод</returns>
        private bool IsAllListsCache()
        {
            return false;
        }

        #region Работа с Кэшем

        /// <summary>
        /// Получает таблицу из кэша, таблица списков / метод
        /// </summary>
        /// <returns>Таблица с данными всех списков/ метод</returns>
        private DataTable GetAllListsFromCache()
        {
            //Если есть таблица в кэше, берем оттуда
            if (IsWebCache())
            {
                return (DataTable) HttpContext.Current.Cache[CACHE_LISTS_KEY];
            }
            else
            {
                return dtCache;
            }
        }

        /// <summary>
        /// Записывает данные в кэш для таблицы списков / метод
        /// </summary>
        /// <param name="dt">таблица с данными всех списков/ метод</param>
        private void SetAllListsCache(DataTable dt)
        {
            if (IsWebCache())
            {
                if (dt != null)
                {
                    HttpContext.Current.Cache[CACHE_LISTS_KEY] = dt;
                }
                else
                {
                    HttpContext.Current.Cache.Remove(CACHE_LISTS_KEY);
                }
            }
            else
            {
                dtCache = dt;
                cahceDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Сбрасывает кэш для таблицы списков /метод
        /// </summary>
        public void ResetAllListsCache()
        {
            SetAllListsCache(null);
        }

        /// <summary>
        /// Проверяет на включеный web кэш /метод
        /// </summary>
        /// <returns>Результат проверки</returns>
        private bool IsWebCache()
        {
            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                return true;
            }

            return false;
        }

        #endregion Работа с Кэшем

        #endregion Plain get/set Cahce

        #region Get from Base

        /// <summary>
        /// Получает данные о списках из их таблицы в базе /метод
        /// </summary>
        /// <returns>таблица с данными/метод</returns>
        private DataTable GetAllListsFromDataBase()
        {
            string query = GetSQLQueryGetAllLists(ItemsState.NotDeleted);
            return _Parent.DatabaseAccess.GetData(query);
        }

        #endregion Get from Base

        #endregion Lists cache

        #region DataTable

        /// <summary>
        /// Выбирает первую строку таблицы по условию
        /// </summary>
        /// <param name="filter">Условие для строк</param>
        /// <returns>Строка данных</returns>
        private DataRow SelectFirstRow(string filter)
        {
            DataRow[] dr = SelectRows(filter);
            if (dr.Length > 0)
            {
                return dr[0];
            }
            return null;
        }

        /// <summary>
        /// Выбирает строки таблицы по условию
        /// </summary>
        /// <param name="filter">Условие для строк</param>
        /// <returns>Строки данных</returns>
        private DataRow[] SelectRows(string filter)
        {
            DataTable dt = GetListsData();
            return dt.Select(filter);
        }

        #endregion DataTable

        #region Other

        /// <summary>
        /// Освойства списка для типа
        /// </summary>
        /// <typeparam name="T">Тип элементов</typeparam>
        /// <returns></returns>
        private ListName GetListaNameAttribute<T>()
        {
            Type type = typeof(T);
            
            //Вытиаем атрибут класса
            ListName listName = (ListName)Attribute.GetCustomAttribute(type, typeof(ListName));
            
            if (listName == null)
            {
                throw new Exception(string.Format("'{0}' not class data.", type));
            }

            return listName;
        }

        /// <summary>
        /// Проверяет коллонки у списка
        /// </summary>
        /// <param name="list">Данные списка</param>
        /// <param name="listItemsType">Тип элементов списка</param>
        private void CheckColumnsInList(ListData list, Type listItemsType)
        {
            //Получаем все свой-ва, помеченные соотвествующими атрибутами
            List<ListColumnBase> lstCols = list.GetColumnsData();
            List<string> existStaticNames = lstCols.Select(x => x.StaticName).ToList();
            PropertyInfo[] propertyes = Propertyes.GetAllDataItemPropertyesNoBase(listItemsType);

            Type attrType = typeof(AllDataItemAttribute);
            bool changed = false;

            foreach (PropertyInfo pi in propertyes)
            {
                AllDataItemAttribute attr = pi.GetCustomAttribute(attrType) as AllDataItemAttribute;

                //Проверяем на системные колонки
                if (AllDataColumns.IsSystemColumn(pi.Name))
                {
                    throw new Exception(string.Format("Class property '{0}' is system.", pi.Name));
                }
                if (AllDataColumns.IsSystemColumn(attr.StaticName))
                {
                    throw new Exception(string.Format("Static column name '{0}' is system.", attr.StaticName));
                }
                if (string.IsNullOrEmpty(attr.StaticName))
                {
                    throw new Exception("Static name is empty");
                }
                if (string.IsNullOrEmpty(attr.Title))
                {
                    throw new Exception("Title is empty");
                }

                if (lstCols.Where(x => x.StaticName == attr.StaticName).Count() == 0)
                {
                    //если нет такого элемента, создаем его
                    list.AddColumn(new ListColumnBase
                    {
                        StaticName = attr.StaticName,
                        Title = attr.Title,
                        Type = attr.Type,
                    });
                    changed = true;
                }
                else
                {
                    existStaticNames.Remove(existStaticNames.Where(x => x == attr.StaticName).First());
                }
            }

            //удаляем ненайденые колонки
            foreach (string namesNotFind in existStaticNames)
            {
                list.DeleteColumn(namesNotFind);
                changed = true;
            }

            if (changed)
            {
                list.UpdateList();
            }
        }

        #endregion Other
    }
}

/*
 * Gives typed and untyped access to the items of many lists, all kept in one shared table named by
 * the parent adapter's configuration. Each public entry point first resolves a ListData by type,
 * name or id from the parent's Lists. It then builds SQL through AllDataSQLQueryBuilder or
 * SQLQueryDelete and runs it through the parent's DatabaseAccess. Untyped reads are then decoded,
 * checked against the list's columns and paged in memory. Deletion has two stages: DeleteItems
 * moves items into the deleted state that GetDeletedItems reads and RestoreListItems reverses, and
 * ClearDeletedItems or the expiry cleanup then removes them. Folders are ordinary rows flagged
 * IsFolder, carrying FolderName and the parent path in Folder, so every folder operation is
 * composed of the same add, read, update and delete calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARNOLIA.DataBase.ListsValues;
using SQLinq;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Holds no state of its own besides the parent adapter. Every call reads the table name, the
    /// lists and the database access from that adapter, so results follow the parent's current
    /// configuration.
    /// </summary>
    public class AllData
    {
        /// <summary>
        /// Owning adapter that supplies Config, Lists, TableCreator and DatabaseAccess; it is set
        /// once in the constructor and never replaced.
        /// </summary>
        private SimpleDataAdapter _Parent;

        /// <summary>
        /// Internal, so instances are created only inside the library and stay bound to one adapter
        /// for their whole life.
        /// </summary>
        internal AllData(SimpleDataAdapter parent)
        {
            this._Parent = parent;
        }

        /// <summary>
        /// Создает таблицу для данных, если она еще не создана.
        /// </summary>
        public void CheckTable()
        {
            // Delegates table creation to the parent's table creator; every query in this class
            // targets that table, so this should run before the first read or write.
            this._Parent.TableCreator.CheckAllDataTable();
        }

        /// <summary>
        /// Выполняет запрос и получает таблицу с данными.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public DataTable GetData(String query)
        {
            // The query text is passed through unchanged. No list condition or deleted-state
            // condition is added here, unlike the GetItems and GetListItems paths, so the rows may
            // come from any list.
            return this._Parent.DatabaseAccess.GetData(query);
        }

        /// <summary>
        /// Возвращает значение, определяющее, содержит ли коллекция элементы.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query">Запрос.</param>
        /// <returns>Возвращает true, если в колекции есть элементы.</returns>
        public bool Contains<T>(SQLinq<T> query)
        {
            // Reads matching non-deleted items through the typed GetItems path with default
            // GetListItemsData and answers true when at least one came back; an empty result gives
            // false.
            var datas = this.GetItems<T>(query);
            return datas.Count > 0;
        }

        /// <summary>
        /// Возвращает значение, определяющее, содержит ли коллекция элементы.
        /// </summary>
        /// <param name="listName">Наименование списка.</param>
        /// <param name="queryWhere">Условия запроса.</param>
        /// <returns>Возвращает true, если в колекции есть элементы.</returns>
        public bool Contains(String listName, List<SQLQueryWhereElement> queryWhere)
        {
            // Resolves the list by name through the parent's Lists indexer, then checks it exactly
            // as the id overload does.
            var list = this._Parent.Lists[listName];
            return this.Contains(list, queryWhere);
        }

        /// <summary>
        /// Возвращает значение, определяющее, содержит ли коллекция элементы.
        /// </summary>
        /// <param name="listId">ID списка.</param>
        /// <param name="queryWhere">Условия запроса.</param>
        /// <returns>Возвращает true, если в колекции есть элементы.</returns>
        public bool Contains(Int32 listId, List<SQLQueryWhereElement> queryWhere)
        {
            var list = this._Parent.Lists.GetListById(listId);
            return this.Contains(list, queryWhere);
        }

        /// <summary>
        /// Возвращает значение, определяющее, содержит ли коллекция элементы.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="queryWhere">Условия запроса.</param>
        /// <returns>Возвращает true, если в колекции есть элементы.</returns>
        public bool Contains(ListData listData, List<SQLQueryWhereElement> queryWhere)
        {
            // The conditions go into a fresh GetListItemsData with default paging, and
            // GetListItems keeps the read limited to non-deleted rows of this list.
            var getData = new GetListItemsData() { QueryWhere = queryWhere };
            var listValues = this.GetListItems(listData, getData);
            return listValues.Rows.Count > 0;
        }

        /// <summary>
        /// Возвращает новый пустой экземпляр объекта.
        /// Тот же метод и в AllData, т.к. эта статика в SimpleDataAdapter тоже создает данные.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        static internal T GetNewListItemStatic<T>(Int32 listId)
        {
            var type = typeof(T);
            // GetConstructor with an empty type array finds only a public parameterless
            // constructor; when there is none, the exception names the type instead of failing
            // later in Invoke.
            var typeConstructor = type.GetConstructor(new Type[] { });
            if (typeConstructor == null)
                throw new Exception(String.Format("Class '{0}' not have default constructor.", type));
            T result = (T)typeConstructor.Invoke(new object[] { });
            // T must expose a public ListId property of type Int32, because the boxed Int32 is
            // written through reflection. For example, an item created with listId 3 comes back
            // with ListId 3 and every other property left at its default.
            var listIdProperty = type.GetProperty("ListId");
            listIdProperty.SetValue(result, listId);
            return result;
        }

        /// <summary>
        /// Возвращает новый пустой экземпляр объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        public T GetNewListItem<T>(Int32 listId)
        {
            // Instance wrapper over the static builder, so callers holding an AllData need no
            // access to the internal method.
            return AllData.GetNewListItemStatic<T>(listId);
        }

        /// <summary>
        /// Добавляет в список новый элемент.
        /// </summary>
        /// <param name="newItem">Добавляемый элемент.</param>
        public long AddItem<T>(T newItem)
        {
            // Wraps the item in a one-element array. With exactly one row, AddListItems takes the
            // scalar path, so the value returned is the result of that single insert query.
            return this.AddItems<T>(new T[] { newItem });
        }

        /// <summary>
        /// Добавляет в список новые элементы.
        /// </summary>
        /// <param name="newItems">Добавляемые элементы.</param>
        public long AddItems<T>(T[] newItems)
        {
            // The target list is chosen by the item type T. ListValues.Parse converts the typed
            // objects into rows, which then go through the same untyped add path used by
            // AddListItems.
            var list = this._Parent.Lists.GetList<T>();
            var listValues = ListValues.Parse(newItems);
            return this.AddListItems(listValues, list);
        }

        /// <summary>
        /// Добавляет в список новый элемент.
        /// </summary>
        /// <param name="values">Добавляемый элемент.</param>
        /// <param name="list">Список.</param>
        public long AddListItem(ListValueCollection values, ListData list)
        {
            // Wraps one untyped row in a new ListValues so it shares the batch path; a single row
            // means the scalar result of the insert is returned.
            var listValues = new ListValues();
            listValues.Rows.Add(values);
            return this.AddListItems(listValues, list);
        }

        /// <summary>
        /// Добавляет в список новые элементы.
        /// </summary>
        /// <param name="listValues">Добавляемые элементы.</param>
        /// <param name="list">Список.</param>
        public long AddListItems(ListValues listValues, ListData list)
        {
            // The row count decides how the query runs. For example, 3 rows make insertMany true,
            // so the statement runs without reading a value and -1 is returned. A single row runs
            // as a scalar query and its long result is returned. An empty ListValues also takes
            // the scalar branch, since 0 is not greater than 1.
            var insertMany = listValues.Rows.Count > 1;
            // The insert text for all rows is built in one go against the configured table name,
            // so a batch is sent to the database as one query.
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryAddListItems(listValues, list, this._Parent.Config.TableAllDataName);

            if (insertMany)
            {
                this._Parent.DatabaseAccess.ExecuteQuery(queryString);
                return -1;
            }
            else
            {
                // Whatever long ExecuteScalarLong reads is passed straight back; AddFolder returns
                // this same value as the id of the folder it creates.
                return this._Parent.DatabaseAccess.ExecuteScalarLong(queryString);
            }
        }

        /// <summary>
        /// Возвращает список всех неудаленных элементов.
        /// </summary>
        /// <param name="getData">Параметры получения.</param>
        public AllDataItemsCollection<T> GetItems<T>(GetListItemsData getData)
        {
            // An empty SQLinq<T> query adds no filter of its own, so only getData and the list
            // chosen by T decide which rows come back.
            return this.GetItems(new SQLinq<T>(), getData);
        }

        /// <summary>
        /// Возвращает список неудаленных элементов.
        /// </summary>
        /// <typeparam name="T">Тип списка.</typeparam>
        /// <param name="getData">Параметры получения.</param>
        /// <param name="query">Запрос.</param>
        public AllDataItemsCollection<T> GetItems<T>(SQLinq<T> query, GetListItemsData getData = null)
        {
            // A null getData becomes defaults here, and the state is fixed to NotDeleted; the
            // private overload holds the shared logic.
            if (getData == null)
                getData = new GetListItemsData();

            return this.GetItems(query, ItemsState.NotDeleted, getData);
        }

        /// <summary>
        /// Возвращает список элементов.
        /// </summary>
        /// <typeparam name="T">Тип списка.</typeparam>
        /// <param name="getData">Параметры получения.</param>
        /// <param name="itemsState">Получать удаленные или неудаленные записи.</param>
        /// <param name="query">Запрос.</param>
        private AllDataItemsCollection<T> GetItems<T>(SQLinq<T> query, ItemsState itemsState, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // A negative page size is replaced by 10, while zero and positive values pass through
            // unchanged. Because getData is the caller's object, this change remains visible to
            // the caller after the call.
            if (getData.ItemsInPage < 0)
                getData.ItemsInPage = 10;

            // The list is found from T, not from the query, so T must be registered in the
            // parent's Lists.
            var list = this._Parent.Lists.GetList<T>();

            // SQLinq turns the query into SQL text plus parameters, starting parameter numbering
            // at 0 with the prefix sqlinq_. The collected parameters are handed to ReadData
            // together with the built query so the two stay consistent.
            var sqLinqResult = query.ToSQL(0, "sqlinq_");
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryGetItems<T>(sqLinqResult, list, itemsState, getData, this._Parent.Config.TableAllDataName);

            int totalItemsCount;
            // Paging happens inside ReadData using PageIndex and ItemsInPage. ReadData also
            // reports the total number of matching items through its out parameter, and maps
            // columns using the list's column data.
            var result = this._Parent.DatabaseAccess.ReadData<T>(queryString, sqLinqResult.GetSQLParametrs(), list.GetColumnsData(), out totalItemsCount, getData.PageIndex, getData.ItemsInPage);

            // The total is written back into getData, so callers can work out page counts from the
            // same object they passed in.
            getData.TotalItemsCount = totalItemsCount;

            return result;
        }

        /// <summary>
        /// Возвращает элемент.
        /// </summary>
        /// <param name="listName">Наименование списка.</param>
        /// <param name="itemId">ID элемента.</param>
        public ListValueCollection GetListItem(String listName, Int64 itemId)
        {
            var list = this._Parent.Lists[listName];
            return this.GetListItem(list, itemId);
        }

        /// <summary>
        /// Возвращает элемент.
        /// </summary>
        /// <param name="listId">ID списка.</param>
        /// <param name="itemId">ID элемента.</param>
        public ListValueCollection GetListItem(Int32 listId, Int64 itemId)
        {
            // Resolves the list by id through GetListById and then reads it exactly like the name
            // overload.
            var list = this._Parent.Lists.GetListById(listId);
            return this.GetListItem(list, itemId);
        }

        /// <summary>
        /// Возвращает элемент.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="itemId">ID элемента.</param>
        public ListValueCollection GetListItem(ListData listData, Int64 itemId)
        {
            // Selects the item by an Id equality condition and returns the first row of the
            // result. It returns null when no non-deleted row of this list has that id, which also
            // covers an item that is currently in the deleted state.
            var queryWhere = new List<SQLQueryWhereElement>() { new SQLQueryWhereItem("Id", itemId, SQLColumnType.Int, "=") };
            var getData = new GetListItemsData() { QueryWhere = queryWhere };
            var listValues = this.GetListItems(listData, getData);

            if (listValues.Rows.Count > 0)
                return listValues.Rows[0];

            return null;
        }

        /// <summary>
        /// Возвращает элементы.
        /// </summary>
        /// <param name="listName">Наименование списка.</param>
        /// <param name="getData">Параметры получения элементов.</param>
        public ListValues GetListItems(String listName, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // Resolves the list by name, so no type T is needed; rows come back as untyped value
            // collections rather than typed objects.
            var list = this._Parent.Lists[listName];

            return this.GetListItems(list, getData);
        }

        /// <summary>
        /// Возвращает элементы.
        /// </summary>
        /// <param name="listId">ID списка.</param>
        /// <param name="getData">Параметры получения элементов.</param>
        public ListValues GetListItems(Int32 listId, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // Same as the name overload, but the list is found by its id.
            var list = this._Parent.Lists.GetListById(listId);

            return this.GetListItems(list, getData);
        }

        /// <summary>
        /// Возвращает элементы.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="getData">Параметры получения элементов.</param>
        public ListValues GetListItems(ListData listData, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // Public untyped reads always see only non-deleted rows. Deleted rows are reachable
            // only through GetDeletedItem, GetDeletedItems and the folder purge helpers.
            return this.GetListItems(listData, ItemsState.NotDeleted, getData);
        }

        /// <summary>
        /// Возвращает элементы.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="getData">Параметры получения элементов.</param>
        /// <param name="itemsState">Получать удаленные или неудаленные записи.</param>
        private ListValues GetListItems(ListData listData, ItemsState itemsState, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // The built query carries the list, the requested state and the getData conditions and
            // order; paging parameters are applied afterwards in memory by SelectPage.
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryGetListItems(listData, itemsState, getData, this._Parent.Config.TableAllDataName);

            var listValues = this._Parent.DatabaseAccess.GetListData(queryString);
            // Stored values are decoded first, so CheckColumns compares decoded rows against the
            // list's column definitions.
            AllDataParser.DecodeValues(listValues);
            AllDataParser.CheckColumns(listValues, listData.GetColumnsData());

            // The total must be recorded before SelectPage trims Rows to the requested page; taken
            // afterwards, it would give only the page size. For example, 25 matching rows with 10
            // items per page report a total of 25, while Rows keeps at most 10.
            getData.TotalItemsCount = listValues.Rows.Count;
            AllDataParser.SelectPage(listValues, getData);

            return listValues;
        }

        /// <summary>
        /// Обновляет в списке существующий элемент.
        /// </summary>
        /// <param name="newItem">Обновляемый элемент.</param>
        public void UpdateItem<T>(T newItem)
        {
            this.UpdateItems<T>(new T[] { newItem });
        }

        /// <summary>
        /// Обновляет в списке существующие элементы.
        /// </summary>
        /// <param name="newItems">Обновляемые элементы.</param>
        public void UpdateItems<T>(T[] newItems)
        {
            // The list is chosen by T, and the typed objects are converted with ListValues.Parse,
            // the same conversion AddItems uses.
            var list = this._Parent.Lists.GetList<T>();
            var listValues = ListValues.Parse(newItems);
            this.UpdateListItems(listValues, list);
        }

        /// <summary>
        /// Обновляет в списке существующий элемент.
        /// </summary>
        /// <param name="values">Обновляемый элемент.</param>
        /// <param name="list">Список.</param>
        public void UpdateListItem(ListValueCollection values, ListData list)
        {
            // Wraps one row so single updates share the batch update path.
            ListValues listValues = new ListValues();
            listValues.Rows.Add(values);
            this.UpdateListItems(listValues, list);
        }

        /// <summary>
        /// Обновляет в списке существующие элементы.
        /// </summary>
        /// <param name="listValues">Обновляемые элементы.</param>
        /// <param name="list">Список.</param>
        public void UpdateListItems(ListValues listValues, ListData list)
        {
            // All rows go into one query text that is executed once. Nothing is returned, so the
            // number of rows actually changed is not reported to the caller.
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryUpdateListItems(listValues, list, this._Parent.Config.TableAllDataName);

            this._Parent.DatabaseAccess.ExecuteQuery(queryString);
        }

        /// <summary>
        /// Удаляет из списка существующий элемент.
        /// </summary>
        /// <param name="id">ID удаляемого элемента.</param>
        public void DeleteItem(long id)
        {
            this.DeleteItems(new long[] { id });
        }

        /// <summary>
        /// Удаляет из списка существующие элементы.
        /// </summary>
        /// <param name="ids">ID удаляемых элементов.</param>
        public void DeleteItems(long[] ids)
        {
            // Only the ids and the table name reach the query, with no list condition, so ids from
            // any list in the shared table are affected. The result is the deleted state that
            // RestoreListItems reverses and ClearDeletedItems finishes.
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryDeleteItems(ids, this._Parent.Config.TableAllDataName);

            this._Parent.DatabaseAccess.ExecuteQuery(queryString);
        }

        /// <summary>
        /// Удаляет удаленные элементы в таблице списка данных.
        /// </summary>
        public void ClearDeletedItems<T>()
        {
            var list = this._Parent.Lists.GetList<T>();
            this.ClearDeletedItems(list);
        }

        /// <summary>
        /// Удаляет удаленные элементы в таблице списка данных.
        /// </summary>
        /// <param name="list">Список.</param>
        public void ClearDeletedItems(ListData list)
        {
            // Reads this list's deleted rows through GetDeletedItems with default
            // GetListItemsData, after its in-memory paging, and purges exactly the ids collected
            // from those rows.
            var deletedItems = this.GetDeletedItems(list);
            // The Id value is unboxed directly to long, so it must be stored as a long; any other
            // boxed type makes the cast throw.
            var ids = deletedItems.DeletedItems.Rows.Select(x => (long)x["Id"].Value).ToArray();

            this.ClearDeletedItems(ids);
        }

        /// <summary>
        /// Удаляет удаленный элемент.
        /// </summary>
        /// <param name="id">ID элемента.</param>
        public void ClearDeletedItem(long id)
        {
            this.ClearDeletedItems(new long[] { id });
        }

        /// <summary>
        /// Удаляет удаленные элементы.
        /// </summary>
        /// <param name="ids">ID удаляемых элементов.</param>
        public void ClearDeletedItems(long[] ids)
        {
            // This is the final removal step for items already in the deleted state; like
            // DeleteItems, it filters by id only, not by list.
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryClearDeletedItems(ids, this._Parent.Config.TableAllDataName);

            this._Parent.DatabaseAccess.ExecuteQuery(queryString);
        }

        /// <summary>
        /// Удаляет из списка существующие элемент и очищает его.
        /// </summary>
        /// <param name="id">ID удаляемого элемента.</param>
        public void DeleteAndClearItem(long id)
        {
            this.DeleteAndClearItems(new long[] { id });
        }

        /// <summary>
        /// Удаляет из списка существующие элементы и очищает их.
        /// </summary>
        /// <param name="ids">ID удаляемых элементов.</param>
        public void DeleteAndClearItems(long[] ids)
        {
            // DeleteItems runs before ClearDeletedItems with the same ids, following the two-stage
            // order in which clearing acts on items that were first put into the deleted state.
            this.DeleteItems(ids);
            this.ClearDeletedItems(ids);
        }

        /// <summary>
        /// Возвращает удаленные элементы списка.
        /// </summary>
        /// <param name="getData">Параметры получения элементов.</param>
        public DeletedListItemsData GetDeletedItems<T>(GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // The list comes from T; getData is passed on, so its conditions and paging apply to
            // the deleted rows as well.
            var list = this._Parent.Lists.GetList<T>();

            return this.GetDeletedItems(list, getData);
        }

        /// <summary>
        /// Возвращает удаленный эелемент списка.
        /// </summary>
        /// <param name="id">ID эелемента списка.</param>
        /// <param name="listData">Список.</param>
        public ListValues GetDeletedItem(long id, ListData listData)
        {
            // Uses the same Id filter as GetListItem but reads the deleted state. It returns a
            // ListValues that is empty when the id is not in the deleted state in this list.
            var queryWhere = new List<SQLQueryWhereElement>() { new SQLQueryWhereItem("Id", id, SQLColumnType.Int, "=") };
            var getData = new GetListItemsData() { QueryWhere = queryWhere };
            return this.GetListItems(listData, ItemsState.Deleted, getData);
        }

        /// <summary>
        /// Возвращает удаленные элементы списка.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="getData">Параметры получения элементов.</param>
        public DeletedListItemsData GetDeletedItems(ListData listData, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // Reads deleted rows with the caller's conditions and paging, then pairs them with the
            // list so each result says which list its rows came from.
            var deletedItems = this.GetListItems(listData, ItemsState.Deleted, getData);

            return new DeletedListItemsData() { DeletedItems = deletedItems, List = listData };
        }

        /// <summary>
        /// Возвращает удаленные элементы из всех списков.
        /// </summary>
        public DeletedListItemsData[] GetDeletedItemsFromAllLists()
        {
            // Calls GetDeletedItems once per registered list, each as a separate query with
            // default paging.
            var lists = this._Parent.Lists.GetAllLists();

            var listsData = new List<DeletedListItemsData>();
            DeletedListItemsData deletedItemsData;
            foreach (ListData list in lists)
            {
                deletedItemsData = this.GetDeletedItems(list);
                // Lists with no deleted rows are skipped, so when nothing is deleted anywhere the
                // result is an empty array rather than one entry per list.
                if (deletedItemsData.DeletedItems.Rows.Count > 0)
                    listsData.Add(deletedItemsData);
            }

            return listsData.ToArray();
        }

        /// <summary>
        /// Восстановить элемент списка.
        /// </summary>
        /// <param name="id">ID восстанавливаемого элемента.</param>
        public void RestoreListItem(long id)
        {
            this.RestoreListItems(new long[] { id });
        }

        /// <summary>
        /// Восстановить элементы списка.
        /// </summary>
        /// <param name="ids">ID восстанавливаемых элементов.</param>
        public void RestoreListItems(long[] ids)
        {
            // Restores by id only, with no list check, reversing DeleteItems for the rows that are
            // still in the table.
            var queryString = AllDataSQLQueryBuilder.GetSQLQueryRestoreListItems(ids, this._Parent.Config.TableAllDataName);

            this._Parent.DatabaseAccess.ExecuteQuery(queryString);
        }

        /// <summary>
        /// Проверяет таблицу данных, которые мало использовались, или давно не обновлялись и удаляются.
        /// </summary>
        /// <param name="expiredTimeSpan">От момента последнего прочтения или обновления, до текущего момента, сколько прошло времени.</param>
        public void CheckAllDataItems(TimeSpan expiredTimeSpan)
        {
            // Runs two independent deletes with the same cutoff: first rows that belong to no
            // registered list, then deleted rows of any list. Both compare ModifyDate with now
            // minus the span, so a span of 30 days removes rows last modified more than 30 days
            // ago.
            this.ClearNoUseItems(expiredTimeSpan);
            this.ClearExpiredItems(expiredTimeSpan);
        }

        /// <summary>
        /// Удаляет данные, которые неиспользуются.
        /// </summary>
        /// <param name="expiredTimeSpan">От момента последнего прочтения до текущего момента, сколько прошло времени.</param>
        private void ClearNoUseItems(TimeSpan expiredTimeSpan)
        {
            // Builds a DELETE on the shared table with two AND-ed parts: ListId differs from every
            // known list id, and ModifyDate is older than the cutoff. Items of registered lists
            // are never touched here, whether they are deleted or not.
            var queryDelete = new SQLQueryDelete(this._Parent.Config.TableAllDataName);
            var lists = this._Parent.Lists.GetAllLists();
            queryDelete.AddQueryWhereConditionAnd(this.GetListsWhere(lists));
            queryDelete.AddQueryWhereConditionAnd(this.GetExpiredQuery(expiredTimeSpan));
            string query = queryDelete.ToSQL();
            this._Parent.DatabaseAccess.ExecuteQuery(query);
        }

        /// <summary>
        /// Возвращает SQLQueryWhereItem проверки времени.
        /// </summary>
        /// <param name="expiredTimeSpan">От момента последнего прочтения до текущего момента, сколько прошло времени.</param>
        private SQLQueryWhereItem GetExpiredQuery(TimeSpan expiredTimeSpan)
        {
            // Uses local time from DateTime.Now, so ModifyDate is compared as local time. The
            // strict "<" keeps a row whose ModifyDate equals the cutoff exactly.
            var deleteItemTime = DateTime.Now - expiredTimeSpan;
            return new SQLQueryWhereItem("ModifyDate", deleteItemTime, SQLColumnType.DateTime, "<");
        }

        /// <summary>
        /// Возвращает условие, проверяющее, что элемент не относится ни к списку из списка.
        /// </summary>
        /// <param name="lists">Списки.</param>
        private SQLQueryWhereItems GetListsWhere(ListDataCollection lists)
        {
            var result = new SQLQueryWhereItems();

            // Adds one ListId != id test per registered list.
            foreach (ListData list in lists)
                result.Items.Add(new SQLQueryWhereItem("ListId", list.Id, SQLColumnType.Int, "!="));

            // Join links the tests with an And condition, so for lists 1, 2 and 3 the group reads
            // ListId != 1 And ListId != 2 And ListId != 3, matching only rows of no known list.
            result.Items = result.Items.Join(new SQLQueryWhereCondition(SQLQueryCondition.And));

            return result;
        }

        /// <summary>
        /// Очищает удаленные элементы, которые неиспользованы уже достаточно долго.
        /// </summary>
        /// <param name="expiredTimeSpan">От момента последнего прочтения до текущего момента, сколько прошло времени.</param>
        private void ClearExpiredItems(TimeSpan expiredTimeSpan)
        {
            // The cutoff is computed the same way as in GetExpiredQuery.
            var deleteItemTime = DateTime.Now - expiredTimeSpan;
            var queryDelete = new SQLQueryDelete(this._Parent.Config.TableAllDataName);
            // The condition list is written out as item, And, item, so only rows that are both
            // older than the cutoff and flagged IsDeleted are removed. No ListId test is added, so
            // this covers every list.
            queryDelete.Where = new List<SQLQueryWhereElement>() { new SQLQueryWhereItem("ModifyDate", deleteItemTime, SQLColumnType.DateTime, "<"), new SQLQueryWhereCondition(SQLQueryCondition.And), new SQLQueryWhereItem("IsDeleted", 1, SQLColumnType.Bool, "=") };
            string query = queryDelete.ToSQL();
            this._Parent.DatabaseAccess.ExecuteQuery(query);
        }

        /// <summary>
        /// Проверяет, что папка существует.
        /// </summary>
        /// <param name="folder">Проверяемая папка.</param>
        public Boolean ContainsFolder<T>(String folder)
        {
            // The list comes from T; the path string is then parsed by the ListData overload.
            var list = this._Parent.Lists.GetList<T>();
            return this.ContainsFolder(list, folder);
        }

        /// <summary>
        /// Проверяет, что папка существует.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Проверяемая папка.</param>
        public Boolean ContainsFolder(ListData listData, String folder)
        {
            // The path string becomes an AllDataFolderInfo, whose Name and ParentFolder drive the
            // lookup.
            var folderPath = new AllDataFolderInfo(folder);
            return this.ContainsFolder(listData, folderPath);
        }

        /// <summary>
        /// Проверяет, что папка существует.
        /// </summary>
        /// <param name="folder">Проверяемая папка.</param>
        public Boolean ContainsFolder<T>(AllDataFolderInfo folder)
        {
            var list = this._Parent.Lists.GetList<T>();
            return this.ContainsFolder(list, folder);
        }

        /// <summary>
        /// Проверяет, что папка существует.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Проверяемая папка.</param>
        public Boolean ContainsFolder(ListData listData, AllDataFolderInfo folder)
        {
            // A folder with a null or empty Name always counts as existing, without any query;
            // this is what lets AddFolder's parent check pass when the parent resolves to such a
            // name.
            if (String.IsNullOrEmpty(folder.Name))
                return true;

            // Otherwise the folder exists only when a non-deleted folder row matches both the name
            // and the parent path; a folder that is only in the deleted state reports false.
            var listValues = this.GetFolders(listData, folder);

            return listValues.Rows.Count > 0;
        }

        /// <summary>
        /// Добавляет папку.
        /// </summary>
        /// <param name="folder">Путь к добавляемой папке.</param>
        public long AddFolder<T>(AllDataFolderInfo folder)
        {
            var list = this._Parent.Lists.GetList<T>();
            return this.AddFolder(list, folder);
        }

        /// <summary>
        /// Добавляет папку.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к добавляемой папке.</param>
        public long AddFolder(ListData listData, AllDataFolderInfo folder)
        {
            // The parent must exist before a child is added; otherwise the call throws and nothing
            // is inserted.
            if (!this.ContainsFolder(listData, folder.ParentFolder))
                throw new Exception("Папка не создана.");

            // Duplicates are checked against non-deleted folders only, so a folder that sits only
            // in the deleted state does not block a new one with the same name and parent.
            if (this.ContainsFolder(listData, folder))
                throw new Exception("Папка уже существует.");

            // A folder row is built from scratch with just three columns. IsFolder is true,
            // FolderName is the folder's own name and Folder is its parent path, each column taken
            // through CheckAndGetColumn before its value is set.
            var listValues = new ListValues();
            var folderListValueCollection = listValues.AddNewRow();
            var column = listValues.Columns.CheckAndGetColumn("IsFolder");
            folderListValueCollection[column].Value = true;
            column = listValues.Columns.CheckAndGetColumn("FolderName");
            folderListValueCollection[column].Value = folder.Name;
            column = listValues.Columns.CheckAndGetColumn("Folder");
            folderListValueCollection[column].Value = folder.ParentFolder;

            // A single row takes the scalar insert path, so the returned value is what that insert
            // yields.
            return this.AddListItems(listValues, listData);
        }

        /// <summary>
        /// Возвращает папки в папке.
        /// </summary>
        /// <param name="folder">Полный путь к папке, из которой нужно получить папки.</param>
        public AllDataItemsCollection<T> GetFoldersInFolder<T>(String folder)
        {
            // Lists only direct child folders, meaning rows whose Folder equals the given path and
            // whose IsFolder is true, ordered by FolderName; ordinary items are left out.
            var getData = this.GetFolderInFolderData(folder);
            return this.GetItems<T>(getData);
        }

        /// <summary>
        /// Возвращает папки в папке.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Полный путь к папке, из которой нужно получить папки.</param>
        public ListValues GetFoldersInFolder(ListData listData, String folder)
        {
            var getData = this.GetFolderInFolderData(folder);
            return this.GetListItems(listData, getData);
        }

        /// <summary>
        /// Возвращает параметры запроса папок в папке.
        /// </summary>
        /// <param name="folder">Полный путь к папке, из которой нужно получить папки.</param>
        private GetListItemsData GetFolderInFolderData(String folder)
        {
            // A null path is replaced with an empty string, so the equality test compares against
            // an empty Folder rather than against null.
            if (folder == null)
                folder = String.Empty;

            var getData = new GetListItemsData();
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder, SQLColumnType.Text, "="));
            // The flag is compared with Boolean.TrueString, the text "True", under the Bool column
            // type, in the same way as GetFolderData.
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("IsFolder", Boolean.TrueString, SQLColumnType.Bool, "="));
            getData.QueryOrder.Add(new SQLQueryOrderByItem("FolderName"));
            return getData;
        }

        /// <summary>
        /// Возвращает данные о папке.
        /// </summary>
        /// <param name="folder">Полный путь к папке.</param>
        public T GetFolder<T>(String folder)
        {
            var folderPath = new AllDataFolderInfo(folder);
            return this.GetFolder<T>(folderPath);
        }

        /// <summary>
        /// Возвращает данные о папке.
        /// </summary>
        /// <param name="folder">Путь к папке.</param>
        public T GetFolder<T>(AllDataFolderInfo folder)
        {
            // Takes the first row of the typed folder query; an empty result throws rather than
            // returning a default value.
            var folders = this.GetFolders<T>(folder);

            if (folders.Count == 0)
                throw new Exception("Folder not found.");

            return folders[0];
        }

        /// <summary>
        /// Возвращает данные о папке.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Полный путь к папке.</param>
        public ListValueCollection GetFolder(ListData listData, String folder)
        {
            var folderPath = new AllDataFolderInfo(folder);
            return this.GetFolder(listData, folderPath);
        }

        /// <summary>
        /// Возвращает данные о папке.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к папке.</param>
        public ListValueCollection GetFolder(ListData listData, AllDataFolderInfo folder)
        {
            // The untyped counterpart also throws when no non-deleted folder row matches, so
            // callers should check ContainsFolder first to avoid the exception.
            var listValues = this.GetFolders(listData, folder);

            if (listValues.Rows.Count == 0)
                throw new Exception("Folder not fount.");

            return listValues.Rows[0];
        }

        /// <summary>
        /// Возвращает данные о папке.
        /// </summary>
        /// <param name="folder">Путь к папке.</param>
        private AllDataItemsCollection<T> GetFolders<T>(AllDataFolderInfo folder)
        {
            // Typed and untyped folder reads share GetFolderData, so both match by IsFolder,
            // FolderName and parent path and see only non-deleted rows.
            var getData = this.GetFolderData(folder);
            return this.GetItems<T>(getData);
        }

        /// <summary>
        /// Возвращает данные о папке.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к папке.</param>
        private ListValues GetFolders(ListData listData, AllDataFolderInfo folder)
        {
            var getData = this.GetFolderData(folder);
            return this.GetListItems(listData, getData);
        }

        /// <summary>
        /// Возвращает параметры запроса.
        /// </summary>
        /// <param name="folder">Путь к папке.</param>
        private GetListItemsData GetFolderData(AllDataFolderInfo folder)
        {
            // The three conditions are AND-ed, so a match needs the folder flag, the exact name
            // and the exact parent path; two folders with the same name under different parents
            // stay distinct.
            var getData = new GetListItemsData();
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("IsFolder", Boolean.TrueString, SQLColumnType.Bool, "="));
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("FolderName", folder.Name, SQLColumnType.String, "="));
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder.ParentFolder, SQLColumnType.Text, "="));
            getData.QueryOrder.Add(new SQLQueryOrderByItem("FolderName"));
            return getData;
        }

        /// <summary>
        /// Обновляет папку.
        /// </summary>
        /// <param name="oldFolder">Старый путь к папке.</param>
        /// <param name="newFolderName">Новое имя папки.</param>
        public void UpdateFolder<T>(AllDataFolderInfo oldFolder, String newFolderName)
        {
            var list = this._Parent.Lists.GetList<T>();
            this.UpdateFolder(list, oldFolder, newFolderName);
        }

        /// <summary>
        /// Обновляет папку.
        /// </summary>
        /// <param name="list">Список.</param>
        /// <param name="oldFolder">Старый путь к папке.</param>
        /// <param name="newFolderName">Новое имя папки.</param>
        public void UpdateFolder(ListData list, AllDataFolderInfo oldFolder, String newFolderName)
        {
            // A missing folder makes the rename a silent no-op rather than an error.
            if (!this.ContainsFolder(list, oldFolder))
                return;

            // The folder row is read, its FolderName is replaced in memory, and the row is written
            // back through UpdateListItem.
            var folderListValueCollection = this.GetFolder(list, oldFolder);
            folderListValueCollection["FolderName"].Value = newFolderName;
            this.UpdateListItem(folderListValueCollection, list);

            // Runs after the folder row is renamed and moves the rows that were filed under the
            // old path; oldFolder still describes that old path.
            this.UpdateItemsInFolder(list, oldFolder, newFolderName);
        }

        /// <summary>
        /// Обновляет вложенные папки и элементы.
        /// </summary>
        /// <param name="list">Список.</param>
        /// <param name="oldFolder">Старый путь к папке.</param>
        /// <param name="newFolderName">Новое имя папки.</param>
        private void UpdateItemsInFolder(ListData list, AllDataFolderInfo oldFolder, String newFolderName)
        {
            // The new full path keeps the old parent and swaps only the last name. For example, a
            // parent A with old name B and new name C moves rows from the path of B under A to the
            // path of C under A.
            var newFolder = new AllDataFolderInfo(newFolderName, oldFolder.ParentFolder);

            GetListItemsData getData = new GetListItemsData();
            // Rows filed under the old full path or under any folder below it are selected, items
            // and folders alike (a condition on IsFolder keeps the query from leaving folders out).
            // Each one gets the old path at the start of its Folder replaced by the new full path,
            // and all of them are written in one update query.
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", oldFolder.FullFolder, SQLColumnType.String, "="));
            getData.AddQueryWhereConditionOr(new SQLQueryWhereItem("Folder", oldFolder.FullFolder.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "/%", SQLColumnType.String, "LIKE"));
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("IsFolder", null, SQLColumnType.Bool, "IS NOT"));
            var listValuesInFolder = this.GetListItems(list, getData);
            foreach (ListValueCollection itemAllDataCollection in listValuesInFolder.Rows)
            {
                var folder = itemAllDataCollection["Folder"];
                folder.Value = newFolder.FullFolder + ((String)folder.Value).Substring(oldFolder.FullFolder.Length);
            }

            this.UpdateListItems(listValuesInFolder, list);
        }

        /// <summary>
        /// Удаляет папку с элементами.
        /// </summary>
        /// <param name="folder">Путь к удаляемой папке.</param>
        public void DeleteFolder<T>(String folder)
        {
            // Parses the path string and then resolves the list from T.
            var folderPath = new AllDataFolderInfo(folder);
            this.DeleteFolder<T>(folderPath);
        }

        /// <summary>
        /// Удаляет папку с элементами.
        /// </summary>
        /// <param name="folder">Путь к удаляемой папке.</param>
        public void DeleteFolder<T>(AllDataFolderInfo folder)
        {
            var list = this._Parent.Lists.GetList<T>();
            this.DeleteFolder(list, folder);
        }

        /// <summary>
        /// Удаляет папку с элементами.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Полный путь к удаляемой папке.</param>
        public void DeleteFolder(ListData listData, String folder)
        {
            var folderPath = new AllDataFolderInfo(folder);
            this.DeleteFolder(listData, folderPath);
        }

        /// <summary>
        /// Удаляет папку с элементами.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к удаляемой папке.</param>
        public void DeleteFolder(ListData listData, AllDataFolderInfo folder)
        {
            // The folder row must exist, since GetFolder throws otherwise, and its Id is captured
            // before any child is touched. Child folders are deleted depth-first, then the items
            // directly in this folder, and the folder row itself last.
            var folderListValueCollection = this.GetFolder(listData, folder);
            var id = (long)folderListValueCollection["Id"].Value;

            var folders = this.GetFoldersInFolder(listData, folder.FullFolder);
            AllDataFolderInfo childFolder;
            foreach (ListValueCollection childFolderListValueCollection in folders.Rows)
            {
                // Each child's AllDataFolderInfo is rebuilt from its stored FolderName and Folder
                // columns, so the recursive call looks the child up by name and parent.
                childFolder = new AllDataFolderInfo((String)childFolderListValueCollection["FolderName"].Value, (String)childFolderListValueCollection["Folder"].Value);
                this.DeleteFolder(listData, childFolder);
            }

            // Child folder rows were already put into the deleted state by the recursion, so this
            // step catches the remaining non-deleted rows filed directly under this path.
            this.DeleteAllItemsInFolder(listData, folder.FullFolder);
            this.DeleteItem(id);
        }

        /// <summary>
        /// Удаляет папку с элементами.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Полный путь к папке.</param>
        private void DeleteAllItemsInFolder(ListData listData, String folder)
        {
            // Collects the ids of non-deleted rows whose Folder equals the path exactly and marks
            // them deleted in one call. An empty folder gives an empty id array, which is still
            // passed to DeleteItems.
            GetListItemsData getData = new GetListItemsData();
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder, SQLColumnType.Text, "="));
            var listValuesInFolder = this.GetListItems(listData, getData);
            var ids = listValuesInFolder.Rows.Select(x => (long)x["Id"].Value).ToArray();
            this.DeleteItems(ids);
        }

        /// <summary>
        /// Возвращает удаленную папку.
        /// </summary>
        /// <param name="folder">Путь к папке.</param>
        public ListValueCollection GetDeletedFolder<T>(AllDataFolderInfo folder)
        {
            // The list comes from T; lookup and error handling are the same as in the ListData
            // overload.
            var list = this._Parent.Lists.GetList<T>();
            return this.GetDeletedFolder(list, folder);
        }

        /// <summary>
        /// Возвращает удаленную папку.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к папке.</param>
        public ListValueCollection GetDeletedFolder(ListData listData, AllDataFolderInfo folder)
        {
            // Reuses the folder conditions but reads the deleted state. When several deleted rows
            // match the same name and path, for example after a folder is deleted, recreated and
            // deleted again, the last row returned is chosen.
            var getData = this.GetFolderData(folder);
            var deletedListItemsData = this.GetDeletedItems(listData, getData);

            if (deletedListItemsData.DeletedItems.Rows.Count == 0)
                throw new Exception("Folder not fount.");

            return deletedListItemsData.DeletedItems.Rows[deletedListItemsData.DeletedItems.Rows.Count - 1];
        }

        /// <summary>
        /// Возвращает удаленные папки.
        /// </summary>
        /// <param name="folder">Путь к папке.</param>
        public DeletedListItemsData GetDeletedFolders<T>(String folder)
        {
            // Returns the deleted direct child folders of a path, using the same child-folder
            // conditions as GetFoldersInFolder but against the deleted state.
            var getData = this.GetFolderInFolderData(folder);
            return this.GetDeletedItems<T>(getData);
        }

        /// <summary>
        /// Возвращает удаленные папки.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к папке.</param>
        public DeletedListItemsData GetDeletedFolders(ListData listData, String folder)
        {
            var getData = this.GetFolderInFolderData(folder);
            return this.GetDeletedItems(listData, getData);
        }

        /// <summary>
        /// Удаляет папку.
        /// </summary>
        /// <param name="folder">Путь к папке.</param>
        public void ClearDeletedFolder<T>(AllDataFolderInfo folder)
        {
            var list = this._Parent.Lists.GetList<T>();
            this.ClearDeletedFolder(list, folder);
        }

        /// <summary>
        /// Удаляет папку.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Путь к папке.</param>
        public void ClearDeletedFolder(ListData listData, AllDataFolderInfo folder)
        {
            // Mirrors DeleteFolder for the purge stage. The deleted folder row must exist, its
            // deleted child folders are purged recursively, then the deleted items directly in it,
            // and finally the folder row by its captured id.
            var folderListValueCollection = this.GetDeletedFolder(listData, folder);
            var id = (long)folderListValueCollection["Id"].Value;

            var deletedFolders = this.GetDeletedFolders(listData, folder.FullFolder);
            AllDataFolderInfo deletedFolder;
            foreach (ListValueCollection deletedFolderListValueCollection in deletedFolders.DeletedItems.Rows)
            {
                deletedFolder = new AllDataFolderInfo((String)deletedFolderListValueCollection["FolderName"].Value, (String)deletedFolderListValueCollection["Folder"].Value);
                this.ClearDeletedFolder(listData, deletedFolder);
            }

            this.ClearDeletedItemsInFolder(listData, folder.FullFolder);
            this.ClearDeletedItem(id);
        }

        /// <summary>
        /// Удаляет удаленные элементы папки.
        /// </summary>
        /// <param name="listData">Список.</param>
        /// <param name="folder">Полный путь к папке.</param>
        private void ClearDeletedItemsInFolder(ListData listData, String folder)
        {
            // Only rows in the deleted state whose Folder equals this exact path are purged; an
            // item that is still live in the folder is not selected here.
            GetListItemsData getData = new GetListItemsData();
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder, SQLColumnType.Text, "="));
            var listValuesInFolder = this.GetListItems(listData, ItemsState.Deleted, getData);
            var ids = listValuesInFolder.Rows.Select(x => (long)x["Id"].Value).ToArray();
            this.ClearDeletedItems(ids);
        }
    }
}

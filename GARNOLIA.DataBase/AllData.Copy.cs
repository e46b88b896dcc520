/*
 * Gives one entry point for reading and changing the rows of every list, all kept in one shared
 * items table. Each public call resolves a ListData by name, by id or from the item type T, and
 * gets its SQL from AllDataSQLQueryBuilder against the table named in the parent's config. That
 * SQL runs through the parent's DatabaseAccess. Typed calls convert objects with ListValues.Parse
 * or read them back through ReadData<T>, while ListValues calls decode, column-check and page rows
 * in memory through AllDataParser. Reads take an ItemsState, so the same paths serve live and
 * deleted rows; deleting, restoring and clearing are separate queries on item ids. Folders are
 * ordinary rows with IsFolder set, a FolderName and a Folder column holding the parent path, and
 * the GetListItemsData passed in gets TotalItemsCount written back into it.
 */
using SQLinq;
using GARNOLIA.DataBase.ListsValues;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Holds no data of its own: every call goes through the parent adapter for list metadata,
    /// configuration and database access, so results depend on that adapter's current lists and
    /// table name.
    /// </summary>
    public class AllData
    {
        /// <summary>
        /// Set once by the constructor and used by every method; it supplies Lists,
        /// Config.TableAllDataName, DatabaseAccess and TableCreator.
        /// </summary>
        private SimpleDataAdapter _Parent;

        /// <summary>
        /// Internal, so instances are made only inside this assembly by the owning adapter, which
        /// passes itself in.
        /// </summary>
        internal AllData(SimpleDataAdapter parent)
        {
            _Parent = parent;
        }

        //Check Data

        public void CheckTable()
        {
            // Delegates the check of the shared table to the parent's table creator; no other
            // method here calls it, so callers decide when it runs.
            _Parent.TableCreator.CheckAllDataTable();
        }

        //Execute Query
        /// <summary>
        /// Execute sql query
        /// </summary>
        /// <param name="query">sql query to execute</param>
        /// <returns>Data from send query</returns>
        public DataTable GetData(string query)
        {
            // Runs the query text as given and returns the raw DataTable, without the decoding,
            // column checks or paging that the list readers apply.
            return _Parent.DatabaseAccess.GetData(query);
        }

        //Exists
        /// <summary>
        ///     Check data from SQLinq
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="query">SQLinq query</param>
        /// <returns>Status of data</returns>
        public bool Contains<T>(SQLinq<T> query)
        {
            // Goes through the paged typed reader with a default GetListItemsData and only rows
            // that are not deleted, so the answer is true when that read yields at least one item.
            var items = GetItems(query);
            return items.Count > 0;
        }

        /// <summary>
        /// Check list item by list name and query where.
        /// </summary>
        /// <param name="listName">Name of list.</param>
        /// <param name="queryWhere">Query where.</param>
        /// <returns>Status of item.</returns>
        public bool Contains(string listName, List<SQLQueryWhereElement> queryWhere)
        {
            var listData = _Parent.Lists[listName];
            return Contains(listData, queryWhere);
        }

        /// <summary>
        /// Check list item by list id and query where.
        /// </summary>
        /// <param name="listId">Id of list.</param>
        /// <param name="queryWhere">Query where.</param>
        /// <returns>Status of item.</returns>
        public bool Contains(int listId, List<SQLQueryWhereElement> queryWhere)
        {
            var listData = _Parent.Lists.GetListById(listId);
            return Contains(listData, queryWhere);
        }

        /// <summary>
        /// Check list item by list info and query where.
        /// </summary>
        /// <param name="listData">List infromation.</param>
        /// <param name="queryWhere">Query where.</param>
        /// <returns>Status of item.</returns>
        public bool Contains(ListData listData, List<SQLQueryWhereElement> queryWhere)
        {
            var queryData = new GetListItemsData
            {
                QueryWhere = queryWhere
            };
            // Reads only rows that are not deleted, with the default paging of GetListItemsData,
            // and counts the rows left after the page is selected.
            var items = GetListItems(listData, queryData);
            return items.Rows.Count > 0;
        }

        //Create new item
        internal static T GetNewListItemStatic<T>(int listId)
        {
            // Builds the instance through reflection instead of new T(), so no generic constraint
            // is needed; T must have a public parameterless constructor, otherwise an exception
            // naming the type is thrown.
            var itemType = typeof(T);

            ConstructorInfo constructor = itemType.GetConstructor(new Type[0]);
            if (constructor == null)
                throw new Exception(string.Format("Class '{0}' not have default constructor.", itemType));

            T newItem = (T)constructor.Invoke(null);

            // T must also have a public ListId property that accepts an int, since the property is
            // looked up and set with no check on the lookup result.
            PropertyInfo propertyInfo = itemType.GetProperty("ListId");
            propertyInfo.SetValue(newItem, listId);

            return newItem;
        }

        /// <summary>
        ///     Get new created list item
        /// </summary>
        /// <typeparam name="T">List item type</typeparam>
        /// <param name="listId">List Id</param>
        /// <returns>New list item</returns>
        public T GetNewListItem<T>(int listId)
        {
            // Only stamps ListId on an empty object; nothing reaches the database until the object
            // is passed to AddItem or AddItems.
            return GetNewListItemStatic<T>(listId);
        }

        //Add
        /// <summary>
        ///     Add new list item.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <typeparam name="T">Type of item.</typeparam>
        /// <param name="newItem">Item for create.</param>
        /// <returns>Status of item.</returns>
        public long AddItem<T>(T newItem)
        {
            // Wraps the item in a one-element array, so the single-row branch of AddListItems runs
            // and its scalar result is returned.
            return AddItems(new[] { newItem });
        }

        /// <summary>
        ///     Add new list items.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <typeparam name="T">Type of item.</typeparam>
        /// <param name="newItems">Items for create.</param>
        /// <returns>Status of item.</returns>
        public long AddItems<T>(T[] newItems)
        {
            // The target list is chosen by the type T, not by the ListId carried on the items, and
            // ListValues.Parse turns the objects into rows.
            var list = _Parent.Lists.GetList<T>();
            var listValues = ListValues.Parse(newItems);
            return AddListItems(listValues, list);
        }

        public long AddListItem(ListValueCollection values, ListData list)
        {
            // Puts the one row into a fresh ListValues so it follows the same insert path as many
            // rows, taking the single-row branch.
            var listValues = new ListValues();
            listValues.Rows.Add(values);
            return AddListItems(listValues, list);
        }

        public long AddListItems(ListValues listValues, ListData list)
        {
            // With more than one row the insert runs as a plain command and -1 is returned, so
            // callers get no per-row result; otherwise the query's scalar is read as a long.
            // Example: three rows give -1, one row gives the scalar, and zero rows also take the
            // scalar branch because the test is Count > 1.
            var insertMany = listValues.Rows.Count > 1;
            var query = AllDataSQLQueryBuilder.GetSQLQueryAddListItems(listValues, list, _Parent.Config.TableAllDataName);

            if (insertMany)
            {
                _Parent.DatabaseAccess.ExecuteQuery(query);
                return -1;
            }

            return _Parent.DatabaseAccess.ExecuteScalarLong(query);
        }

        //Get Items
        /// <summary>
        ///     Get items from sql query
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="getData">Get data information</param>
        /// <returns>List data information</returns>
        public AllDataItemsCollection<T> GetItems<T>(GetListItemsData getData)
        {
            // Starts from an empty SQLinq<T> query, so only the conditions in getData filter the
            // result.
            return GetItems(new SQLinq<T>(), getData);
        }

        /// <summary>
        ///     Get items by SQLinq
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="query">SQLinq query</param>
        /// <param name="getData">Get data information</param>
        /// <returns>List data information</returns>
        public AllDataItemsCollection<T> GetItems<T>(SQLinq<T> query, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();
            // Public typed reads always see only items that are not deleted.
            return GetItems(query, ItemsState.NotDeleted, getData);
        }

        private AllDataItemsCollection<T> GetItems<T>(SQLinq<T> query, ItemsState itemsState, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();
            // A negative page size falls back to 10, and the change is made on the caller's own
            // getData object; zero is left as it is.
            if (getData.ItemsInPage < 0)
                getData.ItemsInPage = 10;

            var list = _Parent.Lists.GetList<T>();
            // The SQLinq expression becomes SQL text plus parameters; the builder merges it with
            // the list, item state and getData, and ReadData does the paging itself from PageIndex
            // and ItemsInPage.
            var sqlResult = query.ToSQL();

            var sql = AllDataSQLQueryBuilder.GetSQLQueryGetItems<T>(sqlResult, list, itemsState, getData, _Parent.Config.TableAllDataName);
            int totalItemsCount;
            var result = _Parent.DatabaseAccess.ReadData<T>(sql, AllDataExtensions.GetSQLParametrs(sqlResult), list.GetColumnsData(), out totalItemsCount, getData.PageIndex, getData.ItemsInPage);
            // Writes the full match count back into getData so the caller can work out how many
            // pages exist.
            getData.TotalItemsCount = totalItemsCount;
            return result;
        }

        /// <summary>
        ///     Get list item from list name
        /// </summary>
        /// <param name="listName">List name</param>
        /// <param name="itemId">List item Id</param>
        /// <returns>List items</returns>
        public ListValueCollection GetListItem(string listName, long itemId)
        {
            var list = _Parent.Lists[listName];
            return GetListItem(list, itemId);
        }

        /// <summary>
        ///     Get list item from list id
        /// </summary>
        /// <param name="listId">List id</param>
        /// <param name="itemId">List item Id</param>
        /// <returns>List items</returns>
        public ListValueCollection GetListItem(int listId, long itemId)
        {
            var list = _Parent.Lists.GetListById(listId);
            return GetListItem(list, itemId);
        }

        /// <summary>
        ///     Get list item from list data
        /// </summary>
        /// <param name="listData">List data information</param>
        /// <param name="itemId">List item Id</param>
        /// <returns></returns>
        public ListValueCollection GetListItem(ListData listData, long itemId)
        {
            // Finds the item through the normal list read with a single Id condition, so a deleted
            // item is not found here.
            var query = new List<SQLQueryWhereElement>
            {
                new SQLQueryWhereItem("Id", itemId, SQLColumnType.Int)
            };
            var getData = new GetListItemsData
            {
                QueryWhere = query
            };
            var result = GetListItems(listData, getData);
            // Returns the first matching row, or null when no live item has that id, so callers
            // must check for null.
            if (result.Rows.Count > 0)
                return result.Rows[0];
            return null;
        }

        /// <summary>
        ///     Get list items from list name
        /// </summary>
        /// <param name="listName">List Name</param>
        /// <returns>List items</returns>
        public ListValues GetListItems(string listName, GetListItemsData getData = null)
        {
            // A missing getData becomes a default one so the total count can be written back
            // further down without a null check.
            if (getData == null)
                getData = new GetListItemsData();
            var list = _Parent.Lists[listName];
            return GetListItems(list, getData);
        }

        /// <summary>
        ///     Get list items from list id
        /// </summary>
        /// <param name="listId">List Id</param>
        /// <returns>List items</returns>
        public ListValues GetListItems(int listId, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();
            var list = _Parent.Lists.GetListById(listId);
            return GetListItems(list, getData);
        }

        /// <summary>
        ///     Get list items from list data
        /// </summary>
        /// <param name="listData">List data information</param>
        /// <returns>List items</returns>
        public ListValues GetListItems(ListData listData, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();
            // Fixes the state to NotDeleted; deleted rows are read only through GetDeletedItem and
            // the GetDeletedItems overloads.
            return GetListItems(listData, ItemsState.NotDeleted, getData);
        }

        private ListValues GetListItems(ListData listData, ItemsState itemsState, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();

            // Unlike the typed reader, this path fetches the rows from the database and does the
            // paging in memory afterwards.
            var query = AllDataSQLQueryBuilder.GetSQLQueryGetListItems(listData, itemsState, getData, _Parent.Config.TableAllDataName);
            var result = _Parent.DatabaseAccess.GetListData(query);
            // Decoding and the column check against the list's column definitions run on every
            // fetched row before any page is chosen.
            AllDataParser.DecodeValues(result);
            AllDataParser.CheckColumns(result, listData.GetColumnsData());
            // The total is taken from all fetched rows before SelectPage runs, so it counts every
            // match rather than only the rows kept for the page; 25 matches at ten per page still
            // report 25.
            getData.TotalItemsCount = result.Rows.Count;
            AllDataParser.SelectPage(result, getData);
            return result;
        }


        //Update
        /// <summary>
        ///     Update list item.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <typeparam name="T">Type of item.</typeparam>
        /// <param name="newItem">Item for update.</param>
        public void UpdateItem<T>(T newItem)
        {
            UpdateItems(new[] { newItem });
        }

        /// <summary>
        ///     Update list items.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <typeparam name="T">Type of item.</typeparam>
        /// <param name="newItems">Items for update.</param>
        public void UpdateItems<T>(T[] newItems)
        {
            // Same conversion as AddItems, but the rows are handed to the update query instead of
            // the insert.
            var list = _Parent.Lists.GetList<T>();
            var listValues = ListValues.Parse(newItems);
            UpdateListItems(listValues, list);
        }

        public void UpdateListItem(ListValueCollection values, ListData list)
        {
            // Puts the one row into a fresh ListValues so it shares the multi-row update path.
            var listValues = new ListValues();
            listValues.Rows.Add(values);
            UpdateListItems(listValues, list);
        }

        public void UpdateListItems(ListValues listValues, ListData list)
        {
            // All rows go into one generated query run as a single command; any result of the
            // command is discarded, so nothing reports how many rows changed.
            var query = AllDataSQLQueryBuilder.GetSQLQueryUpdateListItems(listValues, list, _Parent.Config.TableAllDataName);
            _Parent.DatabaseAccess.ExecuteQuery(query);
        }


        //Delete
        /// <summary>
        ///     Delete item
        /// </summary>
        /// <param name="id">Id of item to delete</param>
        public void DeleteItem(long id)
        {
            // Wraps the id in an array and uses the multi-id delete path.
            DeleteItems(new[] { id });
        }

        /// <summary>
        ///     Delete items
        /// </summary>
        /// <param name="ids">Ids of items to delete</param>
        public void DeleteItems(long[] ids)
        {
            // Works on ids alone, with no list, so an id belonging to any list in the shared table
            // is affected.
            var query = AllDataSQLQueryBuilder.GetSQLQueryDeleteItems(ids, _Parent.Config.TableAllDataName);
            _Parent.DatabaseAccess.ExecuteQuery(query);
        }




        //Clear deleted
        /// <summary>
        /// Clear deleted examples of list
        /// </summary>
        /// <typeparam name="T">Type of item</typeparam>
        public void ClearDeletedItems<T>()
        {
            var list = _Parent.Lists.GetList<T>();
            ClearDeletedItems(list);
        }

        /// <summary>
        /// Clear deleted item examples of list
        /// </summary>
        /// <param name="list">List information</param>
        public void ClearDeletedItems(ListData list)
        {
            // Collects the ids of the list's deleted rows through the deleted read with a default
            // GetListItemsData, then clears them by id; each Id value must be boxed as a long, or
            // the cast throws InvalidCastException.
            var items = GetDeletedItems(list);
            var ids = items.DeletedItems.Rows.Select(x => (long)x["Id"].Value).ToArray();
            ClearDeletedItems(ids);
        }

        /// <summary>
        /// Clear deleted item examples in list
        /// </summary>
        /// <param name="id">Id of example</param>
        public void ClearDeletedItem(long id)
        {
            ClearDeletedItems(new[] { id });
        }

        /// <summary>
        /// Clear deleted items examples in list
        /// </summary>
        /// <param name="ids">Ids of examples</param>
        public void ClearDeletedItems(long[] ids)
        {
            // Takes ids only, like DeleteItems, so rows of any list can be cleared through it.
            var query = AllDataSQLQueryBuilder.GetSQLQueryClearDeletedItems(ids, _Parent.Config.TableAllDataName);
            _Parent.DatabaseAccess.ExecuteQuery(query);
        }

        //Delete and clear
        /// <summary>
        ///     Delete item
        /// </summary>
        /// <param name="id">Id of item to delete</param>
        public void DeleteAndClearItem(long id)
        {
            DeleteAndClearItems(new[] { id });
        }

        /// <summary>
        ///     Delete items
        /// </summary>
        /// <param name="ids">Ids of items to delete</param>
        public void DeleteAndClearItems(long[] ids)
        {
            // Runs the delete query first and the clear query second on the same ids; they are
            // separate commands, so if the second one fails the items stay as the first one left
            // them.
            DeleteItems(ids);
            ClearDeletedItems(ids);
        }

        //Get deleted
        /// <summary>
        /// Get deleted examples of list
        /// </summary>
        /// <typeparam name="T">Type of example</typeparam>
        /// <returns>Deleted examples</returns>
        public DeletedListItemsData GetDeletedItems<T>(GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();
            var list = _Parent.Lists.GetList<T>();
            // Resolves the list from T and forwards getData, so its filters and paging apply to
            // the deleted read.
            return GetDeletedItems(list, getData);
        }

        /// <summary>
        /// Get deleted examples of list
        /// </summary>
        /// <param name="id">Example Id</param>
        /// <param name="listData">List information</param>
        /// <returns>Deleted examples</returns>
        public ListValues GetDeletedItem(long id, ListData listData)
        {
            var query = new List<SQLQueryWhereElement>
            {
                new SQLQueryWhereItem("Id", id, SQLColumnType.Int)
            };
            var getData = new GetListItemsData
            {
                QueryWhere = query
            };
            // Returns the ListValues itself, which is empty when no deleted row has that id;
            // unlike GetListItem, no null comes back.
            return GetListItems(listData, ItemsState.Deleted, getData);
        }

        /// <summary>
        /// Get deleted examples of list
        /// </summary>
        /// <param name="listData">List information</param>
        /// <returns>Deleted items</returns>
        public DeletedListItemsData GetDeletedItems(ListData listData, GetListItemsData getData = null)
        {
            if (getData == null)
                getData = new GetListItemsData();
            var items = GetListItems(listData, ItemsState.Deleted, getData);
            // Pairs the rows with their list so callers of GetDeletedItemsFromAllLists can tell
            // which list each group came from.
            return new DeletedListItemsData
            {
                DeletedItems = items,
                List = listData
            };
        }

        /// <summary>
        /// Get deleted examples from all lists
        /// </summary>
        /// <returns>Deleted items</returns>
        public DeletedListItemsData[] GetDeletedItemsFromAllLists()
        {
            var lists = _Parent.Lists.GetAllLists();
            var result = new List<DeletedListItemsData>();

            // Does one deleted-items read per list; lists with no deleted rows are left out, and
            // an empty array comes back when no list has any.
            foreach (var list in lists)
            {
                var values = GetDeletedItems(list);
                if (values.DeletedItems.Rows.Count > 0)
                    result.Add(values);
            }

            return result.ToArray();
        }

        //Restore
        /// <summary>
        /// Restore item
        /// </summary>
        /// <param name="id">ID of item to restore</param>
        public void RestoreListItem(long id)
        {
            RestoreListItems(new[] { id });
        }

        /// <summary>
        /// Restore items
        /// </summary>
        /// <param name="ids">Ids of items to restore</param>
        public void RestoreListItems(long[] ids)
        {
            // Takes ids only, so it matches rows of any list in the shared table.
            var query = AllDataSQLQueryBuilder.GetSQLQueryRestoreListItems(ids, _Parent.Config.TableAllDataName);
            _Parent.DatabaseAccess.ExecuteQuery(query);
        }

        //Check expired items
        /// <summary>
        /// Check all items, delete not used and expired 
        /// </summary>
        public void CheckAllDataItems(TimeSpan expiredTimeSpan)
        {
            // Runs the purge of rows from unknown lists first, then the purge of old rows marked
            // deleted; each one computes its own cutoff of now minus the span.
            ClearNoUseItems(expiredTimeSpan);
            ClearExpiredItems(expiredTimeSpan);
        }

        private void ClearNoUseItems(TimeSpan expiredTimeSpan)
        {
            // Deletes rows whose ListId matches none of the current lists and whose ModifyDate is
            // older than the cutoff, whether or not they are marked deleted, with no deleted stage
            // in between.
            var deleteQuery = new SQLQueryDelete(_Parent.Config.TableAllDataName);

            var allLists = _Parent.Lists.GetAllLists();
            deleteQuery.AddQueryWhereConditionAnd(GetListsWhere(allLists));
            deleteQuery.AddQueryWhereConditionAnd(GetExpiredQuery(expiredTimeSpan));

            var query = deleteQuery.ToSQL();
            _Parent.DatabaseAccess.ExecuteQuery(query);
        }

        private SQLQueryWhereItem GetExpiredQuery(TimeSpan expiredTimeSpan)
        {
            // Uses local time from DateTime.Now. Example: with a 30-day span, a row modified 31
            // days ago is older than the cutoff and matches, while one modified 29 days ago does
            // not.
            var expiredDate = DateTime.Now - expiredTimeSpan;
            return new SQLQueryWhereItem("ModifyDate", expiredDate, SQLColumnType.DateTime, "<");
        }

        private SQLQueryWhereItems GetListsWhere(ListDataCollection lists)
        {
            var result = new SQLQueryWhereItems();
            foreach (var list in lists)
            {
                // Adds one ListId != id condition per existing list, combined with And, so a row
                // matches only when it belongs to no known list; lists 1 and 2 give ListId != 1
                // And ListId != 2, so a row with ListId 3 matches.
                result.Items.Add(new SQLQueryWhereItem("ListId", list.Id, SQLColumnType.Int, "!="));
            }
            result.Items = result.Items.Join(new SQLQueryWhereCondition(SQLQueryCondition.And));
            return result;
        }

        private void ClearExpiredItems(TimeSpan expiredTimeSpan)
        {
            var expiredDate = DateTime.Now - expiredTimeSpan;
            var deleteQuery = new SQLQueryDelete(_Parent.Config.TableAllDataName);
            // Removes rows flagged IsDeleted whose ModifyDate is older than the cutoff, across
            // every list at once.
            deleteQuery.Where = new List<SQLQueryWhereElement>
            {
                new SQLQueryWhereItem("ModifyDate", expiredDate, SQLColumnType.DateTime, "<"),
                new SQLQueryWhereCondition(SQLQueryCondition.And),
                new SQLQueryWhereItem("IsDeleted", 1, SQLColumnType.Bool)
            };

            var query = deleteQuery.ToSQL();
            _Parent.DatabaseAccess.ExecuteQuery(query);
        }

        //Folders
        /// <summary>
        ///     Check folder exists.
        /// </summary>
        /// <param name="folder">Full folder name.</param>
        /// <returns>Sratus of folder.</returns>
        public bool ContainsFolder<T>(string folder)
        {
            var list = _Parent.Lists.GetList<T>();
            return ContainsFolder(list, folder);
        }

        /// <summary>
        ///     Check folder exists.
        /// </summary>
        /// <param name="folder">Full folder name.</param>
        /// <returns>Sratus of folder.</returns>
        public bool ContainsFolder(ListData listData, string folder)
        {
            // The folder text is turned into an AllDataFolderInfo, whose Name and ParentFolder
            // drive the lookup.
            var folderInfo = new AllDataFolderInfo(folder);
            return ContainsFolder(listData, folderInfo);
        }

        /// <summary>
        ///     Check folder exists.
        /// </summary>
        /// <param name="folder">Full folder name.</param>
        /// <returns>Sratus of folder.</returns>
        public bool ContainsFolder<T>(AllDataFolderInfo folder)
        {
            var list = _Parent.Lists.GetList<T>();
            return ContainsFolder(list, folder);
        }

        /// <summary>
        ///     Check folder exists.
        /// </summary>
        /// <param name="folder">Full folder name.</param>
        /// <returns>Sratus of folder.</returns>
        public bool ContainsFolder(ListData listData, AllDataFolderInfo folder)
        {
            // An empty Name counts as an existing folder without any query; AddFolder relies on
            // this when it checks a folder's parent.
            if (string.IsNullOrEmpty(folder.Name))
                return true;
            // Otherwise the folder exists when at least one live row has IsFolder set, the same
            // FolderName and the same parent in Folder.
            var folders = GetFolders(listData, folder);
            return folders.Rows.Count > 0;
        }

        /// <summary>
        ///     Add folder.
        /// </summary>
        /// <param name="folder">Folder information.</param>
        public long AddFolder<T>(AllDataFolderInfo folder)
        {
            var listData = _Parent.Lists.GetList<T>();
            return AddFolder(listData, folder);
        }

        /// <summary>
        ///     Add folder.
        /// </summary>
        /// <param name="folder">Folder information.</param>
        public long AddFolder(ListData listData, AllDataFolderInfo folder)
        {
            // The parent must exist and the folder must not, and each failing case throws an
            // Exception with a fixed message; both checks read only live rows, so a deleted folder
            // of the same name does not block a new one.
            if (!ContainsFolder(listData, folder.ParentFolder))
                throw new Exception("Папка не создана.");
            if (ContainsFolder(listData, folder))
                throw new Exception("Папка уже существует.");

            var values = new ListValues();
            // Builds a single-row ListValues, getting each column through CheckAndGetColumn so the
            // value can be set on the new row by column.
            var row = values.AddNewRow();
            var column = values.Columns.CheckAndGetColumn("IsFolder");
            row[column].Value = true;

            column = values.Columns.CheckAndGetColumn("FolderName");
            row[column].Value = folder.Name;

            column = values.Columns.CheckAndGetColumn("Folder");
            // Folder holds the parent path, which is how later child lookups find this row.
            row[column].Value = folder.ParentFolder;

            // Being one row, this goes down the scalar branch of AddListItems, so the scalar is
            // returned instead of -1.
            return AddListItems(values, listData);
        }

        /// <summary>
        ///     Get folders in folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folders.</returns>
        public AllDataItemsCollection<T> GetFoldersInFolder<T>(string folder)
        {
            // Returns only folder rows directly under the given path, through the paged typed
            // reader.
            var query = GetFolderInFolderData(folder);
            return GetItems<T>(query);
        }

        /// <summary>
        ///     Get folders in folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folders.</returns>
        public ListValues GetFoldersInFolder(ListData listData, string folder)
        {
            var query = GetFolderInFolderData(folder);
            return GetListItems(listData, query);
        }

        private GetListItemsData GetFolderInFolderData(string folder)
        {
            // A null path is treated as the empty string before it is used as the Folder value.
            if (folder == null)
                folder = string.Empty;
            var query = new GetListItemsData();
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder, SQLColumnType.Text));
            // IsFolder is compared with the text of bool.TrueString under the Bool column type,
            // and the results are ordered by FolderName.
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("IsFolder", bool.TrueString, SQLColumnType.Bool));
            query.QueryOrder.Add(new SQLQueryOrderByItem("FolderName"));
            return query;
        }

        /// <summary>
        ///     Get folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folder.</returns>
        public T GetFolder<T>(string folder)
        {
            var folderInfo = new AllDataFolderInfo(folder);
            return GetFolder<T>(folderInfo);
        }

        /// <summary>
        ///     Get folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folder.</returns>
        public T GetFolder<T>(AllDataFolderInfo folder)
        {
            var folders = GetFolders<T>(folder);
            // Throws when no live folder matches; when several match, the first in FolderName
            // order is returned.
            if (folders.Count == 0)
                throw new Exception("Folder not found.");
            return folders[0];
        }

        /// <summary>
        ///     Get folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folder.</returns>
        public ListValueCollection GetFolder(ListData listData, string folder)
        {
            var folderInfo = new AllDataFolderInfo(folder);
            return GetFolder(listData, folderInfo);
        }

        /// <summary>
        ///     Get folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folder.</returns>
        public ListValueCollection GetFolder(ListData listData, AllDataFolderInfo folder)
        {
            var folders = GetFolders(listData, folder);
            // Same rule as the typed overload: an exception when nothing matches, otherwise the
            // first row.
            if (folders.Rows.Count == 0)
                throw new Exception("Folder not fount.");
            return folders.Rows[0];
        }

        private AllDataItemsCollection<T> GetFolders<T>(AllDataFolderInfo folder)
        {
            var query = GetFolderData(folder);
            return GetItems<T>(query);
        }

        private ListValues GetFolders(ListData listData, AllDataFolderInfo folder)
        {
            var query = GetFolderData(folder);
            return GetListItems(listData, query);
        }

        private GetListItemsData GetFolderData(AllDataFolderInfo folder)
        {
            var query = new GetListItemsData();
            // A folder is identified by three conditions together: IsFolder, its FolderName and
            // the parent path in Folder.
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("IsFolder", bool.TrueString, SQLColumnType.Bool));
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("FolderName", folder.Name, SQLColumnType.String));
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder.ParentFolder, SQLColumnType.Text));
            query.QueryOrder.Add(new SQLQueryOrderByItem("FolderName"));
            return query;
        }

        /// <summary>
        ///     Update folder name.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="oldFolder">Old folder information.</param>
        /// <param name="newFolderName">New folder name.</param>
        public void UpdateFolder<T>(AllDataFolderInfo oldFolder, string newFolderName)
        {
            var list = _Parent.Lists.GetList<T>();
            UpdateFolder(list, oldFolder, newFolderName);
        }

        /// <summary>
        ///     Update folder name.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="oldFolder">Old folder information.</param>
        /// <param name="newFolderName">New folder name.</param>
        public void UpdateFolder(ListData list, AllDataFolderInfo oldFolder, string newFolderName)
        {
            // A missing folder returns quietly here instead of throwing, unlike GetFolder.
            if (!ContainsFolder(list, oldFolder))
                return;

            var folderValue = GetFolder(list, oldFolder);

            // Only FolderName changes; the folder's own Folder column (its parent) stays, so the
            // folder keeps its place.
            folderValue["FolderName"].Value = newFolderName;
            UpdateListItem(folderValue, list);

            // Runs after the rename and finds the children by oldFolder.FullFolder, which the
            // rename does not alter.
            UpdateItemsInFolder(list, oldFolder, newFolderName);
        }

        private void UpdateItemsInFolder(ListData list, AllDataFolderInfo oldFolder, string newFolderName)
        {
            // The new path is built from the old parent and the new name. Every live row, item or
            // folder, whose Folder is the old full path or a path below it gets that start replaced
            // by the new path in one update query.
            var newFolder = new AllDataFolderInfo(newFolderName, oldFolder.ParentFolder);
            var query = new GetListItemsData();

            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", oldFolder.FullFolder, SQLColumnType.String));
            query.AddQueryWhereConditionOr(new SQLQueryWhereItem("Folder", oldFolder.FullFolder.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "/%", SQLColumnType.String, "LIKE"));
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("IsFolder", null, SQLColumnType.Bool, "IS NOT"));

            var items = GetListItems(list, query);
            foreach (var item in items.Rows)
            {
                item["Folder"].Value = newFolder.FullFolder + ((string)item["Folder"].Value).Substring(oldFolder.FullFolder.Length);
            }

            UpdateListItems(items, list);
        }

        /// <summary>
        ///     Delete folder.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        public void DeleteFolder<T>(string folder)
        {
            var folderInfo = new AllDataFolderInfo(folder);
            DeleteFolder<T>(folderInfo);
        }

        /// <summary>
        ///     Delete folder.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        public void DeleteFolder<T>(AllDataFolderInfo folder)
        {
            var list = _Parent.Lists.GetList<T>();
            DeleteFolder(list, folder);
        }

        /// <summary>
        ///     Delete folder.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        public void DeleteFolder(ListData listData, string folder)
        {
            var folderInfo = new AllDataFolderInfo(folder);
            DeleteFolder(listData, folderInfo);
        }

        /// <summary>
        ///     Delete folder.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        public void DeleteFolder(ListData listData, AllDataFolderInfo folder)
        {
            // GetFolder throws when the folder does not exist, so nothing is deleted in that case.
            var folderValue = GetFolder(listData, folder);
            var id = (long)folderValue["Id"].Value;

            // Subfolders are deleted depth-first before this folder's items, so each level's items
            // and folder row are handled by its own recursive call.
            var folders = GetFoldersInFolder(listData, folder.FullFolder);
            foreach (var childFolderValue in folders.Rows)
            {
                // The child's info is rebuilt from its FolderName and Folder columns, both cast to
                // string.
                var itemFolder = new AllDataFolderInfo((string)childFolderValue["FolderName"].Value, (string)childFolderValue["Folder"].Value);
                DeleteFolder(listData, itemFolder);
            }

            DeleteAllItemsInFolder(listData, folder.FullFolder);
            // The folder row itself is deleted last, by the id read at the start.
            DeleteItem(id);
        }

        private void DeleteAllItemsInFolder(ListData listData, string folder)
        {
            var query = new GetListItemsData();
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder, SQLColumnType.Text));
            var items = GetListItems(listData, query);
            // The ids come from the live read of rows whose Folder equals the path.
            var ids = items.Rows.Select(x => (long)x["Id"].Value).ToArray();
            DeleteItems(ids);
        }

        /// <summary>
        ///     Get deleted folder from list.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folder.</returns>
        public ListValueCollection GetDeletedFolder<T>(AllDataFolderInfo folder)
        {
            var listData = _Parent.Lists.GetList<T>();
            return GetDeletedFolder(listData, folder);
        }

        /// <summary>
        ///     Get deleted folder from list.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folder.</returns>
        public ListValueCollection GetDeletedFolder(ListData listData, AllDataFolderInfo folder)
        {
            // Uses the same three-condition folder filter as the live lookups but reads deleted
            // rows, and throws when none match.
            var query = GetFolderData(folder);
            var folders = GetDeletedItems(listData, query);

            if (folders.DeletedItems.Rows.Count == 0)
                throw new Exception("Folder not fount.");
            // Returns the last row of the result rather than the first.
            return folders.DeletedItems.Rows[folders.DeletedItems.Rows.Count - 1];
        }


        /// <summary>
        ///     Get deleted folders in folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folders.</returns>
        public DeletedListItemsData GetDeletedFolders<T>(string folder)
        {
            var query = GetFolderInFolderData(folder);
            return GetDeletedItems<T>(query);
        }

        /// <summary>
        ///     Get deleted folders in folder from list.
        ///     Must be exists property Id in class or item will be not created.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <returns>Folders.</returns>
        public DeletedListItemsData GetDeletedFolders(ListData listData, string folder)
        {
            // Same direct-children filter as GetFoldersInFolder, applied to deleted rows.
            var query = GetFolderInFolderData(folder);
            return GetDeletedItems(listData, query);
        }

        /// <summary>
        /// Clear deleted folder examples of list
        /// </summary>
        /// <param name="folder">Folder information</param>
        public void ClearDeletedFolder<T>(AllDataFolderInfo folder)
        {
            var list = _Parent.Lists.GetList<T>();
            ClearDeletedFolder(list, folder);
        }

        /// <summary>
        /// Clear deleted folder examples of list
        /// </summary>
        /// <param name="folder">Folder information</param>
        public void ClearDeletedFolder(ListData listData, AllDataFolderInfo folder)
        {
            // Mirrors DeleteFolder on deleted rows: the folder must be found among them, deleted
            // subfolders are cleared recursively, then the deleted items under the path, and then
            // the folder row by its id.
            var folderValue = GetDeletedFolder(listData, folder);
            var id = (long)folderValue["Id"].Value;

            var folders = GetDeletedFolders(listData, folder.FullFolder);
            foreach (var childFolderValue in folders.DeletedItems.Rows)
            {
                var itemFolder = new AllDataFolderInfo((string)childFolderValue["FolderName"].Value, (string)childFolderValue["Folder"].Value);
                ClearDeletedFolder(listData, itemFolder);
            }

            ClearDeletedItemsInFolder(listData, folder.FullFolder);
            ClearDeletedItem(id);
        }

        private void ClearDeletedItemsInFolder(ListData listData, string folder)
        {
            var query = new GetListItemsData();
            query.AddQueryWhereConditionAnd(new SQLQueryWhereItem("Folder", folder, SQLColumnType.Text));
            // Reads with ItemsState.Deleted, so only rows already deleted under the path are
            // cleared.
            var items = GetListItems(listData, ItemsState.Deleted, query);
            var ids = items.Rows.Select(x => (long)x["Id"].Value).ToArray();
            ClearDeletedItems(ids);
        }
    }
}

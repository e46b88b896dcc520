/*
 * Builds the SQL text to add, read, update, soft-delete, restore and hard-delete list items in a
 * table shared by several lists. Writes fill in the system columns: dates, list id and flags. Each
 * statement is written with static names, then passed through AllDataParser.CheckColumns so list
 * values go to their slot columns. Reads always filter by list id, usually by the deleted flag,
 * and leave out folders unless the caller's filter names IsFolder. Each method joins the
 * statements for all its rows or ids into one string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace GARNOLIA.DataBase
{
    internal class AllDataSQLQueryBuilder
    {
        /// <summary>
        /// One INSERT per row. Each row gets the current time as create and modify date, the list
        /// id and IsDeleted false. Folder becomes empty and IsFolder false when missing or null,
        /// and Id is removed so the table's identity supplies it. Every value is passed as
        /// SQLColumnType.String.
        /// </summary>
        internal static string GetSQLQueryAddListItems(ListsValues.ListValues listValues, ListData list, string tableName)
        {
            bool isMultiSQLQuery = listValues.Rows.Count > 1;

            string queryResult = string.Empty;

            foreach (var row in listValues.Rows)
            {
                row[AllDataColumns.COLUMN_CREATE_DATE].Value = DateTime.Now;
                row[AllDataColumns.COLUMN_MODIFY_DATE].Value = DateTime.Now;
                row[AllDataColumns.COLUMN_LIST_ID].Value = list.Id;
                row[AllDataColumns.COLUMN_DELETED].Value = false;

                if (!row.ContainsValue(AllDataColumns.COLUMN_FOLDER) || row[AllDataColumns.COLUMN_FOLDER].Value == null)
                {
                    row[AllDataColumns.COLUMN_FOLDER].Value = string.Empty;
                }
                if (!row.ContainsValue(AllDataColumns.COLUMN_IS_FOLDER) || row[AllDataColumns.COLUMN_IS_FOLDER].Value == null)
                {
                    row[AllDataColumns.COLUMN_IS_FOLDER].Value = false;
                }

                if (row.ContainsValue(AllDataColumns.COLUMN_ID)) { row.Remove(AllDataColumns.COLUMN_ID); }

                SQLQueryInsert insert = new SQLQueryInsert(tableName);

                foreach (var value in row.Values)
                {
                    if (!AllDataColumns.COLUMN_NO_USE_IN_INSERT.Contains(value.Column.Name))
                    {
                        insert.Columns.Add(value.Column.Name);
                        insert.Values.Add(new SQLQueryInsertValue(value.Value, SQLColumnType.String));
                    }
                }

                

                queryResult += AllDataParser.CheckColumns(insert.ToSQL(), list.GetColumnsData());

                // A single-row batch ends with SELECT SCOPE_IDENTITY() so the new identity value
                // comes back; batches of two or more rows return none.
                if (!isMultiSQLQuery)
                {
                    queryResult += "SELECT SCOPE_IDENTITY();";
                }
            }

            return queryResult;
        }

        /// <summary>
        /// Selects the system columns and the list's slot columns with the caller's filter and
        /// order, then adds the list filters and maps static names to slot names.
        /// </summary>
        internal static string GetSQLQueryGetListItems(ListData listData, ItemsState itemsState, 
            GetListItemsData getData, string tableName)
        {
            SQLQuerySelect query = new SQLQuerySelect(tableName);
            query.Where = getData.QueryWhere;
            query.OrderBy = getData.QueryOrder;
            query.Columns = AllDataColumns.GetListColumns(listData);

            CheckSQLQuerySelectItems(query, listData, itemsState);

            string sqlString = query.ToSQL();

            return AllDataParser.CheckColumns(sqlString, listData.GetColumnsData());
        }

        /// <summary>
        /// Starts from a query built by SQLinq, points it at the bracketed table name, ANDs in the
        /// caller's filter and appends the caller's ordering. A select with no columns, or whose
        /// first column is "*", is replaced by the list's full column set.
        /// </summary>
        internal static string GetSQLQueryGetItems<T>(SQLinq.SQLinqResult querySQLinq, ListData list, 
            ItemsState itemsState, GetListItemsData getData, string tableName)
        {
            querySQLinq.Table = string.Format("[{0}]", tableName);
            SQLQuerySelect query = SQLQuerySelect.Parse(querySQLinq);
            SQLQueryWhereItems newItems = new SQLQueryWhereItems(getData.QueryWhere);
            query.AddQueryWhereConditionAnd(newItems);
            query.OrderBy.AddRange(getData.QueryOrder);

            if (query.Columns.Count == 0)
            {
                query.Columns.Add(new SQLQueryColumn("*"));
            }
            if (query.Columns[0].SQLColumn == "*")
            {
                query.Columns = AllDataColumns.GetListColumns(list);
            }

            CheckSQLQuerySelectItems(query, list, itemsState);

            return AllDataParser.CheckColumns(query.ToSQL(), list.GetColumnsData());
        }

        /// <summary>
        /// Always restricts to the list's id. ItemsState.All skips the deleted filter; Deleted
        /// selects IsDeleted true, and any other state selects false.
        /// </summary>
        private static void CheckSQLQuerySelectItems(SQLQuerySelect sqlQuery, ListData listData, ItemsState itemsState)
        {
            SQLQueryWhereItem listIdItem = new SQLQueryWhereItem(
                AllDataColumns.COLUMN_LIST_ID, listData.Id, SQLColumnType.Int);
            sqlQuery.AddQueryWhereConditionAnd(listIdItem);
            if (itemsState != ItemsState.All)
            {
                bool isDeleted = itemsState == ItemsState.Deleted;
                SQLQueryWhereItem isDeletedItem = new SQLQueryWhereItem(
                    AllDataColumns.COLUMN_DELETED, isDeleted, SQLColumnType.Bool);
                sqlQuery.AddQueryWhereConditionAnd(isDeletedItem);
            }
            // The check is a text search on the generated WHERE clause, so any mention of IsFolder
            // in any condition leaves folders to the caller's filter; otherwise only non-folder
            // items come back.
            string queryWhereSQL = SQLQueryHelper.GetWhereSQL(sqlQuery.Where);
            if (!queryWhereSQL.Contains(AllDataColumns.COLUMN_IS_FOLDER))
            {
                sqlQuery.AddQueryWhereConditionAnd(new SQLQueryWhereItem(
                    AllDataColumns.COLUMN_IS_FOLDER, false.ToString(), SQLColumnType.Bool));
            }
        }

        /// <summary>
        /// One UPDATE per row, keyed by its Id; a row without Id throws. ModifyDate is set to now,
        /// and every value except those in COLUMN_NO_USE_IN_UPDATE is written as
        /// SQLColumnType.String.
        /// </summary>
        internal static string GetSQLQueryUpdateListItems(ListsValues.ListValues listValues, ListData list, string tableName)
        {
            string queryResult = string.Empty;

            foreach (var row in listValues.Rows)
            {
                row[AllDataColumns.COLUMN_MODIFY_DATE].Value = DateTime.Now;
                row[AllDataColumns.COLUMN_LIST_ID].Value = list.Id;

                if (!row.ContainsValue(AllDataColumns.COLUMN_ID))
                {
                    throw new Exception("Item ID not set.");
                }
                string id = row[AllDataColumns.COLUMN_ID].ToString();

                SQLQueryUpdate query = new SQLQueryUpdate(tableName);
                
                foreach (var value in row.Values)
                {
                    if (!AllDataColumns.COLUMN_NO_USE_IN_UPDATE.Contains(value.Column.Name))
                    {
                        query.Values.Add(new SQLQueryUpdateValue(value.Column.Name, value.Value, SQLColumnType.String));
                    }
                }

                query.AddQueryWhereConditionAnd(new SQLQueryWhereItem(
                    AllDataColumns.COLUMN_ID, id, SQLColumnType.Int));

                queryResult += AllDataParser.CheckColumns(query.ToSQL(), list.GetColumnsData());
            }

            return queryResult;
        }

        /// <summary>
        /// Soft delete: one UPDATE per id that sets IsDeleted to 1 and ModifyDate to now; an empty
        /// array gives an empty string. GetSQLQueryRestoreListItems does the reverse and sets
        /// IsDeleted to 0.
        /// </summary>
        internal static string GetSQLQueryDeleteItems(long[] ids, string tableName)
        {
            string queryResult = string.Empty;

            foreach (long id in ids)
            {
                SQLQueryUpdate query = new SQLQueryUpdate(tableName);

                query.Values.Add(new SQLQueryUpdateValue(
                    AllDataColumns.COLUMN_DELETED, 1, SQLColumnType.Bool));
                query.Values.Add(new SQLQueryUpdateValue(
                    AllDataColumns.COLUMN_MODIFY_DATE, DateTime.Now, SQLColumnType.DateTime));

                query.AddQueryWhereConditionAnd(new SQLQueryWhereItem(
                    AllDataColumns.COLUMN_ID, id, SQLColumnType.Int));

                queryResult += query;
            }

            return queryResult;
        }

        /// <summary>
        /// Removes rows for good with one DELETE per id, unlike the soft delete above.
        /// </summary>
        internal static string GetSQLQueryClearDeletedItems(long[] ids, string tableName)
        {
            string queryResult = string.Empty;

            foreach (long id in ids)
            {
                SQLQueryDelete query = new SQLQueryDelete(tableName);

                query.AddQueryWhereConditionAnd(new SQLQueryWhereItem(
                    AllDataColumns.COLUMN_ID, id, SQLColumnType.Int));

                queryResult += query;
            }

            return queryResult;
        }

        internal static string GetSQLQueryRestoreListItems(long[] ids, string tableName)
        {
            string queryResult = string.Empty;

            foreach (long id in ids)
            {
                SQLQueryUpdate query = new SQLQueryUpdate(tableName);

                query.Values.Add(new SQLQueryUpdateValue(
                    AllDataColumns.COLUMN_DELETED, 0, SQLColumnType.Bool));
                query.Values.Add(new SQLQueryUpdateValue(
                    AllDataColumns.COLUMN_MODIFY_DATE, DateTime.Now, SQLColumnType.DateTime));

                query.AddQueryWhereConditionAnd(new SQLQueryWhereItem(
                    AllDataColumns.COLUMN_ID, id, SQLColumnType.Int));

                queryResult += query;
            }

            return queryResult;
        }
    }
}

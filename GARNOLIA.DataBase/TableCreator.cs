/*
 * Builds existence-guarded T-SQL statements as strings and runs them through the parent adapter's
 * DatabaseAccess, so that the document table and the list table exist with their expected columns.
 * Each Check method first runs a guarded CREATE TABLE and then one guarded ALTER TABLE ADD per
 * column, so the table must exist before any column statement runs. Numbered columns come from a
 * shared add-column template that is formatted twice: once with the table name and once for each
 * column.
 */
using System;
using System.Collections.Generic;

namespace GARNOLIA.DataBase
{
    internal class TableCreator
    {
        /// <summary>
        /// Owning adapter; it supplies the Config that names both tables and the DatabaseAccess
        /// that runs every statement.
        /// </summary>
        SimpleDataAdapter _Parent;
        /// <summary>
        /// Read from the parent's Config on each access, so the next statement built picks up a
        /// changed name.
        /// </summary>
        string AllDataTableName => _Parent.Config.TableAllDataName;
        string ListsTableName => _Parent.Config.TableListsName;

        internal TableCreator(SimpleDataAdapter parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// Order matters because every ALTER targets the table that the first statement creates.
        /// Each column statement runs on its own so that one failure does not stop the rest; the
        /// empty catch discards the exception and moves on to the next column.
        /// </summary>
        internal void CheckAllDataTable()
        {
            string sqlQuery = GetSQLQueryAllDataCheckExistsTable();
            _Parent.DatabaseAccess.ExecuteQuery(sqlQuery);
            var columnsQueries = GetQueryesAllDataCreateColumns();
            foreach (var addQuery in columnsQueries)
            {
                try
                {
                    _Parent.DatabaseAccess.ExecuteQuery(addQuery);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Wraps CREATE TABLE in an IF NOT EXISTS check against sys.objects with type U (user
        /// table), so running it again changes nothing. The new table holds only a BIGINT identity
        /// key, starting at 1, with a clustered primary key named PK_ plus the table name.
        /// </summary>
        string GetSQLQueryAllDataCheckExistsTable()
        {
            string baseQuery = string.Format(@"CREATE TABLE [dbo].[{0}] (
                                                                    [{1}]   BIGINT IDENTITY (1, 1) NOT NULL,
                                                                    CONSTRAINT [PK_{0}] PRIMARY KEY CLUSTERED ([{1}] ASC)
                                                                );",
                                                                AllDataTableName,
                                                                "Id");
            return string.Format(@"IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[{0}]') AND type in (N'U')) BEGIN {1} END;", AllDataTableName, baseQuery);
        }

        List<string> GetQueryesAllDataCreateColumns()
        {
            // Only the table name is filled in now. The doubled braces survive as {1} for the
            // column name and {0} for the column definition, which GetColumnQueryAllData fills for
            // each column.
            string addColumnPattern = string.Format(@"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{{1}}') BEGIN ALTER TABLE [dbo].[{0}] ADD {{0}}; END", AllDataTableName);

            #region "String queries"
            // Each type template keeps a {0} slot for the column index; here it yields
            // [nvarchar255_{0}] NVARCHAR (255) NULL.
            string nvarchar255 = string.Format("[{0}_{{0}}] NVARCHAR (255) NULL", "nvarchar255");
            string nvarcharMax = string.Format("[{0}_{{0}}] NVARCHAR (MAX) NULL", "nvarcharMAX");
            #endregion

            #region "Not string queries"
            string intColumn = string.Format("[{0}_{{0}}] INT NULL", "int");
            string floatColumn = string.Format("[{0}_{{0}}] FLOAT (53) NULL", "float");
            string bitColumn = string.Format("[{0}_{{0}}] BIT NULL", "bit");
            string datetimeColumn = string.Format("[{0}_{{0}}] DATETIME NULL", "datetime");

            #endregion

            List<string> allDataColumns = new List<string>();
            // Fixed columns are queued before the numbered ones. Each is guarded by an
            // INFORMATION_SCHEMA check on its own column name, so an existing column is left as it
            // is.
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   DATETIME    NULL; END", AllDataTableName, "CreateDate"));
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   DATETIME    NULL; END", AllDataTableName, "ModifyDate"));
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   INT   NULL; END", AllDataTableName, "ListId"));
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   BIT   NULL; END", AllDataTableName, "IsDeleted"));
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (MAX)   NULL; END", AllDataTableName, "IsFolder"));
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (MAX)   NULL; END", AllDataTableName, "FolderName"));
            allDataColumns.Add(string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (MAX)   NULL; END", AllDataTableName, "Folder"));

            // There are 20 NVARCHAR(255) columns and 10 of each other type, so 70 numbered columns
            // plus 7 fixed ones make 77 statements.
            allDataColumns.AddRange(GetColumnQueryAllData(addColumnPattern, nvarchar255, AllDataColumns.columnNvarchar255Count, "nvarchar255"));
            allDataColumns.AddRange(GetColumnQueryAllData(addColumnPattern, nvarcharMax, AllDataColumns.columnNvarcharMAXCount, "nvarcharMAX"));
            allDataColumns.AddRange(GetColumnQueryAllData(addColumnPattern, intColumn, AllDataColumns.columnIntCount, "int"));
            allDataColumns.AddRange(GetColumnQueryAllData(addColumnPattern, floatColumn, AllDataColumns.columnFloatCount, "float"));
            allDataColumns.AddRange(GetColumnQueryAllData(addColumnPattern, bitColumn, AllDataColumns.columnBitCount, "bit"));
            allDataColumns.AddRange(GetColumnQueryAllData(addColumnPattern, datetimeColumn, AllDataColumns.columnDatetimeCount, "datetime"));

            return allDataColumns;
        }

        /// <summary>
        /// Fills both templates for indexes 0 to count minus one; a count of zero returns an empty
        /// list. For example, with columnName nvarchar255 and i = 3, the definition becomes
        /// [nvarchar255_3] NVARCHAR (255) NULL and the name checked is nvarchar255_3. The
        /// columnName argument must match the prefix inside columnPattern, or the existence check
        /// tests a different name from the one added.
        /// </summary>
        List<string> GetColumnQueryAllData(string addColumnPattern, string columnPattern, int count, string columnName)
        {
            List<string> allDataColumnQueries = new List<string>();
            for (int i = 0; i < count; i++)
            {
                string columnPatternInstance = string.Format(columnPattern, i);
                string nameInstance = string.Format("{0}_{1}", columnName, i);
                allDataColumnQueries.Add(string.Format(addColumnPattern, columnPatternInstance, nameInstance));
            }

            return allDataColumnQueries;
        }

        /// <summary>
        /// Same create-then-add sequence as CheckAllDataTable, applied to the list table.
        /// </summary>
        internal void CheckListsTable()
        {
            string sqlQuery = GetSQLQueryListsCheckExistsTable();
            _Parent.DatabaseAccess.ExecuteQuery(sqlQuery);
            var columnsQueries = GetQueryesListsCreateColumns();
            foreach (var addQuery in columnsQueries)
            {
                try
                {
                    _Parent.DatabaseAccess.ExecuteQuery(addQuery);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The list table's key is an INT identity starting at 1, unlike the BIGINT key of the
        /// document table.
        /// </summary>
        string GetSQLQueryListsCheckExistsTable()
        {
            string baseQuery = string.Format(@"CREATE TABLE [{0}] (
                                                                    [{1}]   INT IDENTITY (1, 1) NOT NULL,
                                                                    CONSTRAINT [PK_{0}] PRIMARY KEY CLUSTERED ([{1}] ASC)
                                                                );",
                                                                ListsTableName,
                                                                "Id");

            return string.Format(@"IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[{0}]') AND type in (N'U')) BEGIN {1} END;", ListsTableName, baseQuery);
        }

        /// <summary>
        /// Five fixed columns, each with its own INFORMATION_SCHEMA guard; this table gets no
        /// numbered spare columns.
        /// </summary>
        List<string> GetQueryesListsCreateColumns()
        {
            return new List<string>()
            {
                string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (150) NULL; END", ListsTableName, "Title"),
                string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (150) NULL; END", ListsTableName, "StaticName"),
                string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (MAX) NULL; END", ListsTableName, "Columns"),
                string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   BIT NULL; END", ListsTableName, "IsDeleted"),
                string.Format("IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   DATETIME NULL; END", ListsTableName, "DeletedDate")
            };
        }
    }
}

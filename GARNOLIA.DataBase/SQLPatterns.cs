namespace GARNOLIA.DataBase
{
    // Константы запросов, уже используемых для создания запросов
    internal class SQLPatterns
    {
        #region Column, table patterns

        /// <summary>
        /// [{0}]
        /// </summary>
        internal const string COLUMN_PATTERN = "[{0}]";
        /// <summary>
        /// [{0}]
        /// </summary>
        internal const string TABLE_PATTERN = "[{0}]";

        #endregion

        #region Set patterns

        /// <summary>
        /// [{0}] = {1}
        /// </summary>
        internal const string SET_VALUE_PATTERN = "[{0}] = {1}";

        #endregion

        #region Whereatterns

        /// <summary>
        /// [{0}] = {1}
        /// </summary>
        internal const string WHERE_VALUE_PATTERN = "[{0}] = {1}";

        #endregion

        #region Select patterns

        /// <summary>
        /// *
        /// </summary>
        internal const string SELECT_ALL_COLUMNS = "*";

        internal const string SQL_AND = " AND ";

        #endregion

        #region Add patterns

        /// <summary>
        /// INSERT INTO [{0}] ({1}) VALUES ({2});
        /// </summary>
        internal const string ADD_ITEM_PATTERN = "INSERT INTO [{0}] ({1}) VALUES ({2});";
        internal const string SELECT_SCOPE_IDENTITY = "SELECT SCOPE_IDENTITY();";
        #endregion

        #region Update patterns

        /// <summary>
        /// UPDATE [{0}] SET {1} WHERE [{2}] = {3};
        /// </summary>
        internal const string UPDATE_ITEM_PATTERN = "UPDATE [{0}] SET {1} WHERE [{2}] = {3};";

        #endregion

        #region Delete patterns

        /// <summary>
        /// UPDATE [{0}] SET [{1}] = 1, [{4}] = {5} WHERE [{2}] = {3};
        /// </summary>
        internal const string DELETE_ITEM_PATTERN = "UPDATE [{0}] SET [{1}] = 1, [{4}] = {5} WHERE [{2}] = {3};";

        #endregion

        #region Delete all data patterns

        /// <summary>
        /// DELETE FROM [{0}] WHERE {1} AND {2}
        /// </summary>
        internal const string DELETE_NO_USE_ITEMS = "DELETE FROM [{0}] WHERE {1} AND {2}";

        /// <summary>
        /// [{0}] != {1}
        /// </summary>
        internal const string NO_DELETE_LIST_ITEM = "[{0}] != {1}";

        /// <summary>
        /// [{0}] < {1}
        /// </summary>
        internal const string EXPIRED_PATTERN = "[{0}] < {1}";

        #endregion

        #region Restore patterns

        /// <summary>
        /// UPDATE [{0}] SET [{1}] = 0, [{4}] = {5} WHERE [{2}] = {3};
        /// </summary>
        internal const string RESTORE_LIST_ITEM_PATTERN = "UPDATE [{0}] SET [{1}] = 0, [{4}] = {5} WHERE [{2}] = {3};";

        #endregion

        #region Clear deleted

        /// <summary>
        /// DELETE FROM [{0}] WHERE [{1}] = {2};
        /// </summary>
        internal const string CLEAR_DELETED_ITEM = "DELETE FROM [{0}] WHERE [{1}] = {2};";

        /// <summary>
        /// DELETE FROM [{0}] WHERE [{1}] < {2} AND [{3}] = 1;
        /// </summary>
        internal const string DELETE_EXPIRED_ITEMS = "DELETE FROM [{0}] WHERE [{1}] < {2} AND [{3}] = 1;";

        #endregion

        #region Baisc where pattern

        /// <summary>
        /// WHERE {0}
        /// </summary>
        internal const string WHERE_PATTERN = "WHERE {0}";
        /// <summary>
        /// WHERE [{0}] = {1}
        /// </summary>
        internal const string WHERE_LIST_ID_PATTERN = "WHERE [{0}] = {1}";
        /// <summary>
        /// WHERE ({0}) AND ([{1}] = {2})
        /// </summary>
        internal const string WHERE_WITH_LIST_ID_PATTERN = "WHERE ({0}) AND ([{1}] = {2})";

        #endregion

        #region OrderBy pattern

        /// <summary>
        /// ORDER BY {0}
        /// </summary>
        internal const string ORDER_BY_PATTERN = "ORDER BY {0}";

        #endregion

        #region Select pattern

        /// <summary>
        /// SELECT {0} FROM [{1}] {2} {3};
        /// </summary>
        internal const string SELECT_PATTERN = "SELECT {0} FROM [{1}] {2} {3};";

        #endregion

        #region List id patterns

        /// <summary>
        /// ({0}) AND ([{1}] = {2})
        /// </summary>
        internal const string ADD_LIST_ID_PATTERN = "({0}) AND ([{1}] = {2})";

        /// <summary>
        /// [{0}] = {1}
        /// </summary>
        internal const string LIST_ID_PATTERN = "[{0}] = {1}";

        #endregion

        #region Deleted patterns

        /// <summary>
        /// ({0}) AND ([{1}] = {2})
        /// </summary>
        internal const string ADD_DELETED_PATTERN = "({0}) AND ([{1}] = {2})";

        /// <summary>
        /// [{0}] = {1}
        /// </summary>
        internal const string DELETED_PATTERN = "[{0}] = {1}";

        #endregion

        #region Basic query where

        /// <summary>
        /// ({0}) AND ({1})
        /// </summary>
        internal const string ADD_QUERY_WHERE_PATTERN = "({0}) AND ({1})";

        /// <summary>
        /// WHERE [{0}] = {1}
        /// </summary>
        internal const string QUERY_WHERE_PATTERN = "WHERE [{0}] = {1}";

        #endregion

        #region Lists table

        /// <summary>
        /// SELECT * FROM [{0}] {1};
        /// </summary>
        internal const string SQL_QUERY_GET_ALL_LISTS_PATTERN = "SELECT * FROM [{0}] {1};";
        /// <summary>
        /// INSERT INTO [{0}] ([{1}] ,[{2}] ,[{3}] ,[{4}]) VALUES ({{0}}, {{1}}, {{2}}, {{3}});
        /// </summary>
        internal const string SQL_QUERY_ADD_LIST_PATTERN = "INSERT INTO [{0}] ([{1}] ,[{2}] ,[{3}] ,[{4}]) VALUES ({{0}}, {{1}}, {{2}}, {{3}});";
        /// <summary>
        /// UPDATE [{0}] SET [{2}] = {{1}}, [{3}] = {{2}}, [{4}] = {{3}} WHERE [{1}] = {{0}};
        /// </summary>
        internal const string SQL_QUERY_UPDATE_LIST_PATTERN = "UPDATE [{0}] SET [{2}] = {{1}}, [{3}] = {{2}}, [{4}] = {{3}} WHERE [{1}] = {{0}};";
        /// <summary>
        /// UPDATE [{0}] SET [{1}] = 1, [{2}] = '{3}' WHERE [{4}] = {5};
        /// </summary>
        internal const string SQL_QUERY_DELETE_LIST_PATTERN = "UPDATE [{0}] SET [{1}] = 1, [{2}] = '{3}' WHERE [{4}] = {5};";
        /// <summary>
        /// UPDATE [{0}] SET [{1}] = 0 WHERE [{2}] = {3};
        /// </summary>
        internal const string SQL_QUERY_RESTORE_LIST_PATTERN = "UPDATE [{0}] SET [{1}] = 0 WHERE [{2}] = {3};";
        /// <summary>
        /// DELETE FROM [{0}] WHERE [{1}] = {2};
        /// </summary>
        internal const string CLEAR_LIST = "DELETE FROM [{0}] WHERE [{1}] = {2};";

        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[{0}]') AND type in (N'U')) BEGIN {1} END;
        /// </summary>
        internal const string SQL_QUERY_CHECK_EXISTS_TABEL_PATTERN = "IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[{0}]') AND type in (N'U')) BEGIN {1} END;";

        #region Create

        /// <summary>
        /// CREATE TABLE [dbo].[{0}] (
        ///   [{1}]   BIGINT IDENTITY (1, 1) NOT NULL,
        ///   CONSTRAINT [PK_{0}] PRIMARY KEY CLUSTERED ([{1}] ASC)
        /// );
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_TABEL_PATTERN = @"CREATE TABLE [dbo].[{0}] (
                                                                    [{1}]   BIGINT IDENTITY (1, 1) NOT NULL,
                                                                    CONSTRAINT [PK_{0}] PRIMARY KEY CLUSTERED ([{1}] ASC)
                                                                );";

        /// <summary>
        ///  CREATE TABLE [{0}] (
        ///   [{1}]   INT IDENTITY (1, 1) NOT NULL,
        ///   CONSTRAINT [PK_{0}] PRIMARY KEY CLUSTERED ([{1}] ASC)
        /// );
        /// </summary>
        internal const string SQL_QUERY_LISTS_CREATE_TABEL_PATTERN = @"CREATE TABLE [{0}] (
                                                                    [{1}]   INT IDENTITY (1, 1) NOT NULL,
                                                                    CONSTRAINT [PK_{0}] PRIMARY KEY CLUSTERED ([{1}] ASC)
                                                                );";

        #endregion

        #region Alert table

        #region List table

        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (150) NULL; END
        /// </summary>
        internal const string SQL_QUERY_LISTS_CREATE_COLUMN_TITLE_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (150) NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (150) NULL; END
        /// </summary>
        internal const string SQL_QUERY_LISTS_CREATE_COLUMN_STATIC_NAME_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (150) NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (MAX) NULL; END
        /// </summary>
        internal const string SQL_QUERY_LISTS_CREATE_COLUMN_COLUMNS_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   NVARCHAR (MAX) NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   BIT NULL; END
        /// </summary>
        internal const string SQL_QUERY_LISTS_CREATE_COLUMN_DELETED_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   BIT NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   DATETIME NULL; END
        /// </summary>
        internal const string SQL_QUERY_LISTS_CREATE_COLUMN_DELETED_DATE_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [{0}] ADD [{1}]   DATETIME NULL; END";

        #endregion

        #region Data table

        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   DATETIME    NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_CREATE_DATE_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   DATETIME    NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   DATETIME    NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_MODIFY_NAME_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   DATETIME    NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   INT   NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_LIST_ID_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   INT   NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   BIT   NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_DELETED_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   BIT   NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   BIT   NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_IS_FOLDER_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   BIT   NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (150)   NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_FOLDER_NAME_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (150)   NULL; END";
        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (MAX)   NULL; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CREATE_COLUMN_FOLDER_PATTERN = @"IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{1}') BEGIN ALTER TABLE [dbo].[{0}] ADD [{1}]   NVARCHAR (MAX)   NULL; END";

        #endregion

        #endregion Lists table

        #region All data table

        /// <summary>
        /// IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{{1}}') BEGIN ALTER TABLE [dbo].[{0}] ADD {{0}}; END
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_ALERT_TABLE_PATTERN = "IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='{0}' AND COLUMN_NAME='{{1}}') BEGIN ALTER TABLE [dbo].[{0}] ADD {{0}}; END";
        /// <summary>
        /// {0}_{1}
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_CUSTOM_COLUMN_PATTERN = "{0}_{1}";
        /// <summary>
        /// [{0}_{{0}}] NVARCHAR (255) NULL
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_COLUMN_NVARCHAR_255_PATTERN = "[{0}_{{0}}] NVARCHAR (255) NULL";
        /// <summary>
        /// [{0}_{{0}}] NVARCHAR (MAX) NULL
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_COLUMN_NVARCHAR_MAX_PATTERN = "[{0}_{{0}}] NVARCHAR (MAX) NULL";
        /// <summary>
        /// [{0}_{{0}}] INT NULL
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_COLUMN_INT_PATTERN = "[{0}_{{0}}] INT NULL";
        /// <summary>
        /// [{0}_{{0}}] FLOAT (53) NULL
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_COLUMN_FLOAT_PATTERN = "[{0}_{{0}}] FLOAT (53) NULL";
        /// <summary>
        /// [{0}_{{0}}] BIT NULL
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_COLUMN_BIT_PATTERN = "[{0}_{{0}}] BIT NULL";
        /// <summary>
        /// [{0}_{{0}}] DATETIME NULL
        /// </summary>
        internal const string SQL_QUERY_ALL_DATA_COLUMN_DATETIME_PATTERN = "[{0}_{{0}}] DATETIME NULL";

        #endregion

        #endregion
    }
}

/*
 * Maps list columns onto a shared all-data table that holds fixed system columns plus a limited
 * pool of typed slot columns. Slot columns have names such as "int_0" or "nvarchar255_19".
 * GetAllDataColumnName gives a new list column the first free slot of its type by reading the slot
 * numbers that columns of that type already use. System column names come from the
 * AllDataItemAttribute markings on AllDataItemBase properties, read through Propertyes, cached on
 * first use and filtered for insert and update. Other helpers map CLR values to SQLColumnType,
 * give a default value per type and build select column lists: system columns first, then a list's
 * slot columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace GARNOLIA.DataBase
{
    public class AllDataColumns
    {
        public static int STRING_MAX_LENGTH = 255;
        public static int TEXT_MAX_LENGTH = 4000;
        public const string COLUMN_ID = "Id";
        public const string COLUMN_CREATE_DATE = "CreateDate";
        public const string COLUMN_MODIFY_DATE = "ModifyDate";
        public const string COLUMN_LIST_ID = "ListId";
        public const string COLUMN_DELETED = "IsDeleted";
        public const string COLUMN_IS_FOLDER = "IsFolder";
        public const string COLUMN_FOLDER_NAME = "FolderName";
        public const string COLUMN_FOLDER = "Folder";
        /// <summary>
        /// Internal aliases of the public names; DeletedDate reuses the name defined in
        /// ListColumns.
        /// </summary>
        internal const string Id = COLUMN_ID;
        internal const string IsDeleted = COLUMN_DELETED;
        internal const string IsFolder = COLUMN_IS_FOLDER;
        internal const string DeletedDate = ListColumns.COLUMN_DELETED_DATE;
        public const SQLColumnType COLUMN_ID_TYPE = SQLColumnType.Int;
        public const SQLColumnType COLUMN_CREATE_DATE_TYPE = SQLColumnType.DateTime;
        public const SQLColumnType COLUMN_MODIFY_DATE_TYPE = SQLColumnType.DateTime;
        public const SQLColumnType COLUMN_LIST_ID_TYPE = SQLColumnType.Int;
        public const SQLColumnType COLUMN_DELETED_TYPE = SQLColumnType.Bool;
        public const SQLColumnType COLUMN_FOLDER_TYPE = SQLColumnType.Text;
        public const SQLColumnType COLUMN_IS_FOLDER_TYPE = SQLColumnType.Bool;
        public const SQLColumnType COLUMN_FOLDER_NAME_TYPE = SQLColumnType.String;

        /// <summary>
        /// Id is left out of INSERT statements, and the insert builder also removes it from each
        /// row beforehand.
        /// </summary>
        public static readonly string[] COLUMN_NO_USE_IN_INSERT = 
			new string[] { COLUMN_ID };
        /// <summary>
        /// These columns are never written by an UPDATE: the key, the creation date, the owning
        /// list and the soft-delete flag. The soft-delete flag is set on insert and otherwise only
        /// by the delete and restore statements.
        /// </summary>
        public static readonly string[] COLUMN_NO_USE_IN_UPDATE =
            new string[] { COLUMN_ID, COLUMN_CREATE_DATE, COLUMN_LIST_ID, COLUMN_DELETED };
        public static readonly string[] COLUMN_NO_USE_IN_ALL_DATA =
            new string[] { COLUMN_LIST_ID, COLUMN_DELETED };

        /// <summary>
        /// Number of slot columns per type, indexed from 0 to count minus 1, so String columns get
        /// nvarchar255_0 to nvarchar255_19 and Bool columns get bit_0 to bit_9.
        /// </summary>
        internal const int columnNvarchar255Count = 20;
        internal const int columnNvarcharMAXCount = 10;
        internal const int columnIntCount = 10;
        internal const int columnFloatCount = 10;
        internal const int columnBitCount = 10;
        internal const int columnDatetimeCount = 10;

        /// <summary>
        /// Prefixes of slot column names. GetColumnIndex strips them to recover the index, so a
        /// slot name must be prefix, underscore and number.
        /// </summary>
        internal const string columnNvarchar255Name = "nvarchar255";
        internal const string columnNvarcharMAXName = "nvarcharMAX";
        internal const string columnIntName = "int";
        internal const string columnFloatName = "float";
        internal const string columnBitName = "bit";
        internal const string columnDatetimeName = "datetime";

        /// <summary>
        /// Builds the slot name for a new list column from its type's prefix and the lowest free
        /// index. Example: if String columns already use nvarchar255_0 and nvarchar255_2, index 1
        /// is free and the result is "nvarchar255_1". A type other than the six handled here leaves
        /// the prefix empty and the slot count zero.
        /// </summary>
        internal static string GetAllDataColumnName(
            List<ListColumnBase> allColumns, ListColumnBase newColumn)
        {
            string startColumnName = string.Empty;
            int columnsCount = 0;
            if (newColumn.Type == SQLColumnType.String) { startColumnName = columnNvarchar255Name; columnsCount = columnNvarchar255Count; }
            if (newColumn.Type == SQLColumnType.Text) { startColumnName = columnNvarcharMAXName; columnsCount = columnNvarcharMAXCount; }
            if (newColumn.Type == SQLColumnType.Int) { startColumnName = columnIntName; columnsCount = columnIntCount; }
            if (newColumn.Type == SQLColumnType.Float) { startColumnName = columnFloatName; columnsCount = columnFloatCount; }
            if (newColumn.Type == SQLColumnType.Bool) { startColumnName = columnBitName; columnsCount = columnBitCount; }
            if (newColumn.Type == SQLColumnType.DateTime) { startColumnName = columnDatetimeName; columnsCount = columnDatetimeCount; }

            int columnIndex = GetNewColumnIndex(allColumns, newColumn, startColumnName, columnsCount);
            return string.Format("{0}_{1}", startColumnName, columnIndex);
        }

        /// <summary>
        /// Marks the index used by every existing column of the same type, then returns the lowest
        /// unmarked one; throws when all columnsCount slots of that type are taken.
        /// </summary>
        private static int GetNewColumnIndex(List<ListColumnBase> allColumns, ListColumnBase newColumn, string startColumnName, int columnsCount)
        {
            bool[] columnIndexes = new bool[columnsCount];

            foreach (var column in allColumns)
            {
                if (column.Type == newColumn.Type)
                {
                    int columnIndex = GetColumnIndex(column.AllDataColumnName, startColumnName);
                    columnIndexes[columnIndex] = true;
                }
            }

            for (int i = 0; i < columnsCount; i++)
            {
                if (!columnIndexes[i])
                {
                    return i;
                }
            }

            throw new Exception(string.Format("Not have columns for type '{0}'.", newColumn.Type));
        }

        /// <summary>
        /// Removes the prefix and all underscores and parses what is left, so "nvarchar255_3"
        /// becomes "3" and then 3; a remainder that is not an integer throws.
        /// </summary>
        private static int GetColumnIndex(string columnName, string startColumnName)
        {
            string columnIndex = columnName.Replace(startColumnName, string.Empty).Replace("_", string.Empty);
            int index = -1;
            if (!int.TryParse(columnIndex, out index))
            {
                throw new Exception(string.Format("Column name '{0}' is bad", columnName));
            }
            return index;
        }

        /// <summary>
        /// Exact, case-sensitive match against the cached system column names.
        /// </summary>
        public static bool IsSystemColumn(string columnName)
        {
            var systemColumns = GetSystemColumns();
            return systemColumns.Contains(columnName);
        }

        internal static string[] GetInsertSystemColumns()
        {
            string[] systemColumns = GetSystemColumns();
            systemColumns = systemColumns.Where(x => !COLUMN_NO_USE_IN_INSERT.Contains(x)).ToArray();
            return systemColumns;
        }

        internal static string[] GetUpdateSystemColumns()
        {
            string[] systemColumns = GetSystemColumns();
            systemColumns = systemColumns.Where(x => !COLUMN_NO_USE_IN_UPDATE.Contains(x)).ToArray();
            return systemColumns;
        }

        /// <summary>
        /// Cache for GetSystemColumns, filled on the first call; later calls return this same
        /// array.
        /// </summary>
        static string[] _SystemColumns;

        public static string[] GetSystemColumns()
        {
            if (_SystemColumns == null)
            {
                _SystemColumns=Propertyes.GetAllDataItemAttributes(typeof(AllDataItemBase))
                    .Select(x => x.StaticName).ToArray();
            }
            return _SystemColumns;
        }

        /// <summary>
        /// Reads the attributes again instead of using the cache, and falls back to String when no
        /// system column has this name.
        /// </summary>
        public static SQLColumnType GetSystemColumnType(string name)
        {
            var columns = Propertyes.GetAllDataItemAttributes(typeof(AllDataItemBase))
                .Where(x => x.StaticName == name)
                .Select(x => x.Type);
            if (columns.Count() > 0)
            {
                return columns.First();
            }
            return SQLColumnType.String;
        }

        /// <summary>
        /// Picks the type from the value's runtime type: bool, DateTime, float or double, int or
        /// long, and string. Note that string maps to Text, not String. Any other type, such as
        /// decimal, falls through to String.
        /// </summary>
        public static SQLColumnType GetColumnType(object o)
        {
            string valueType = o.GetType().ToString();

            if (o is bool)
            {
                return SQLColumnType.Bool;
            }
            if (o is DateTime)
            {
                return SQLColumnType.DateTime;
            }
            if (o is float || o is double)
            {
                return SQLColumnType.Float;
            }
            if (o is int || o is long)
            {
                return SQLColumnType.Int;
            }
            if (o is string)
            {
                return SQLColumnType.Text;
            }
            return SQLColumnType.String;
        }

        /// <summary>
        /// DateTime gives the local time at the moment of the call, Float a boxed float 0 and Int a
        /// boxed int 0; String, Text and any other type give an empty string.
        /// </summary>
        public static object GetColumnDefaultValue(SQLColumnType type)
        {
            if (type == SQLColumnType.Bool) { return false; }
            if (type == SQLColumnType.DateTime) { return DateTime.Now; }
            if (type == SQLColumnType.Float) { return 0f; }
            if (type == SQLColumnType.Int) { return 0; }
            if (type == SQLColumnType.String) { return string.Empty; }
            if (type == SQLColumnType.Text) { return string.Empty; }
            return string.Empty;
        }

        /// <summary>
        /// Select column list for one list: the system columns, then each data column of the list
        /// under its slot name. The result set therefore carries slot names, not the list's static
        /// names.
        /// </summary>
        internal static List<SQLQueryColumn> GetListColumns(ListData listData)
        {
            var list = AllDataColumns.GetListBaseColumns();
            var columns = listData.GetColumnsData().Select(x => new SQLQueryColumn(x.AllDataColumnName)).ToArray();
            list.AddRange(columns);
            return list;
        }

        /// <summary>
        /// One column per AllDataItemAttribute on AllDataItemBase, in the order Propertyes returns
        /// them; each static name string is added directly as a SQLQueryColumn.
        /// </summary>
        internal static List<SQLQueryColumn> GetListBaseColumns()
        {
            List<SQLQueryColumn> list = new List<SQLQueryColumn>();
            var attrs = Propertyes.GetAllDataItemAttributes(typeof(AllDataItemBase));
            foreach (var attr in attrs)
            {
                list.Add(attr.StaticName);
            }
            return list;
        }
    }
}

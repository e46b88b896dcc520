namespace GARNOLIA.DataBase
{
	/// <summary>
	/// Имена элементов таблицы списков
	/// </summary>
	internal class ListColumns
	{
		/// <summary>
		/// Id
		/// </summary>
		internal const string COLUMN_ID = "Id";

		/// <summary>
		/// Название
		/// </summary>
		internal const string COLUMN_TITLE = "Title";

		/// <summary>
		/// Статическое имя
		/// </summary>
		internal const string COLUMN_STATIC_NAME = "StaticName";

		/// <summary>
		/// Другие колонки
		/// </summary>
		internal const string COLUMN_COLUMNS = "Columns";

		/// <summary>
		/// IsDeleted
		/// </summary>
		internal const string COLUMN_DELETED = "IsDeleted";

		/// <summary>
		/// Дата удаления
		/// </summary>
		internal const string COLUMN_DELETED_DATE = "DeletedDate";
	}

	/// <summary>
	/// Имена колонок таблицы списков, как их называет Lists
	/// </summary>
	internal class ListTableColumns
	{
		internal const string Title = ListColumns.COLUMN_TITLE;
		internal const string StaticName = ListColumns.COLUMN_STATIC_NAME;
		internal const string Columns = ListColumns.COLUMN_COLUMNS;
	}
}

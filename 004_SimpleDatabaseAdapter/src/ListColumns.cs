namespace SimpleDatabaseAdapter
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
}

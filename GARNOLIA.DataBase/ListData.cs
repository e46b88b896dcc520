using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

namespace GARNOLIA.DataBase
{
	/// <summary>
	/// Описывает данные списка 
	/// (каждая экземпляр представляет из себя одну строку в таблице списков)
	/// </summary>
	public class ListData
	{
		/// <summary>
		/// Создает экземпляр, используя конструктор по умолчанию
		/// </summary>
		public ListData()
		{
			_Id = int.MinValue;
			_DeletedDate = SqlDateTime.MinValue.Value;
		}

		/// <summary>
		/// Создает экземпляр, используя DataRow
		/// </summary>
		/// <param name="row"></param>
		/// <param name="parent"></param>
		internal ListData(DataRow row, Lists parent)
		{
			_Id = int.MinValue;
			_DeletedDate = SqlDateTime.MinValue.Value;
			_row = row;
			_Parent = parent;
		}

		private DataRow _row = null;
		private Lists _Parent = null;

		private int _Id;
		/// <summary>
		/// Id папки
		/// </summary>
		public int Id
		{
			get
			{
				if (_Id == int.MinValue)
				{
					if (_row != null)
					{
						if (DataTableUtilites.TryGetFieldValueInt(_row[ListColumns.COLUMN_ID], out _Id) == false)
						{
							_Id = -1;
						}
					}
				}
				return _Id;
			}
		}

		private string _Title;
		/// <summary>
		/// Название папки
		/// </summary>
		public string Title
		{
			get
			{
				if (String.IsNullOrEmpty(_Title))
				{
					if (_row != null)
					{
						_Title = System.Web.HttpUtility.HtmlDecode(DataTableUtilites.GetFieldValue(_row[ListColumns.COLUMN_TITLE]));
					}
					else
					{
						_Title = string.Empty;
					}
				}
				return _Title;
			}
			set
			{
				_Title = value;
			}
		}

		private string _StaticName;
		/// <summary>
		/// Статическое имя
		/// </summary>
		public string StaticName
		{
			get
			{
				if (String.IsNullOrEmpty(_StaticName))
				{
					if (_row != null)
					{
						_StaticName = System.Web.HttpUtility.HtmlDecode(DataTableUtilites.GetFieldValue(_row[ListColumns.COLUMN_STATIC_NAME]));
					}
					else
					{
						_StaticName = string.Empty;
					}
				}
				return _StaticName;
			}
			set
			{
				_StaticName = value;
			}
		}

		private string _Columns;
		/// <summary>
		/// Остальные поля
		/// </summary>
		public string Columns
		{
			get
			{
				if (String.IsNullOrEmpty(_Columns))
				{
					if (_row != null)
					{
						_Columns = DataTableUtilites.GetFieldValue(_row[ListColumns.COLUMN_COLUMNS]);
					}
					else
					{
						_Columns = GetEmptyColumns();
					}
				}
				return _Columns;
			}
			set
			{
				_Columns = value;
			}
		}

		private bool _IsDeleted;
		private bool _SetIsDeleted = false;
		/// <summary>
		/// Признак удаленного элемента
		/// </summary>
		public bool IsDeleted
		{
			get
			{
				if (_SetIsDeleted == false)
				{
					if (_row != null)
					{
						_SetIsDeleted = DataTableUtilites.TryGetFieldValueBool(_row[ListColumns.COLUMN_DELETED], out _IsDeleted);
					}
					if (_SetIsDeleted == false)
					{
						_IsDeleted = false;
						_SetIsDeleted = true;
					}
				}
				return _IsDeleted;
			}
			set
			{
				_IsDeleted = value;
				_SetIsDeleted = true;
			}
		}

		private DateTime _DeletedDate;
		/// <summary>
		/// Дата удаления
		/// </summary>
		public DateTime DeletedDate
		{
			get
			{
				if ((_DeletedDate == SqlDateTime.MinValue.Value) && (_row != null))
				{
					if (DataTableUtilites.TryGetFieldValueDateTime(_row[ListColumns.COLUMN_DELETED_DATE], out _DeletedDate) == false)
					{
						return SqlDateTime.MinValue.Value;
					}
				}
				return _DeletedDate;
			}
			set
			{
				_DeletedDate = value;
			}
		}

		/// <summary>
		/// Получить новое значение по умолчанию для колонки List_Columns
		/// </summary>
		/// <returns></returns>
		private string GetEmptyColumns()
		{
			//Инициализируем новый список
			List<ListColumnBase> columnsList = new List<ListColumnBase>();
			//Делаем сериализацию
			return Serializer.GetXML(columnsList);
		}

		public List<ListColumnBase> GetColumnsData()
		{
			List<ListColumnBase> columnsList = new List<ListColumnBase>();
			try
			{
				columnsList = (List<ListColumnBase>)Serializer.GetObject(this.Columns, columnsList.GetType());
			}
			catch (Exception)
			{
				//Пустой список только у списка без колонок; непрочитанные колонки не должны быть перезаписаны
				if (!String.IsNullOrEmpty(this.Columns))
					throw;
			}
			return columnsList;
		}

		public void AddColumn(ListColumnBase newColumn)
		{
			//Кодируем необходимые параметры
			ListColumnBase.EncodeColumnFields(ref newColumn);
			//Проверяем, не является ли статичное имя системным
			if (AllDataColumns.IsSystemColumn(newColumn.StaticName))
			{
				throw new Exception(string.Format("Static column name '{0}' is system.", newColumn.StaticName));
			}
			//Получаем список колонок в списке
			List<ListColumnBase> oldListColumns = this.GetColumnsData();
			// Проверка статично имени на валидность
			if (Validator.IsValidStaticName(newColumn.StaticName) == false)
			{
				// Генерация нового статичного имени
				newColumn.StaticName = String.Format("col_{0}", Guid.NewGuid().ToString());
			}
			//Проверка существования колонки
			if (oldListColumns.Where(x => x.StaticName == newColumn.StaticName).Count() == 0)
			{
				//Получаем имя, по которому данная колонка будет храниться в AllData
				newColumn.AllDataColumnName = AllDataColumns.GetAllDataColumnName(oldListColumns, newColumn);
				//Добавляем новую колонку в старый список
				oldListColumns.Add(newColumn);
				//Обновляем список в таблице
				this.SetColumns(oldListColumns);
			}
		}

		public ListColumnBase GetColumn(string name)
		{
			List<ListColumnBase> columns = GetColumnsData();
			IEnumerable<ListColumnBase> exColumns = columns.Where(x => x.StaticName == name);
			if (exColumns.Count() == 0)
			{
				throw new Exception("Column not exists");
			}
			return exColumns.First();
		}

		public void UpdateColumn(ListColumnBase updateColumn)
		{
			//Кодируем необходимые параметры
			ListColumnBase.EncodeColumnFields(ref updateColumn);

			List<ListColumnBase> columns = GetColumnsData();
			IEnumerable<ListColumnBase> exColumns = columns.Where(x => x.StaticName == updateColumn.StaticName);
			if (exColumns.Count() == 0)
			{
				throw new Exception("Column not exists");
			}
			ListColumnBase column = exColumns.First();
			column.Title = updateColumn.Title;
			column.ShowInView = updateColumn.ShowInView;
			this.SetColumns(columns);
		}

		public void DeleteColumn(ListColumnBase column)
		{
			DeleteColumn(column.StaticName);
		}

		public void DeleteColumn(string staticName)
		{
			List<ListColumnBase> columns = GetColumnsData();
			IEnumerable<ListColumnBase> exColumns = columns.Where(x => x.StaticName == staticName);
			if (exColumns.Count() > 0)
			{
				columns.Remove(exColumns.First());
				this.SetColumns(columns);
			}
		}

		public void UpdateList()
		{
			if (_Parent != null)
			{
				_Parent.UpdateList(this);
			}
		}

		/// <summary>
		/// Проверяет, есть ли в папке определнная колонка
		/// </summary>
		/// <param name="name">Статическое имя колонки</param>
		/// <returns></returns>
		public bool ContainsColumn(string name)
		{
			name = System.Web.HttpUtility.HtmlEncode(name);
			return ContainsColumnWithEncodeName(name);
		}

		private bool ContainsColumnWithEncodeName(string name)
		{
			List<ListColumnBase> columns = GetColumnsData();
			return columns.Where(x => x.StaticName == name).Count() > 0;
		}

		/// <summary>
		/// Возвращает видимость колонки с определенным статичным именем на основном представлении
		/// </summary>
		/// <param name="name">Статическое имя колонки</param>
		/// <returns></returns>
		public bool IsShowColumn(string name)
		{
			ListColumnBase column = GetColumn(name);
			return column.ShowInView;
		}

		/// <summary>
		/// Возвращает элемент списка, одновременно вставляя элемент в коллекцию
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public T GetNewListItem<T>()
		{
			return AllData.GetNewListItemStatic<T>(this.Id);
		}

		/// <summary>
		/// Устанавливает колонки списка
		/// </summary>
		/// <param name="columnsData"></param>
		public void SetColumns(List<ListColumnBase> columnsData)
		{
			//Сериализуем колонки
			this.Columns = Serializer.GetXML(columnsData);
			UpdateList();
		}
	}
}

using System;

namespace GARNOLIA.DataBase
{
	/// <summary>
	/// Класс, описывающий элемент в любом списке
	/// </summary>
	[ListName("_Base")]
	public class AllDataItemBase
	{
		public AllDataItemBase()
		{
		}

		private int _ListId = -1;

		/// <summary>
		/// Id записи
		/// </summary>
		[AllDataItemAttribute("Id", SQLColumnType.Int)]
		public long Id { get; set; }

		/// <summary>
		/// Дата создания записи
		/// </summary>
		[AllDataItemAttribute("CreateDate", SQLColumnType.DateTime)]
		public DateTime CreateDate { get; set; }

		/// <summary>
		/// Дата модификации записи
		/// </summary>
		[AllDataItemAttribute("ModifyDate", SQLColumnType.DateTime)]
		public DateTime ModifyDate { get; set; }

		/// <summary>
		/// Id папки, внутри которой находится запись
		/// </summary>
		[AllDataItemAttribute("ListId", SQLColumnType.Int)]
		public int ListId{
			get
			{
				return _ListId;
			}
			set
			{
				_ListId = value;
			}
        }

		private bool _IsDeleted = false;
		
		/// <summary>
		/// Является ли запись удаленной
		/// </summary>
		[AllDataItemAttribute("IsDeleted", SQLColumnType.Bool)]
		public bool IsDeleted
		{
			get
			{
				return _IsDeleted;
			}
			set
			{
				_IsDeleted = value;
			}
		}

		private bool _IsFolder = false;
		/// <summary>
		/// Является ли запись папкой
		/// </summary>
		[AllDataItemAttribute("IsFolder", SQLColumnType.Bool)]
		public bool IsFolder
		{
			get
			{
				return _IsFolder;
			}
			set
			{
				_IsFolder = value;
			}
		}

		private string _FolderName;
		/// <summary>
		/// Имя папки, внутри которой находится запись
		/// </summary>
		[AllDataItemAttribute("FolderName", SQLColumnType.String)]
		public string FolderName
		{
			get
			{
				return _FolderName;
			}
			set
			{
				_FolderName = value;
			}
		}

		private string _Folder;
		/// <summary>
		/// Имя вложенной папки, внутри которой находится запись
		/// </summary>
		[AllDataItemAttribute("Folder", SQLColumnType.Text)]
		public string Folder
		{
			get
			{
				return _Folder;
			}
			set
			{
				_Folder = value != null ? value.TrimEnd('/') : string.Empty;
			}
		}

		/// <summary>
		/// Получить полное имя папки, внутри которой находится запись
		/// </summary>
		/// <returns></returns>
		public string GetFullFolder()
		{
			return AllDataFolderInfo.GetFullFolderName(FolderName, Folder);
		}
	}
}

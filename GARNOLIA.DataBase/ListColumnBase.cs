using System;
using System.Web;

namespace GARNOLIA.DataBase
{
	/// <summary>
	/// Класс, описывающий колонку в списке
	/// </summary>
	public class ListColumnBase
	{
		/// <summary>
		/// Название колонки
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Статическое имя 
		/// </summary>
		public string StaticName { get; set; }

		/// <summary>
		/// Тип колонки
		/// </summary>
		public SQLColumnType Type { get; set; }

		/// <summary>
		/// Имя данной колонки в данной строке AllData
		/// </summary>
		public string AllDataColumnName { get; set; }

		/// <summary>
		/// Видимость колонки на основном представлении
		/// </summary>
		public bool ShowInView { get; set; }

		/// <summary>
		/// Кодирует все string поля в HTML
		/// </summary>
		/// <param name="column"></param>
		public static void EncodeColumnFields(ref ListColumnBase column)
		{
			column.StaticName = HttpUtility.HtmlEncode(column.StaticName);
			column.Title = HttpUtility.HtmlEncode(column.Title);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (obj is ListColumnBase == false)
			{
				return false;
			}
			return StaticName == ((ListColumnBase)obj).StaticName;
		}

		public override int GetHashCode()
		{
			return StaticName == null ? 0 : StaticName.GetHashCode();
		}
	}
}

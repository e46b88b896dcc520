using System.Collections.Generic;
using System.Data;

namespace GARNOLIA.DataBase
{
	/// <summary>
	/// Коллекция списков
	/// </summary>
	public class ListDataCollection : System.Collections.IEnumerable, System.Collections.IEnumerator
	{
		private DataTable _dt;
		private Lists _Parent;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="parent"></param>
		internal ListDataCollection(DataTable dt, Lists parent)
		{
			_dt = dt;
			_Parent = parent;
		}

		/// <summary>
		/// Возвращает кол-во ListData
		/// </summary>
		public int Count
		{
			get
			{
				return _dt.Rows.Count;
			}
		}

		/// <summary>
		/// Получить ListData
		/// </summary>
		/// <param name="index">Номер ListData в таблице</param>
		/// <returns></returns>
		public ListData this[int index]
		{
			get
			{
				return new ListData(_dt.Rows[index], _Parent);
			}
		}

		#region Действия с коллекцией списков (System.Collections.IEnumerable;
		/// <summary>
		/// Получает или задает текущую позицию в таблице ListData
		/// </summary>
		private int index = -1;
		#endregion

		public System.Collections.IEnumerator GetEnumerator()
		{
			return new ListDataCollection(_dt, _Parent);
		}

		public bool MoveNext()
		{
			if (index == this.Count - 1)
			{
				this.Reset();
				return false;
			}
			index++;
			return true;
		}

		public void Reset()
		{
			index = -1;
		}

		public object Current
		{
			get
			{
				return this[index];
			}
		}
	}
}

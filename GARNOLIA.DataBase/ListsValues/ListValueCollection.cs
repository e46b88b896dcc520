using System;
using System.Collections.Generic;
using System.Linq;

namespace GARNOLIA.DataBase.ListsValues
{
	public class ListValueCollection
	{
		internal ListValueCollection(ListValues parent)
		{
			Parent = parent;
			Values = new List<ListValue>();
		}

		public ListValues Parent { get; private set; }
		public List<ListValue> Values { get; set; }
		public ListColumnCollection Columns
		{
			get
			{
				return Parent.Columns;
			}
		}

		public ListValue this[ListColumn column]
		{
			get
			{
				ListValue res = CheckAndGetListValue(column);
				return res;
			}
			set
			{
				ListValue res = CheckAndGetListValue(column);
				res.Value = value.Value;
			}
		}

		public ListValue this[string columnName]
		{
			get
			{
				ListValue res = CheckAndGetListValue(columnName);
				return res;
			}
			set
			{
				ListValue res = CheckAndGetListValue(columnName);
				res.Value = value.Value;
			}
		}

		public bool ContainsValue(string columnName)
		{
			ListColumn column = new ListColumn(columnName);
			return ContainsValue(column);
		}

		public bool ContainsValue(ListColumn column)
		{
			IEnumerable<ListValue> values = Values.Where(x => x.Column.Equals(column));
			bool res = values.Count() > 0;
			return res;
		}

		public void Remove(string columnName)
		{
			ListColumn column = new ListColumn(columnName);
			Remove(column);
		}

		public void Remove(ListColumn column)
		{
			ListValue value = Values.Where(x => x.Column.Equals(column)).First();
			Values.Remove(value);
		}

		private ListValue GetListValue(string columnName)
		{
			ListColumn column = new ListColumn(columnName);
			ListValue res = GetListValue(column);
			return res;
		}

		private ListValue GetListValue(ListColumn column)
		{
			IEnumerable<ListValue> values = Values.Where(x => x.Column.Equals(column));
			ListValue res = values.First();
			return res;
		}

		private ListValue CheckAndGetListValue(string columnName)
		{
			ListColumn column = Parent.Columns.CheckAndGetColumn(columnName);
			ListValue res = CheckAndGetListValue(column);
			return res;
		}

		private ListValue CheckAndGetListValue(ListColumn column)
		{
			ListValue res;
			if (ContainsValue(column))
			{
				res = GetListValue(column);
			}
			else
			{
				res = new ListValue(null, column);
				Values.Add(res);
			}
			return res;
		}
	}
}

/*
 * Holds the cells of one row in a ListValues table as a list of ListValue entries, each tied to a
 * column. Entries are matched through the column's Equals, and the indexers create an empty entry
 * on first access, so reading a column the row lacks adds it to the row.
 */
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
				return CheckAndGetListValue(column);
			}
			set
			{
				// The setter copies only Value into the row's own entry; the column carried by the
				// assigned ListValue is ignored.
				ListValue res = CheckAndGetListValue(column);
				res.Value = value.Value;
			}
		}

		public ListValue this[string columnName]
		{
			get
			{
				return CheckAndGetListValue(columnName);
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
			return Values.Where(x => x.Column.Equals(column)).Count() > 0;
		}

		public void Remove(string columnName)
		{
			ListColumn column = new ListColumn(columnName);
			Remove(column);
		}

		public void Remove(ListColumn column)
		{
			// First throws when no entry matches, so removing an absent column fails instead of
			// doing nothing.
			ListValue value = Values.Where(x => x.Column.Equals(column)).First();
			Values.Remove(value);
		}

		private ListValue GetListValue(string columnName)
		{
			ListColumn column = new ListColumn(columnName);
			return GetListValue(column);
		}

		private ListValue GetListValue(ListColumn column)
		{
			return Values.Where(x => x.Column.Equals(column)).First();
		}

		private ListValue CheckAndGetListValue(string columnName)
		{
			// Name lookups resolve the column through the parent table's column collection before
			// searching this row.
			ListColumn column = Parent.Columns.CheckAndGetColumn(columnName);
			return CheckAndGetListValue(column);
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

/*
 * Builds a table of rows from a DataTable or from an array of objects, with one column collection
 * shared by every row. Each source row becomes a ListValueCollection added through AddNewRow, and
 * each cell is written through the row indexer, which creates the cell on first use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace GARNOLIA.DataBase.ListsValues
{
	public class ListValues
	{
		public static ListValues Parse(DataTable dt)
		{
			ListValues res = new ListValues();
			foreach (DataRow row in dt.Rows)
			{
				ListValueCollection listRow = res.AddNewRow();
				foreach (DataColumn column in dt.Columns)
				{
					ListColumn listColumn = res.Columns.CheckAndGetColumn(column.ColumnName);
					listRow[listColumn].Value = row[column];
				}
			}
			return res;
		}

		public static ListValues Parse<T>(T[] newItems)
		{
			// Columns from the AllDataItemBase attributes are filled first, then each item's own
			// attributed properties, both keyed by the attribute's StaticName.
			PropertyInfo[] allDataPropertyes = Propertyes.GetAllDataItemPropertyes(typeof(AllDataItemBase));
			Type allDataAttributeType = typeof(AllDataItemAttribute);
			ListValues res = new ListValues();
			foreach (T item in newItems)
			{
				ListValueCollection row = res.AddNewRow();
				foreach (PropertyInfo info in allDataPropertyes)
				{
					AllDataItemAttribute allDataAttribute = info.GetCustomAttribute(allDataAttributeType) as AllDataItemAttribute;
					ListColumn column = res.Columns.CheckAndGetColumn(allDataAttribute.StaticName);
					row[column].Value = info.GetValue(item);
				}
				// Properties are read from each item's runtime type, so items of different
				// subclasses in one array can add different columns.
				PropertyInfo[] propertyes = Propertyes.GetAllDataItemPropertyesNoBase(item.GetType());
				foreach (PropertyInfo info in propertyes)
				{
					AllDataItemAttribute allDataAttribute = info.GetCustomAttribute(allDataAttributeType) as AllDataItemAttribute;
					ListColumn column = res.Columns.CheckAndGetColumn(allDataAttribute.StaticName);
					row[column].Value = info.GetValue(item);
				}
			}
			return res;
		}

		public ListValues()
		{
			Rows = new List<ListValueCollection>();
			Columns = new ListColumnCollection(this);
		}


		public List<ListValueCollection> Rows { get; set; }

		public ListColumnCollection Columns { get; private set; }


		public ListValueCollection AddNewRow()
		{
			ListValueCollection res = new ListValueCollection(this);
			Rows.Add(res);
			return res;
		}

		/// <summary>
		/// Each call creates a new ListValues, so the returned row shares no columns with any other
		/// table.
		/// </summary>
		public static ListValueCollection GetRow()
		{
			return new ListValues().AddNewRow();
		}
	}
}

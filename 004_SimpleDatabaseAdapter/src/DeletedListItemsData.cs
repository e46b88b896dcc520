using System.Collections.Generic;
using SimpleDatabaseAdapter.ListsValues;

namespace SimpleDatabaseAdapter
{
	public class DeletedListItemsData
	{
		public ListValues DeletedItems { get; set; }
		public ListData List { get; set; }
	}
}

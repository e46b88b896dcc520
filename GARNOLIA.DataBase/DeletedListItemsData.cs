/*
 * Holds a set of list values together with the list they belong to.
 */
using System.Collections.Generic;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA.DataBase
{
	public class DeletedListItemsData
	{
		public ListValues DeletedItems { get; set; }
		public ListData List { get; set; }
	}
}

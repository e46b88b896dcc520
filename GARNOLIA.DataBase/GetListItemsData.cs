/*
 * Holds the filter, sort and paging settings for a list query, and turns the where and order-by
 * element lists into SQL text through SQLQueryHelper each time they are read. Callers build the
 * where list with repeated AddQueryWhereCondition calls. Each call joins the new element to the
 * existing ones with an And or Or connector. When there is more than one plain item already, the
 * earlier content is wrapped in a group first.
 */
using System.Collections.Generic;


namespace GARNOLIA.DataBase
{
	public class GetListItemsData
	{
		public GetListItemsData()
		{
			this.QueryWhere = new List<SQLQueryWhereElement>();
			this.QueryOrder = new List<SQLQueryOrderByItem>();
			this.PageIndex = -1;
			this.ItemsInPage = 10;
		}


		/// <summary>
		/// The lists are kept as the same references, not copied. A null list makes the Has
		/// properties and AddQueryWhereCondition throw.
		/// </summary>
		public GetListItemsData(List<SQLQueryWhereElement> queryWhere, List<SQLQueryOrderByItem> queryOrder, int pageIndex = -1, int itemsInPage = 10)
		{
			this.QueryWhere = queryWhere;
			this.QueryOrder = queryOrder;

			this.PageIndex = pageIndex;
			this.ItemsInPage = itemsInPage;
		}


		public int TotalItemsCount { get; set; }
		public List<SQLQueryWhereElement> QueryWhere { get; set; }
		public List<SQLQueryOrderByItem> QueryOrder { get; set; }

		public int PageIndex { get; set; }
		public int ItemsInPage { get; set; }


		public string QueryWhereStr
		{
			get { return SQLQueryHelper.GetWhereSQL(this.QueryWhere); }
		}

		public string QueryOrderStr
		{
			get { return SQLQueryHelper.GetOrderBySQL(this.QueryOrder); }
		}


		public bool HasQueryWhere { get { return this.QueryWhere.Count > 0; } }
		public bool HasQueryOrder { get { return this.QueryOrder.Count > 0; } }

		
		public void AddQueryWhereConditionAnd(SQLQueryWhereElement queryWhere)
		{
			this.AddQueryWhereCondition(queryWhere, new SQLQueryWhereCondition(SQLQueryCondition.And));
		}

		public void AddQueryWhereConditionOr(SQLQueryWhereElement queryWhere)
		{
			this.AddQueryWhereCondition(queryWhere, new SQLQueryWhereCondition(SQLQueryCondition.Or));
		}

		public void AddQueryWhereCondition(SQLQueryWhereElement queryWhere, SQLQueryWhereCondition condition)
		{
			//object will be added only if is SQLQueryWhereItem or SQLQueryWhereItems with one child that is not empty
			if (queryWhere is SQLQueryWhereItems && ((SQLQueryWhereItems)queryWhere).Items.Count == 0)
				return;

			//we are adding a group of SQLQueryWhereElements
			if (this.HasQueryWhere)
			{
				// For example, item A plus B with And gives [A, And, B]. Adding C with Or then
				// gives [group(A, And, B), Or, C].
				if (this.QueryWhere.Count == 1 && this.QueryWhere[0] is SQLQueryWhereItem)
				{
					this.QueryWhere.Add(condition);
					this.QueryWhere.Add(queryWhere);
				}
				else
				{
					this.QueryWhere = new List<SQLQueryWhereElement>() { new SQLQueryWhereItems(this.QueryWhere), condition, queryWhere };
				}
			}
			else
				this.QueryWhere = new List<SQLQueryWhereElement>() { queryWhere };
		}
	}
}

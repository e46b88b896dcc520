/*
 * Builds where-condition trees from XML. The root element's child elements are read in document
 * order: "item" elements become column/compare/value items, "condition" elements become
 * connectives, and "items" elements recurse into nested groups. Element names match ignoring case,
 * and anything else, including text nodes, is skipped. A separate helper splits a comma list into
 * order-by items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Парсер, делающий SQL из удобного sqlWhere
    /// </summary>
    public class SQLQueryParser
    {
        public static List<SQLQueryWhereElement> GetSQLQueryWhere(string queryWhereXML)
        {
            return ParseSQLQueryWhere(queryWhereXML);
        }

        /// <summary>
        /// Получить элементы query where из XML строки
        /// </summary>
        /// <param name="queryWhereXML"></param>
        /// <returns></returns>
        public static List<SQLQueryWhereElement> ParseSQLQueryWhere(string queryWhereXML)
        {
            XmlDocument queryWhereDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched; malformed XML makes
            // LoadXml throw XmlException.
            queryWhereDoc.XmlResolver = null;
            queryWhereDoc.LoadXml(queryWhereXML);
            return GetSQLQueryItems(queryWhereDoc.DocumentElement);
        }

        /// <summary>
        /// Получить SQL колонки query
        /// </summary>
        /// <param name="columnsStr"></param>
        /// <returns></returns>
        public static List<SQLQueryOrderByItem> ParseSQLQueryColumns(string columnsStr)
        {
            // Each piece is trimmed but kept, so "a, b DESC" gives "a" and "b DESC", while a
            // trailing comma or an empty input yields an item with empty text.
            string[] columns = columnsStr.Split(new[] { ',' });
            return columns.Select(x => new SQLQueryOrderByItem(x.Trim())).ToList();
        }

        /// <summary>
        /// Получить элемент select
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static List<SQLQueryWhereElement> GetSQLQueryItems(XmlNode node)
        {
            // Example: <where><item>…</item><condition type="Or"/><item>…</item></where> returns
            // an item, a condition and an item in that order.
            List<SQLQueryWhereElement> items = new List<SQLQueryWhereElement>();
            SQLQueryWhereItem item;
            SQLQueryWhereCondition condition;
            SQLQueryWhereItems subItems;

            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
            {
                if (child.Name.Equals("item", StringComparison.OrdinalIgnoreCase))
                {
                    item = GetSQLQueryWhereItem(child);
                    items.Add(item);
                }
                else if (child.Name.Equals("condition", StringComparison.OrdinalIgnoreCase))
                {
                    condition = GetSQLQueryWhereCondition(child);
                    items.Add(condition);
                }
                else if (child.Name.Equals("items", StringComparison.OrdinalIgnoreCase))
                {
                    subItems = new SQLQueryWhereItems();
                    subItems.Items = GetSQLQueryItems(child);
                    items.Add(subItems);
                }
            }

            return items;
        }

        private static SQLQueryWhereItem GetSQLQueryWhereItem(XmlElement node)
        {
            // Type stays String because no child element sets it.
            SQLQueryWhereItem item = new SQLQueryWhereItem
            {
                Type = SQLColumnType.String
            };


            // A repeated child overwrites the earlier one, missing children leave the property
            // unset, and InnerText joins all descendant text.
            foreach (XmlElement xmlElement in node.ChildNodes.OfType<XmlElement>())
            {
                if (xmlElement.Name.Equals("column", StringComparison.OrdinalIgnoreCase))
                {
                    item.Column = xmlElement.InnerText;
                }
                else if (xmlElement.Name.Equals("compare", StringComparison.OrdinalIgnoreCase))
                {
                    item.Compare = xmlElement.InnerText;
                }
                else if (xmlElement.Name.Equals("value", StringComparison.OrdinalIgnoreCase))
                {
                    item.Value = xmlElement.InnerText;
                }
            }

            return item;
        }

        private static SQLQueryWhereCondition GetSQLQueryWhereCondition(XmlElement node)
        {
            SQLQueryWhereCondition condition;
            SQLQueryCondition conditionType;
            string conditionTypeStr = node.GetAttribute("type");

            // A missing attribute yields an empty string, which fails to parse and falls back to
            // And; this overload is case-sensitive and also accepts numeric text.
            if (Enum.TryParse(conditionTypeStr, out conditionType))
            {
                condition = new SQLQueryWhereCondition(conditionType);
            }
            else
            {
                condition = new SQLQueryWhereCondition(SQLQueryCondition.And);
            }

            return condition;
        }
    }
}

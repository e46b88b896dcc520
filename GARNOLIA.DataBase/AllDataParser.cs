/*
 * Converts between a list's static column names and the slot names of the shared all-data table,
 * and reads query results into typed items. SQL text is mapped from static names to slot names by
 * one CheckColumns overload; returned ListValues columns are mapped back by the other. ReadData
 * maps each reader row onto the properties of T that carry AllDataItemAttribute, building items
 * only for the requested page. DecodeValues and SelectPage post-process a ListValues result by
 * HTML-decoding its strings and cutting it to one page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;

namespace GARNOLIA.DataBase
{
    internal class AllDataParser
    {
        /// <summary>
        /// Replaces each bracketed static name with the bracketed slot name, so "[Price]" becomes
        /// "[float_2]" for a column stored in float_2; names written without brackets are left
        /// unchanged.
        /// </summary>
        internal static string CheckColumns(string query, List<ListColumnBase> listColumns)
        {
            string correctedQuery = query;

            foreach (var column in listColumns)
            {
                string staticName = string.Format("[{0}]", column.StaticName);
                if (correctedQuery.Contains(staticName))
                {
                    string allDataName = string.Format("[{0}]", column.AllDataColumnName);
                    correctedQuery = correctedQuery.Replace(staticName, allDataName);
                }
            }

            return correctedQuery;
        }

        /// <summary>
        /// Renames each returned column whose name equals a list column's slot name back to that
        /// column's static name; columns with no match, such as system columns, keep their names.
        /// </summary>
        internal static void CheckColumns(ListsValues.ListValues listValues, List<ListColumnBase> listColumns)
        {
            foreach (var column in listValues.Columns.Items)
            {
                var columns = listColumns.Where(x => x.AllDataColumnName == column.Name);
                if (columns.Count() > 0)
                {
                    column.Name = columns.First().StaticName;
                }
            }
        }

        /// <summary>
        /// pageIndex is 1-based, and -1 reads every row. Only rows numbered above (pageIndex - 1) *
        /// itemsInPage, and at most itemsInPage past that, become items, so page 3 of 10 keeps rows
        /// 21 to 30. Every row is still read, so totalItemsCount is the full row count. The reader
        /// is closed in all cases, including when an exception escapes.
        /// </summary>
        internal static List<T> ReadData<T>(SqlDataReader reader, List<ListColumnBase> listColumns,
            out int totalItemsCount, int pageIndex, int itemsInPage)
        {
            try
            {
                int startIndex = pageIndex != -1 ? (pageIndex - 1) * itemsInPage : 0;
                int itemIndex = 0;
                var itemType = typeof(T);
                var result = new List<T>();

                // T needs a public parameterless constructor; each kept row creates a new instance
                // through it.
                var constructor = itemType.GetConstructor(new Type[]{});
                if (constructor == null)
                {
                    throw new Exception(string.Format("Class '{0}' not have default constructor.", itemType));
                }

                // The schema table lists the columns actually returned. A property whose column is
                // missing from the select is skipped rather than failing on the reader lookup.
                var schemaTable = reader.GetSchemaTable();
                var tableRows = schemaTable.AsEnumerable();

                while (reader.Read())
                {
                    itemIndex++;
                    if (pageIndex == -1 || (itemIndex > startIndex && itemIndex - startIndex <= itemsInPage))
                    {
                        object item = constructor.Invoke(new object[] { });
                        result.Add((T)item);

                        // System properties from AllDataItemBase are read by their static names,
                        // which are also the real column names; a value that fails to convert or
                        // set is skipped and the property keeps its default.
                        var properties = Propertyes.GetAllDataItemPropertyes(typeof(AllDataItemBase));
                        foreach (var prop in properties)
                        {
                            AllDataItemAttribute attr = prop.GetCustomAttribute(
                                typeof(AllDataItemAttribute)) as AllDataItemAttribute;

                            if (!string.IsNullOrEmpty(attr.StaticName))
                            {
                                string columnName = attr.StaticName;

                                int schemaRows = tableRows.Where(x => x.Field<string>("ColumnName") == columnName).Count();

                                if (schemaRows > 0 &&
                                    reader[columnName] != DBNull.Value)
                                {
                                    try
                                    {
                                        object value = Convert.ChangeType(reader[columnName], prop.PropertyType);
                                        value = value is string ? HttpUtility.HtmlDecode(value.ToString()) : value;
                                        prop.SetValue(item, value, null);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }

                        // Properties declared on T beyond the base are mapped through the list's
                        // columns from static name to slot name. A property with no matching list
                        // column stays unset, and here a failed conversion propagates.
                        var listSpecificPropertyes = Propertyes.GetAllDataItemPropertyesNoBase(itemType);
                        foreach (var prop in listSpecificPropertyes)
                        {
                            AllDataItemAttribute attr = prop.GetCustomAttribute(
                                typeof(AllDataItemAttribute)) as AllDataItemAttribute;

                            if (!string.IsNullOrEmpty(attr.StaticName))
                            {
                                var columns = listColumns.Where(x => x.StaticName == attr.StaticName);
                                if (columns.Count() > 0)
                                {
                                    string columnName = columns.First().AllDataColumnName;

                                    int schemaRows = tableRows.Where(x => x.Field<string>("ColumnName") == columnName).Count();
                                    
                                    if (schemaRows > 0 &&
                                        reader[columnName] != DBNull.Value)
                                    {
                                        object value = Convert.ChangeType(reader[columnName], prop.PropertyType);
                                        value = value is string ? HttpUtility.HtmlDecode(value.ToString()) : value;
                                        prop.SetValue(item, value, null);
                                    }
                                }
                            }
                        }
                    }
                }

                totalItemsCount = itemIndex;

                return result;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Decodes HTML entities in every string value of every row in place; other values are left
        /// as they are.
        /// </summary>
        internal static void DecodeValues(ListsValues.ListValues listValues)
        {
            foreach (var values in listValues.Rows)
            {
                foreach (var value in values.Values)
                {
                    if (value.Value is string)
                    {
                        if (value.Value != null)
                        {
                            value.Value = HttpUtility.HtmlDecode(value.Value.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the rows to one 1-based page when both paging values are set. Page 2 of 10 over 15
        /// rows keeps rows 11 to 15, and a page starting after the last row empties the list.
        /// </summary>
        internal static void SelectPage(ListsValues.ListValues listValues, GetListItemsData getData)
        {
            if (getData.PageIndex != -1 && getData.ItemsInPage != -1)
            {
                int start = (getData.PageIndex - 1) * getData.ItemsInPage;
                if (start < listValues.Rows.Count)
                {
                    listValues.Rows = listValues.Rows.Skip(start).Take(getData.ItemsInPage).ToList();
                }
                else
                {
                    listValues.Rows.Clear();
                }
            }
        }
    }
}

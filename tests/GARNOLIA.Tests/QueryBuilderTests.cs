/*
 * Checks the SQL text built by AllDataSQLQueryBuilder, by the web-part query parser, by
 * SQLQueryWhereItem and by SQLinq, without a database. List columns are stored in physical columns
 * named by type and index, so "name" becomes [nvarchar255_0] and "pages" becomes [int_0] in the
 * table name the caller passes. Statements that stamp the current time are matched with regular
 * expressions; the rest are compared exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>SQL text that the database layer builds; no server is needed.</summary>
    public class QueryBuilderTests
    {
        private static ListData NewList()
        {
            var list = new ListData { Title = "Books", StaticName = "books" };
            // AddColumn assigns the physical columns in order of type: the first string column
            // gets nvarchar255_0 and the first int column gets int_0, as the asserts below expect.
            list.AddColumn(new ListColumnBase { StaticName = "name", Title = "Name", Type = SQLColumnType.String });
            list.AddColumn(new ListColumnBase { StaticName = "pages", Title = "Pages", Type = SQLColumnType.Int });
            return list;
        }

        [Fact]
        public void InsertWritesPhysicalColumnsEncodedValuesAndAsksForTheNewId()
        {
            var values = new ListValues();
            var row = values.AddNewRow();
            // The ampersand and apostrophe come out HTML-encoded inside N'...' as &amp; and &#39;,
            // so the quote cannot close the SQL literal.
            row["name"].Value = "Tom & Jerry's";
            row["pages"].Value = 12;

            string sql = AllDataSQLQueryBuilder.GetSQLQueryAddListItems(values, NewList(), "Lib_AllData");

            // The fixed columns CreateDate, ModifyDate, ListId, IsDeleted, Folder and IsFolder are
            // filled by the builder. The trailing SELECT SCOPE_IDENTITY() returns the new row's
            // Id.
            Assert.Matches(@"^INSERT INTO \[Lib_AllData\] \(\[nvarchar255_0\], \[int_0\], \[CreateDate\], \[ModifyDate\], \[ListId\], \[IsDeleted\], \[Folder\], \[IsFolder\]\) "
                + @"VALUES \(N'Tom &amp; Jerry&#39;s', 12, N'[-\d :]+', N'[-\d :]+', -2147483648, N'False', N'', N'False'\);SELECT SCOPE_IDENTITY\(\);$", sql);
        }

        [Fact]
        public void SelectOfAFolderAddsListIdDeletedAndFolderConditions()
        {
            var getData = new GetListItemsData();
            getData.AddQueryWhereConditionAnd(new SQLQueryWhereItem(AllDataColumns.COLUMN_FOLDER, "a/b"));
            getData.QueryOrder.Add(new SQLQueryOrderByItem("name DESC"));

            string sql = AllDataSQLQueryBuilder.GetSQLQueryGetListItems(NewList(), ItemsState.NotDeleted, getData, "Lib_AllData");

            // Beyond the caller's Folder condition, the builder adds the list, not-deleted and
            // not-folder conditions. It also maps "name DESC" to [nvarchar255_0] DESC.
            Assert.Equal("SELECT [Id], [CreateDate], [ModifyDate], [ListId], [IsDeleted], [IsFolder], [FolderName], [Folder], [nvarchar255_0], [int_0] "
                + "FROM [Lib_AllData] WHERE (([Folder] = N'a/b' AND [ListId] = -2147483648) AND [IsDeleted] = N'False') AND [IsFolder] = N'False' "
                + "ORDER BY [nvarchar255_0] DESC;", sql);
            // The extra conditions appear only in the SQL text. The caller's getData still holds
            // its single condition.
            Assert.Single(getData.QueryWhere);
        }

        [Fact]
        public void UpdateDeleteRestoreAndClearNameTheItemById()
        {
            var values = new ListValues();
            var row = values.AddNewRow();
            // The Id must be a long. Only the columns that were set are written, plus ModifyDate.
            row["Id"].Value = 7L;
            row["name"].Value = "New";

            string update = AllDataSQLQueryBuilder.GetSQLQueryUpdateListItems(values, NewList(), "Lib_AllData");
            Assert.Matches(@"^UPDATE \[Lib_AllData\] SET \[nvarchar255_0\] = N'New', \[ModifyDate\] = N'\d{4}-\d\d-\d\d \d\d:\d\d:\d\d' WHERE \[Id\] = 7;$", update);

            // Delete is a soft delete that sets IsDeleted = 1. Each id gets its own UPDATE, and
            // the statements are joined with no separator other than their semicolons.
            Assert.Matches(@"^UPDATE \[Lib_AllData\] SET \[IsDeleted\] = 1, \[ModifyDate\] = N'[-\d :]+' WHERE \[Id\] = 7;UPDATE .* WHERE \[Id\] = 8;$",
                AllDataSQLQueryBuilder.GetSQLQueryDeleteItems(new[] { 7L, 8L }, "Lib_AllData"));
            Assert.Matches(@"^UPDATE \[Lib_AllData\] SET \[IsDeleted\] = 0, \[ModifyDate\] = N'[-\d :]+' WHERE \[Id\] = 7;$",
                AllDataSQLQueryBuilder.GetSQLQueryRestoreListItems(new[] { 7L }, "Lib_AllData"));
            // Clearing removes rows for good, one DELETE per id. An empty id array yields an empty
            // string, with no statement.
            Assert.Equal("DELETE FROM [Lib_AllData] WHERE [Id] = 7;", AllDataSQLQueryBuilder.GetSQLQueryClearDeletedItems(new[] { 7L }, "Lib_AllData"));
            Assert.Equal(string.Empty, AllDataSQLQueryBuilder.GetSQLQueryClearDeletedItems(new long[0], "Lib_AllData"));
        }

        [Fact]
        public void UpdateWithoutIdIsRefused()
        {
            var values = new ListValues();
            values.AddNewRow()["name"].Value = "x";

            // Assert.Throws requires exactly System.Exception, not a subtype.
            var error = Assert.Throws<Exception>(() => AllDataSQLQueryBuilder.GetSQLQueryUpdateListItems(values, NewList(), "Lib_AllData"));
            Assert.Equal("Item ID not set.", error.Message);
        }

        [Fact]
        public void WebPartQueryAndOrderParseIntoWhereAndOrderBy()
        {
            // The query sits inside an HTML comment. A condition element sets the operator between
            // neighbouring items, and an items element groups its items in parentheses. The < and
            // > operators arrive entity-escaped in the XML.
            string xml = "<!--<query><item><column>Id</column><compare>=</compare><value>1</value></item><condition type=\"Or\"/>"
                + "<items><item><column>CreateDate</column><compare>&gt;</compare><value>2025-01-01 00:00:00</value></item>"
                + "<condition type=\"And\"/><item><column>name</column><compare>&lt;</compare><value>O'Neil</value></item></items></query>-->";

            List<SQLQueryWhereElement> where = ListDataWebPartDataLoader.ParseQueryWhere(xml);
            // The comma-separated order string becomes bracketed column names in the same order.
            List<SQLQueryOrderByItem> order = ListDataWebPartDataLoader.ParseQueryOrderBy("Id, CreateDate");

            // Every value is quoted as N'...', even the Id, and the apostrophe in O'Neil becomes
            // &#39;.
            Assert.Equal("[Id] = N'1' OR ([CreateDate] > N'2025-01-01 00:00:00' AND [name] < N'O&#39;Neil')", new GetListItemsData(where, order).QueryWhereStr);
            Assert.Equal("[Id], [CreateDate]", new GetListItemsData(where, order).QueryOrderStr);

            where = ListDataWebPartDataLoader.ParseQueryWhere("<?xml version=\"1.0\"?><query><!-- first --><item><column>Id</column><compare>=</compare><value>1</value></item></query>");
            Assert.Equal("[Id] = N'1'", new GetListItemsData(where, order).QueryWhereStr);
        }

        [Fact]
        public void NumbersAreWrittenWithAPointWhateverTheCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // ru-RU uses a comma as its decimal separator. Expecting "1.5" shows that the value is
            // not formatted with the thread culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            try
            {
                Assert.Equal("[pages] = 1.5", new SQLQueryWhereItem("pages", 1.5, SQLColumnType.Float).ToSQL());
            }
            finally
            {
                // Restoring the culture in finally keeps the change from reaching other tests that
                // run on this thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ColumnsThatCannotBeReadAreNotOverwritten()
        {
            // Columns holds unfinished XML, so reading it fails. AddColumn must throw and leave
            // the stored text as it was.
            var list = new ListData { Title = "Books", StaticName = "books", Columns = "<ArrayOfListColumnBase><ListColumnBase>" };
            Assert.ThrowsAny<Exception>(() => list.AddColumn(new ListColumnBase { StaticName = "name", Title = "Name", Type = SQLColumnType.String }));
            Assert.Equal("<ArrayOfListColumnBase><ListColumnBase>", list.Columns);
        }

        [Fact]
        public void SQLinqWhereUsesColumnAttributesAndParameters()
        {
            string name = "Home";
            // Both values become parameters named with the prefix "sqlinq_", numbered from 1.
            // ItemName comes out as [Item], and Contains becomes LIKE with the value wrapped in %.
            var result = new SQLinq.SQLinq<MainMenuData>().Where(x => x.ItemName == name && x.ItemUrl.Contains("abo")).ToSQL(0, "sqlinq_");

            Assert.Equal("*", result.Select.Single());
            Assert.Equal("([Item] = @sqlinq_1 AND [ItemUrl] LIKE @sqlinq_2)", result.Where);
            // The parameters are sorted by key so the comparison does not depend on the
            // dictionary's order.
            Assert.Equal(new object[] { "Home", "%abo%" }, result.Parameters.OrderBy(x => x.Key).Select(x => x.Value).ToArray());
        }
    }
}

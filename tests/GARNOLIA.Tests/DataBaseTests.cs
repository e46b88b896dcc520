/*
 * Tests the GARNOLIA.DataBase layer against a SQL Server database whose connection string comes
 * from GARNOLIA_TEST_SQL; ApiTests reuses the same string. Each test builds its own library
 * through NewLibrary, with a GUID-based name, so tests don't share tables. Every test then works
 * through the library's Lists and AllData members. The areas covered are lists and typed columns,
 * raw rows with paging, deletion and expiry, nested folders, typed items queried through SQLinq,
 * and the exceptions that reach the caller.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>The database layer against the SQL Server stand-in (test.sh gives it in GARNOLIA_TEST_SQL).</summary>
    public class DataBaseTests
    {
        /// <summary>
        /// Read once, when the class is first used; null if the variable is unset.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("GARNOLIA_TEST_SQL");

        /// <summary>A library of its own (its own two tables), created twice to show the checks are repeatable.</summary>
        private static SimpleDataAdapter NewLibrary()
        {
            // "Test" plus 32 hex digits gives each library a name that no other test or run uses.
            string name = "Test" + Guid.NewGuid().ToString("N");
            new SimpleDataAdapter(ConnectionString, name, true);
            // The second construction, on tables the first one already set up, must also succeed,
            // and it is the adapter returned.
            return new SimpleDataAdapter(ConnectionString, name, true);
        }

        private static ListData AddList(SimpleDataAdapter db, params SQLColumnType[] types)
        {
            // Every list is titled "Tom & Jerry" with the static name "books", so the ampersand
            // checks that titles come back unescaped.
            db.Lists.AddList(new ListData { Title = "Tom & Jerry", StaticName = "books" });
            var list = db.Lists.GetList("books");
            for (int i = 0; i < types.Length; i++)
            {
                // Columns are named c0, c1 and so on, in the order of the types given.
                list.AddColumn(new ListColumnBase { StaticName = "c" + i, Title = "Column " + i, Type = types[i], ShowInView = true });
            }
            // The list is read again so the returned object includes the added columns.
            return db.Lists.GetList("books");
        }

        [Fact]
        public void ListsAndColumnsRoundTrip()
        {
            var db = NewLibrary();
            var all = new[] { SQLColumnType.String, SQLColumnType.Text, SQLColumnType.Int, SQLColumnType.Float, SQLColumnType.Bool, SQLColumnType.DateTime };
            var list = AddList(db, all);

            Assert.Equal("Tom & Jerry", list.Title);
            Assert.Equal(all, list.GetColumnsData().Select(x => x.Type).ToArray());
            // Each column maps to an AllData column named after its SQL type plus a per-type
            // index. With one column of each type, every index is 0.
            Assert.Equal(new[] { "nvarchar255_0", "nvarcharMAX_0", "int_0", "float_0", "bit_0", "datetime_0" }, list.GetColumnsData().Select(x => x.AllDataColumnName).ToArray());

            list.UpdateColumn(new ListColumnBase { StaticName = "c0", Title = "Name", ShowInView = false });
            list.DeleteColumn("c5");
            // The list is reread by Id so the column update and delete are seen.
            list = db.Lists.GetListById(list.Id);
            Assert.Equal("Name", list.GetColumn("c0").Title);
            Assert.False(list.ContainsColumn("c5"));
            Assert.Equal("Tom & Jerry", list.Title);

            list.Title = "Renamed";
            db.Lists.UpdateList(list);
            Assert.Equal("Renamed", db.Lists.GetList("books").Title);
            var lists = db.Lists.GetAllLists();
            // Breaking out of a foreach and then enumerating again through Cast checks that the
            // collection can be walked more than once.
            foreach (ListData first in lists)
            {
                break;
            }
            Assert.Single(lists.Cast<ListData>());

            // A deleted list is no longer found by name but is kept among the deleted lists until
            // restored. ClearList on a deleted list removes it for good.
            db.Lists.DeleteList(list.Id);
            Assert.Null(db.Lists.GetList("books"));
            Assert.Equal(list.Id, db.Lists.GetAllDeletedLists()[0].Id);
            db.Lists.RestoreList(list.Id);
            Assert.Equal("Renamed", db.Lists.GetList("books").Title);
            db.Lists.DeleteList(list.Id);
            db.Lists.ClearList(list.Id);
            Assert.Equal(0, db.Lists.GetAllDeletedLists().Count);
        }

        [Fact]
        public void ItemsRoundTripWithPagingDeletingAndExpiry()
        {
            var db = NewLibrary();
            var list = AddList(db, SQLColumnType.String, SQLColumnType.Int, SQLColumnType.Bool, SQLColumnType.DateTime);
            var date = new DateTime(2025, 12, 18, 10, 46, 0);

            var first = ListValues.GetRow();
            // The apostrophe and ampersand check that text passes through to SQL and back
            // unchanged.
            first["c0"].Value = "O'Neil & Co";
            first["c1"].Value = 5;
            first["c2"].Value = true;
            first["c3"].Value = date;
            long id = db.AllData.AddListItem(first, list);

            var more = new ListValues();
            for (int i = 0; i < 11; i++)
            {
                more.AddNewRow()["c0"].Value = "item " + i;
            }
            // A batch insert returns -1 rather than an Id.
            Assert.Equal(-1, db.AllData.AddListItems(more, list));

            var item = db.AllData.GetListItem(list, id);
            Assert.Equal("O'Neil & Co", item["c0"].Value);
            Assert.Equal(5, item["c1"].Value);
            Assert.Equal(true, item["c2"].Value);
            Assert.Equal(date, item["c3"].Value);

            // Ordered by Id, the rows are O'Neil first, then item 0 to item 10. PageIndex counts
            // from 1, so page 2 of size 5 is rows 6 to 10, which are item 4 to item 8.
            var page = new GetListItemsData { PageIndex = 2, ItemsInPage = 5 };
            page.QueryOrder.Add(new SQLQueryOrderByItem("Id"));
            Assert.Equal(new[] { "item 4", "item 5", "item 6", "item 7", "item 8" }, db.AllData.GetListItems(list, page).Rows.Select(x => x["c0"].Value).ToArray());
            // GetListItems writes the unpaged total, 12, back into the query object.
            Assert.Equal(12, page.TotalItemsCount);

            var where = new GetListItemsData();
            where.AddQueryWhereConditionAnd(new SQLQueryWhereItem("c1", 5, SQLColumnType.Int));
            // Only the first row has c1 equal to 5.
            Assert.Equal(id, db.AllData.GetListItems(list, where).Rows.Single()["Id"].Value);

            item["c0"].Value = "Changed";
            db.AllData.UpdateListItem(item, list);
            Assert.Equal("Changed", db.AllData.GetListItem(list, id)["c0"].Value);

            db.AllData.DeleteItem(id);
            Assert.Equal(11, db.AllData.GetListItems(list).Rows.Count);
            Assert.Equal(id, db.AllData.GetDeletedItems(list).DeletedItems.Rows.Single()["Id"].Value);
            db.AllData.RestoreListItem(id);
            Assert.Equal(12, db.AllData.GetListItems(list).Rows.Count);

            // The count runs down from 12: clearing this row leaves 11, clearing the next two
            // leaves 9, and the last delete leaves 8 live rows.
            db.AllData.DeleteItems(new[] { id });
            db.AllData.ClearDeletedItem(id);
            Assert.Empty(db.AllData.GetDeletedItems(list).DeletedItems.Rows);
            db.AllData.DeleteItems(db.AllData.GetListItems(list).Rows.Take(2).Select(x => (long)x["Id"].Value).ToArray());
            db.AllData.ClearDeletedItems(list);
            Assert.Empty(db.AllData.GetDeletedItems(list).DeletedItems.Rows);

            db.AllData.DeleteItems(db.AllData.GetListItems(list).Rows.Take(1).Select(x => (long)x["Id"].Value).ToArray());
            // A ten-day limit keeps the item deleted moments ago. A negative limit moves the
            // cutoff past now, so every deleted item is purged.
            db.AllData.CheckAllDataItems(TimeSpan.FromDays(10));
            Assert.Single(db.AllData.GetDeletedItems(list).DeletedItems.Rows);
            db.AllData.CheckAllDataItems(TimeSpan.FromSeconds(-5));
            Assert.Empty(db.AllData.GetDeletedItems(list).DeletedItems.Rows);
            Assert.Equal(8, db.AllData.GetListItems(list).Rows.Count);
        }

        [Fact]
        public void FoldersNestAndDeleteRecursively()
        {
            var db = NewLibrary();
            var list = AddList(db, SQLColumnType.String);
            // AllDataFolderInfo takes a folder name and its parent path, and nested paths are
            // joined with '/'.
            db.AllData.AddFolder(list, new AllDataFolderInfo("a", ""));
            db.AllData.AddFolder(list, new AllDataFolderInfo("b", "a"));
            var inside = ListValues.GetRow();
            inside["c0"].Value = "deep";
            // An item is placed in a folder by setting its Folder column to the folder's path.
            inside["Folder"].Value = "a/b";
            db.AllData.AddListItem(inside, list);

            Assert.True(db.AllData.ContainsFolder(list, "a/b"));
            Assert.Equal("b", db.AllData.GetFoldersInFolder(list, "a").Rows.Single()["FolderName"].Value);
            // Adding a folder under a parent that doesn't exist throws.
            Assert.Throws<Exception>(() => db.AllData.AddFolder(list, new AllDataFolderInfo("x", "missing")));

            // Renaming "a" to "z" rewrites the paths of its subfolders and of the items in them.
            db.AllData.UpdateFolder(list, new AllDataFolderInfo("a"), "z");
            Assert.True(db.AllData.ContainsFolder(list, "z/b"));
            Assert.Equal("z/b", db.AllData.GetListItems(list).Rows.Single()["Folder"].Value);

            // Deleting a folder also removes its subfolders and the items they hold.
            db.AllData.DeleteFolder(list, "z");
            Assert.False(db.AllData.ContainsFolder(list, "z"));
            Assert.False(db.AllData.ContainsFolder(list, "z/b"));
            Assert.Empty(db.AllData.GetListItems(list).Rows);
        }

        [Fact]
        public void TypedItemsGoThroughSQLinqWithParameters()
        {
            var db = NewLibrary();
            // CheckList<MainMenuData> sets up the list for that type before typed items are added
            // through AddItem.
            db.Lists.CheckList<MainMenuData>();
            for (int i = 0; i < 11; i++)
            {
                db.AllData.AddItem(new MainMenuData { ItemName = "Item " + i, ItemUrl = "/p" + i, ParentItem = -1, Order = i });
            }
            long id = db.AllData.AddItem(new MainMenuData { ItemName = "News & more", ItemUrl = "/news", ParentItem = 3, Order = 20 });

            var items = db.AllData.GetItems(new SQLinq.SQLinq<MainMenuData>());
            foreach (MainMenuData first in items)
            {
                break;
            }
            Assert.Equal(12, items.Cast<MainMenuData>().Count());
            string name = "news & MORE";
            // The lookup finds "News & more" even though the case differs, with the ampersand
            // taken from a captured local variable.
            var found = db.AllData.GetItems(new SQLinq.SQLinq<MainMenuData>().Where(x => x.ItemName == name && x.ItemUrl.Contains("new"))).Items.Single();
            Assert.Equal(id, found.Id);
            Assert.Equal(3f, found.ParentItem);
            Assert.True(db.AllData.Contains(new SQLinq.SQLinq<MainMenuData>().Where(x => x.Id == id)));

            found.ItemUrl = "/all-news";
            db.AllData.UpdateItem(found);
            Assert.Equal("/all-news", db.AllData.GetItems(new SQLinq.SQLinq<MainMenuData>().Where(x => x.Id == id))[0].ItemUrl);

            db.AllData.DeleteItem(id);
            Assert.False(db.AllData.Contains(new SQLinq.SQLinq<MainMenuData>().Where(x => x.Id == id)));
        }

        [Fact]
        public void ErrorsComeBackToTheCaller()
        {
            var db = NewLibrary();
            Assert.Null(db.Lists.GetList("nothing"));
            // An unknown list name gives null from GetList but a NullReferenceException from
            // GetListItems. Raw SQL on a missing table surfaces as a SqlException of exactly that
            // type.
            Assert.Throws<NullReferenceException>(() => db.AllData.GetListItems("nothing"));
            Assert.Throws<SqlException>(() => db.AllData.GetData("SELECT [Nothing] FROM [NoTable];"));
        }
    }
}

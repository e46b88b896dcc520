/*
 * Drives the admin pages for lists, list columns, list items, web-part code and document libraries
 * over HTTP, and checks the redirects and HTML each request returns. Every test logs in, makes a
 * list or library with a fresh name through Create, then works on it through add, edit, view and
 * delete posts, reading ids back out of the listing pages with regular expressions. The tests
 * share the installed site through the "Site" collection, and every name comes from NewName, so
 * earlier runs cannot collide with them.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>J10-J15: lists, their columns and items, web-part code, document libraries and their files.</summary>
    [Collection("Site")]
    public class ListJobTests
    {
        /// <summary>
        /// Taking the collection fixture makes xUnit set up the installed site before any test here
        /// runs. Nothing is kept from it, because the tests reach the site only through SiteClient.
        /// </summary>
        public ListJobTests(InstalledSite site)
        {
        }

        private static string NewName()
        {
            // The result is "t" followed by 32 hex digits. It starts with a letter and is unique
            // for each call, so each test can work on its own list or library.
            return "t" + Guid.NewGuid().ToString("N");
        }

        /// <summary>Creates a list (or library) through its add page and returns its id from the index page.</summary>
        private static string Create(SiteClient client, string addUrl, string indexUrl, string title)
        {
            // A good add redirects to the index page. Checking that Location first makes sure the
            // title was accepted before the listing is scraped.
            Assert.Equal(indexUrl, client.Post(addUrl, "Title", title).Location);
            // Group 2 holds the id from the edit link in the same row as the title link, and the
            // optional group 1 skips one extra cell between them. For example, ">tab</a></td>
            // <td><a href=\"/_admin/editlist/12\"" gives "12". The title goes into the pattern
            // unescaped, which is fine here because NewName produces only letters and digits.
            return Regex.Match(client.Get(indexUrl).Html, ">" + title + "</a></td>\\s*(<td>.*</td>\\s*)?<td><a href=\"/_admin/edit\\w+/(\\d+)\"").Groups[2].Value;
        }

        private static string ItemId(Page page, string list)
        {
            // This returns the id from the first viewitem link for this list on the page, so it is
            // only reliable when the page shows a single item.
            return Regex.Match(page.Html, "viewitem/" + list + "/(\\d+)").Groups[1].Value;
        }

        [Fact]
        public void J10_ListIsCreatedRenamedAndDeleted()
        {
            var client = SiteClient.LoggedIn();
            string name = NewName();
            string id = Create(client, "/_admin/addlist", "/_admin/lists", name);

            Assert.Equal(name, client.Get("/_admin/editlist/" + id).Field("Title"));
            // The rename posts the id together with the new title, and success is shown by a
            // redirect back to the index.
            Assert.Equal("/_admin/lists", client.Post("/_admin/editlist/" + id, "Id", id, "Title", name + "x").Location);
            Assert.Contains(">" + name + "x</a>", client.Get("/_admin/lists").Html);

            // The delete controller is posted directly with an empty dataBaseName, and it
            // redirects to the lists index.
            Assert.Equal("/_admin/lists", client.Post("/AdminLists/DeleteList", "dataBaseName", "", "id", id).Location);
            Assert.DoesNotContain(name, client.Get("/_admin/lists").Html);
        }

        [Fact]
        public void J11_ColumnsOfEachTypeAreAddedEditedAndDeleted()
        {
            var client = SiteClient.LoggedIn();
            string list = NewName();
            Create(client, "/_admin/addlist", "/_admin/lists", list);
            string columnsUrl = "/_admin/list/" + list + "/columns";
            string[] types = { "String", "Text", "Int", "Float", "Bool", "DateTime" };
            foreach (var type in types)
            {
                // Posting ShowInView as both "true" and "false" copies what a browser sends for a
                // checked checkbox followed by its hidden field. The columns page then shows each
                // column as shown in the view.
                Assert.Equal(columnsUrl, client.Post("/_admin/list/" + list + "/addcolumn", "Title", "c" + type, "Type", type, "ShowInView", "true", "ShowInView", "false").Location);
            }
            // An unknown type is refused, and the add page is rendered again with the error
            // instead of redirecting.
            Assert.Contains("Column type invalid", client.Post("/_admin/list/" + list + "/addcolumn", "Title", "x", "Type", "Foo", "ShowInView", "false").Html);
            var columns = client.Get(columnsUrl).Html;
            foreach (var type in types)
            {
                // Each row must show the title link, the static name (equal to the title at
                // creation), the type, and the shown-in-view flag.
                Assert.Matches("c" + type + "</a></td>\\s*<td>c" + type + "</td>\\s*<td>" + type + "</td>\\s*<td>да</td>", columns);
            }

            var edit = client.Get("/_admin/list/" + list + "/editcolumn/cInt");
            // StaticName and Type are read back from the edit form and posted unchanged, so only
            // the title and the view flag change.
            Assert.Equal(columnsUrl, client.Post("/_admin/list/" + list + "/editcolumn/cInt",
                "StaticName", edit.Field("StaticName"), "Type", edit.Field("Type"), "Title", "Число & цифра", "ShowInView", "false").Location);
            // The listing HTML-encodes the "&" in the new title, and the view flag now reads as
            // not shown.
            Assert.Matches("Число &amp; цифра</a></td>\\s*<td>cInt</td>\\s*<td>Int</td>\\s*<td>нет</td>", client.Get(columnsUrl).Html);
            // The edit form gives back the title exactly as it was posted, so the encoding does
            // not pile up across edits.
            Assert.Equal("Число & цифра", client.Get("/_admin/list/" + list + "/editcolumn/cInt").Field("Title"));

            Assert.Equal(columnsUrl, client.Post("/AdminListColumns/DeleteColumn", "dataBaseName", "", "listStaticName", list, "columnName", "cFloat").Location);
            Assert.DoesNotContain("cFloat", client.Get(columnsUrl).Html);
        }

        [Fact]
        public void J12_ItemsAreAddedListedByPageAndFolderViewedEditedAndDeleted()
        {
            var client = SiteClient.LoggedIn();
            string list = NewName();
            Create(client, "/_admin/addlist", "/_admin/lists", list);
            foreach (var type in new[] { "String", "Int", "Bool", "DateTime" })
            {
                client.Post("/_admin/list/" + list + "/addcolumn", "Title", "c" + type, "Type", type, "ShowInView", "true", "ShowInView", "false");
            }
            string itemsUrl = "/_admin/list/allitems/" + list;
            string addUrl = "/_admin/list/additem/" + list;

            // "abc" is not an Int and "32.13.2020" is not a date, so the item is refused with one
            // message for each value. The apostrophes in those messages appear HTML-encoded.
            var refused = client.Post(addUrl, "cString", "bad", "cInt", "abc", "cBool", "false", "cDateTime", "32.13.2020");
            Assert.Contains("Значение &#39;abc&#39; введено не верно.", refused.Html);
            Assert.Contains("Значение &#39;32.13.2020&#39; введено не верно.", refused.Html);
            // A valid item redirects to the all-items page.
            Assert.Equal(itemsUrl, client.Post(addUrl, "cString", "first", "cInt", "5", "cBool", "false", "cDateTime", "2020-05-04").Location);
            for (int i = 0; i < 30; i++)
            {
                // Empty Int and DateTime values are accepted. Together with "first", this gives 31
                // items.
                client.Post(addUrl, "cString", "row" + i, "cInt", "", "cBool", "false", "cDateTime", "");
            }
            var firstPage = client.Get(itemsUrl).Html;
            Assert.Contains("<td>first</td>", firstPage);
            // The 31st item, row29, is not on the first page but does appear on page 2.
            Assert.DoesNotContain("<td>row29</td>", firstPage);
            Assert.Contains("<td>row29</td>", client.Get(itemsUrl + "?page=2").Html);

            // The source is escaped so that its slashes stay inside a single query value.
            string source = Uri.EscapeDataString(itemsUrl);
            // The new folder is created at the root of the list, and the request redirects back to
            // the source.
            Assert.Equal(itemsUrl, client.Post("/_admin/newfolder?listStaticName=" + list + "&rootFolder=&dataBaseName=UserDataLibrary&source=" + source, "folderName", "Sub").Location);
            string folderUrl = itemsUrl + "?rootFolder=Sub";
            // A refused add inside the folder keeps a back link to the folder, not to the root.
            Assert.Contains("href=\"" + folderUrl + "\">Назад</a>", client.Post(addUrl + "?rootFolder=Sub", "cString", "inner", "cInt", "abc", "cBool", "false").Html);
            // cInt can be left out entirely. cBool repeats the checked-checkbox pair, so the item
            // is stored as True, and the add redirects into the folder.
            Assert.Equal(folderUrl, client.Post(addUrl + "?rootFolder=Sub", "cString", "inner", "cBool", "true", "cBool", "false").Location);
            // At the root the folder is listed by its name in square brackets.
            Assert.Contains(">[Sub]</a>", client.Get(itemsUrl).Html);
            var folder = client.Get(folderUrl);
            Assert.Contains("<td>inner</td>", folder.Html);
            string innerId = ItemId(folder, list);

            var view = client.Get("/_admin/list/viewitem/" + list + "/" + innerId).Html;
            Assert.Matches("<dt>cBool</dt>\\s*<dd>True</dd>", view);
            Assert.Equal("inner", client.Get("/_admin/list/edititem/" + list + "/" + innerId).Field("cString"));
            // "1.5" is refused for an Int column, and the edit page keeps the folder's back link.
            var refusedEdit = client.Post("/_admin/list/edititem/" + list + "/" + innerId, "Id", innerId, "Folder", "Sub", "cInt", "1.5").Html;
            Assert.Contains("введено не верно", refusedEdit);
            Assert.Contains("href=\"" + folderUrl + "\">Назад</a>", refusedEdit);
            Assert.Equal(folderUrl, client.Post("/_admin/list/edititem/" + list + "/" + innerId,
                "Id", innerId, "Folder", "Sub", "cString", "changed", "cInt", "7", "cBool", "false").Location);
            view = client.Get("/_admin/list/viewitem/" + list + "/" + innerId).Html;
            Assert.Matches("<dt>cString</dt>\\s*<dd>changed</dd>", view);
            Assert.Matches("<dt>cBool</dt>\\s*<dd>False</dd>", view);

            // Passing rootFolder sends the redirect back to the folder the item was in.
            Assert.Equal(folderUrl, client.Post("/AdminListItems/DeleteItem", "dataBaseName", "", "listStaticName", list, "id", innerId, "rootFolder", "Sub").Location);
            Assert.DoesNotContain("changed", client.Get(folderUrl).Html);
            // Deleting a folder redirects to the source posted with it.
            Assert.Equal(itemsUrl, client.Post("/Folders/DeleteFolder", "dataBaseName", "UserDataLibrary", "listStaticName", list, "rootFolder", "", "folderName", "Sub", "source", itemsUrl).Location);
            Assert.DoesNotContain("[Sub]", client.Get(itemsUrl).Html);
        }

        [Fact]
        public void J13_WebPartCodeIsShownForAListAndALibrary()
        {
            var client = SiteClient.LoggedIn();
            string list = NewName();
            Create(client, "/_admin/addlist", "/_admin/lists", list);
            client.Post("/_admin/list/" + list + "/addcolumn", "Title", "Заголовок", "Type", "String", "ShowInView", "false");

            var listCode = client.Get("/_admin/listcode/lists/" + list).Html;
            Assert.Contains("Последние элементы", listCode);
            // The web-part code is shown as HTML-encoded markup, so the quotes and tags are
            // matched in their encoded form.
            Assert.Contains("cmswebpart=&quot;add&quot;", listCode);
            Assert.Contains("&lt;th&gt;Заголовок&lt;/th&gt;", listCode);

            // SiteDocuments is a library of the installed site, so no library has to be created
            // for this check.
            var libraryCode = client.Get("/_admin/listcode/datalibraries/SiteDocuments").Html;
            Assert.Contains("Постраничный вывод", libraryCode);
            Assert.Contains("cmswebpart=&quot;upload&quot;", libraryCode);
        }

        [Fact]
        public void J14_LibraryIsCreatedRenamedAndDeleted()
        {
            var client = SiteClient.LoggedIn();
            string name = NewName();
            string id = Create(client, "/_admin/adddocument", "/_admin/documents", name);

            Assert.Equal(name, client.Get("/_admin/editdocument/" + id).Field("Title"));
            Assert.Equal("/_admin/documents", client.Post("/_admin/editdocument/" + id, "Id", id, "Title", name + "x").Location);
            Assert.Contains(">" + name + "x</a>", client.Get("/_admin/documents").Html);

            // Deleting a library redirects to the documents index, just as deleting a list does.
            Assert.Equal("/_admin/documents", client.Post("/AdminDocumentLibraries/DeleteList", "dataBaseName", "", "id", id).Location);
            Assert.DoesNotContain(name, client.Get("/_admin/documents").Html);
            // Passing dataBaseName in the query switches the index to the system library set.
            Assert.Contains("allitems/SystemDocuments?dataBaseName=SystemDocumentLibrary", client.Get("/_admin/documents?dataBaseName=SystemDocumentLibrary").Html);
        }

        [Fact]
        public void J15_FileIsUploadedEditedAndDeleted()
        {
            var client = SiteClient.LoggedIn();
            string library = NewName();
            Create(client, "/_admin/adddocument", "/_admin/documents", library);
            string filesUrl = "/_admin/files/allitems/" + library;
            string addUrl = "/_admin/files/additem/" + library;
            var content = Encoding.UTF8.GetBytes("hello");

            // A name containing "#" is refused with an error page rather than a redirect.
            Assert.Contains("Недопустимое имя файла", client.PostFile(addUrl, "bad#name.txt", content, "replaceFile", "false").Html);
            Assert.Equal(filesUrl, client.PostFile(addUrl, "hello.txt", content, "replaceFile", "false").Location);
            // With replaceFile set to "false", uploading the same name a second time is refused.
            Assert.Contains("Файл уже загружен", client.PostFile(addUrl, "hello.txt", content, "replaceFile", "false").Html);
            var files = client.Get(filesUrl).Html;
            // The public /Files/ link for the file is taken from the listing, and fetching it must
            // return the uploaded bytes as text.
            string fileUrl = Regex.Match(files, "<a href=\"(/Files/[^\"]+/hello.txt)\"").Groups[1].Value;
            Assert.Equal("hello", client.Get(fileUrl).Html);
            string id = Regex.Match(files, "/_admin/files/edititem/" + library + "/(\\d+)").Groups[1].Value;

            string editUrl = "/_admin/files/edititem/" + library + "/" + id;
            Assert.Equal("hello.txt", client.Get(editUrl).Field("Name"));
            // The edit posts the root folder, the unchanged name and a description, and the
            // description then appears in the listing.
            Assert.Equal(filesUrl, client.Post(editUrl, "Folder", "", "Name", "hello.txt", "Description", "Описание файла").Location);
            Assert.Contains("<td>Описание файла</td>", client.Get(filesUrl).Html);

            // An empty rootFolder deletes the file from the library root, and the request
            // redirects to the files listing.
            Assert.Equal(filesUrl, client.Post("/AdminFilesItems/DeleteItem", "dataBaseName", "", "listStaticName", library, "id", id, "rootFolder", "").Location);
            Assert.DoesNotContain("hello.txt", client.Get(filesUrl).Html);
        }
    }
}

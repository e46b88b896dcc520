/*
 * Drives the running site over HTTP, the way a visitor would. An admin client creates lists,
 * document libraries and pages through admin form posts, each named with a fresh GUID so that
 * tests sharing the "Site" collection and its single installed site never collide. Fresh anonymous
 * clients then fetch the public pages and assert on the HTML and on redirect locations.
 * SubmitWebPart reads a page's form action and web-part id and passes them to a post delegate
 * supplied by the caller, so the same code serves both url-encoded and multipart submits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>J23-J27: the public site (pages with web parts, add and upload web parts, search, error pages).</summary>
    [Collection("Site")]
    public class PublicSiteTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so every test logs in once here. LoggedIn
        /// asserts the redirect to /_admin, so a failed login fails the test before its body runs.
        /// </summary>
        private readonly SiteClient _Admin = SiteClient.LoggedIn();

        [Fact]
        public void PageShowsItsListWebPartInsideTheMasterPageAndPagesThroughIt()
        {
            Assert.Contains("<title>Главная</title>", new SiteClient().Get("/").Html);

            var list = NewList(new ListColumnBase { Title = "Name", StaticName = "Name", Type = SQLColumnType.String, ShowInView = true });
            // Twelve items are enough to fill a second page. The assertions only bound the page
            // size: Item11 is absent from page 1 and Item1 is absent from page 2. Matching the
            // whole "<td>Item1</td>" keeps Item11 and Item12 from matching Item1.
            for (int i = 1; i <= 12; i++)
            {
                _Admin.Post("/_admin/list/additem/" + list.StaticName, "Name", "Item" + i);
            }
            var url = NewPage(ListDataWebPartExamples.GetExampleListItems("", list, false));

            var visitor = new SiteClient();
            var first = visitor.Get(url).Html;
            Assert.Contains("<td>Item1</td>", first);
            Assert.DoesNotContain("<td>Item11</td>", first);
            Assert.Contains("GoToPage(2, this);", first);
            Assert.Contains("function GoToPage(pageIndex, element)", first);

            // The web part's id comes from its cmswebpartid attribute. The query parameter
            // pagefor_<id> then selects the page for that one web part.
            var webPartId = Regex.Match(first, "cmswebpartid=\"([^\"]+)\"").Groups[1].Value;
            var second = visitor.Get(url + "?pagefor_" + webPartId + "=2").Html;
            Assert.Contains("<td>Item11</td>", second);
            Assert.DoesNotContain("<td>Item1</td>", second);
        }

        [Fact]
        public void AddWebPartAddsAnItemAndShowsItsErrorForAWrongValue()
        {
            var list = NewList(
                new ListColumnBase { Title = "Name", StaticName = "Name", Type = SQLColumnType.String, ShowInView = true },
                new ListColumnBase { Title = "Num", StaticName = "Num", Type = SQLColumnType.Int, ShowInView = true });
            // The page holds the add form followed by the full item list, so one GET afterwards
            // shows both the message and whether a row was added.
            var url = NewPage(ListDataWebPartExamples.GetExampleAddItem("", list) + ListDataWebPartExamples.GetExampleListAllItems("", list, false));
            var visitor = new SiteClient();

            // The submit answers with a redirect back to the page URL, and the message only
            // appears on the next GET. The bad Num value ("abc") rejects the whole item, so the
            // "Wrong" row must not appear.
            Assert.Equal(url, SubmitWebPart(visitor, url, (action, fields) => visitor.Post(action, Concat(fields, "Name", "Wrong", "Num", "abc"))).Location);
            var afterError = visitor.Get(url).Html;
            Assert.Contains("Значение 'abc' введено не верно.", afterError);
            Assert.DoesNotContain("<td>Wrong</td>", afterError);

            // A valid number goes through the same redirect, and the new row then shows in the
            // list on the same page.
            Assert.Equal(url, SubmitWebPart(visitor, url, (action, fields) => visitor.Post(action, Concat(fields, "Name", "Added", "Num", "7"))).Location);
            var afterAdd = visitor.Get(url).Html;
            Assert.Contains("Элемент успешно добавлен.", afterAdd);
            Assert.Contains("<td>Added</td>", afterAdd);
        }

        [Fact]
        public void UploadWebPartStoresTheFileInItsLibrary()
        {
            var library = "D" + Guid.NewGuid().ToString("N");
            Assert.Equal("/_admin/documents", _Admin.Post("/_admin/adddocument", "Title", library).Location);
            // Only the library's StaticName and Title are set locally. They are all that this
            // example is given here.
            var url = NewPage(ListDataWebPartExamples.GetExampleUploadFile("", new ListData { StaticName = library, Title = library }));
            var visitor = new SiteClient();

            var content = Encoding.UTF8.GetBytes("uploaded " + library);
            // The file goes in the form field "uploadFile", with replaceFile=false, alongside the
            // antispam and web-part id fields.
            Assert.Equal(url, SubmitWebPart(visitor, url, (action, fields) => visitor.PostFileIn("uploadFile", action, "note.txt", content, Concat(fields, "replaceFile", "false"))).Location);
            Assert.Contains("Файл загружен.", visitor.Get(url).Html);
            // Html holds the raw response body, so the stored file's whole text is compared with
            // what was uploaded.
            Assert.Equal("uploaded " + library, visitor.Get("/Files/UserDocumentLibrary/" + library + "/note.txt").Html);

            // The same name is uploaded again with replaceFile=false. The response itself is not
            // checked; only the message on the next GET is.
            SubmitWebPart(visitor, url, (action, fields) => visitor.PostFileIn("uploadFile", action, "note.txt", content, Concat(fields, "replaceFile", "false")));
            Assert.Contains("Файл уже загружен", visitor.Get(url).Html);
        }

        [Fact]
        public void SearchFindsPagesByWordsOfTheirTitleAndContent()
        {
            // Two separate random words let the title match and the content match be checked
            // independently. They also keep other pages from matching.
            var titleWord = "t" + Guid.NewGuid().ToString("N");
            var contentWord = "c" + Guid.NewGuid().ToString("N");
            var url = NewPage("<p>Текст " + contentWord + "</p>", "Страница " + titleWord);

            var byTitle = new SiteClient().Get("/search?searchText=" + titleWord).Html;
            Assert.Contains("<a href=\"" + url + "\">Страница " + titleWord + "</a>", byTitle);
            var byContent = new SiteClient().Get("/search?searchText=" + contentWord).Html;
            Assert.Contains("<a href=\"" + url + "\">", byContent);
            Assert.Contains("Текст " + contentWord, byContent);
            // Appending "x" makes a word no page contains. A query of only spaces ("%20%20") must
            // give the same empty result.
            Assert.Contains("Ничего не найдено.", new SiteClient().Get("/search?searchText=" + titleWord + "x").Html);
            Assert.Contains("Ничего не найдено.", new SiteClient().Get("/search?searchText=%20%20").Html);
        }

        [Fact]
        public void UnknownUrlShowsNotFoundAndErrorShowsTheErrorPage()
        {
            var visitor = new SiteClient();
            // The client does not follow redirects, so the unknown URL's answer is checked as a
            // redirect to /pagenotfound, and that page is then fetched.
            var unknown = visitor.Get("/nosuchpage" + Guid.NewGuid().ToString("N"));
            Assert.Equal("/pagenotfound", unknown.Location);
            Assert.Contains("Страница не найдена", visitor.Get(unknown.Location).Html);
            Assert.Contains("Ошибка 500", visitor.Get("/error?errorId=500").Html);
        }

        /// <summary>A user list with these columns, made through the admin pages; its web-part code is built from the returned data.</summary>
        private ListData NewList(params ListColumnBase[] columns)
        {
            // The "L" prefix plus a GUID gives each test its own list, and the admin redirect to
            // /_admin/lists confirms the add.
            var name = "L" + Guid.NewGuid().ToString("N");
            Assert.Equal("/_admin/lists", _Admin.Post("/_admin/addlist", "Title", name).Location);
            foreach (var column in columns)
            {
                // ShowInView is always posted as "true", whatever the column object says. The
                // response is not asserted.
                _Admin.Post("/_admin/list/" + name + "/addcolumn", "Title", column.Title, "Type", column.Type.ToString(), "ShowInView", "true");
            }
            using (var xml = new MemoryStream())
            {
                // XmlSerializer writes the columns in the same List<ListColumnBase> form that
                // ListData.Columns holds, so the examples can read them without asking the server.
                new XmlSerializer(typeof(List<ListColumnBase>)).Serialize(xml, new List<ListColumnBase>(columns));
                return new ListData { StaticName = name, Title = name, Columns = Encoding.UTF8.GetString(xml.ToArray()) };
            }
        }

        /// <summary>A new page with this main content; returns its URL.</summary>
        private string NewPage(string mainContent, string title = null)
        {
            // For example, the URL "/pabc/" gets the default title "pabc", which is the URL with
            // its slashes trimmed.
            var url = "/p" + Guid.NewGuid().ToString("N") + "/";
            var added = _Admin.Post("/_admin/addpage", "Title", title ?? url.Trim('/'), "URL", url, "MainContent", mainContent);
            // A successful add redirects to that page's edit screen, whose path varies, so only
            // its prefix is checked.
            Assert.StartsWith("/_admin/editpage/", added.Location);
            return url;
        }

        /// <summary>Opens the page and posts its (only) web-part form with its antispam and web-part id fields.</summary>
        private static Page SubmitWebPart(SiteClient visitor, string url, Func<string, string[], Page> post)
        {
            var page = visitor.Get(url);
            // Only the first form on the page is used. Its action is HTML-decoded because entities
            // such as &amp; in the attribute must not reach the request.
            var action = WebUtility.HtmlDecode(Regex.Match(page.Html, "<form action=\"([^\"]+)\"").Groups[1].Value);
            var id = Regex.Match(page.Html, "name=\"webpartidfor_([^\"]+)\"").Groups[1].Value;
            // The result is a flat name/value array: the antispam field's current value read from
            // the page, then the web-part id. Callers append their own fields with Concat.
            return post(action, new[] { "antispamfor_" + id, page.Field("antispamfor_" + id), "webpartidfor_" + id, id });
        }

        private static string[] Concat(string[] first, params string[] second)
        {
            // Copies first and then second into a new array, leaving both inputs unchanged;
            // name/value pairing is kept because both inputs are flat pairs.
            var all = new List<string>(first);
            all.AddRange(second);
            return all.ToArray();
        }
    }
}

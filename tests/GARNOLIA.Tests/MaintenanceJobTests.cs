/*
 * Exercises the admin recycle cart, user management, access checks, SEO files, site patterns, the
 * log page and the configuration and links pages over HTTP as the sa account. Where the pages do
 * not expose ids, the tests read them from the site's SQL Server database through Ids, using the
 * connection string in GARNOLIA_SQL. The cart test runs one long sequence: it deletes items,
 * files, pages, lists and libraries, then restores or clears them one at a time, by group, and all
 * at once. Each later step depends on the state the earlier steps left behind. The user and
 * pattern tests also read outgoing mail files and unpack the downloaded pattern archive.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>J16-J22: the recycle cart, users, access control, SEO, site patterns, logs, configuration and links.</summary>
    [Collection("Site")]
    public class MaintenanceJobTests
    {
        /// <summary>
        /// The installed-site fixture is requested only so that the site is ready. The tests reach
        /// it through SiteClient and the database.
        /// </summary>
        public MaintenanceJobTests(InstalledSite site)
        {
        }

        private static string NewName(string prefix)
        {
            // The prefix is followed by 10 hex digits from a new Guid. For example, "user" gives a
            // 14-character name that is unique in practice.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>Ids the admin list pages would show (those views belong to other jobs): read from the site's database.</summary>
        private static List<long> Ids(string sql, object value)
        {
            var ids = new List<long>();
            // The connection string comes from the environment, so the tests need GARNOLIA_SQL to
            // point at the site's database.
            using (var connection = new SqlConnection(Environment.GetEnvironmentVariable("GARNOLIA_SQL")))
            using (var command = new SqlCommand(sql, connection))
            {
                // The query must refer to its single argument as @p.
                command.Parameters.AddWithValue("@p", value);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only the first column of each row is read, and it is converted to a long
                        // whatever numeric type it has.
                        ids.Add(Convert.ToInt64(reader[0]));
                    }
                }
            }
            return ids;
        }

        private static long AddPage(SiteClient sa, string name)
        {
            // The page's title, URL and static name are all set to the same name, so the page is
            // served at "/" + name.
            var added = sa.Post("/_admin/addpage", "Title", name, "URL", name, "StaticName", name);
            // A good add redirects to "/_admin/editpage/{id}". Removing that prefix leaves the id,
            // so "/_admin/editpage/42" gives 42.
            return long.Parse(added.Location.Substring("/_admin/editpage/".Length));
        }

        private static string Cart(SiteClient sa)
        {
            return sa.Get("/_admin/cart").Html;
        }

        [Fact]
        public void J16_CartRestoresAndClearsDeletedListsLibrariesItemsFilesAndPages()
        {
            var sa = SiteClient.LoggedIn();
            string list = NewName("cartlist"), library = NewName("cartlib"), page = NewName("cartpage");
            string item1 = NewName("item"), item2 = NewName("item"), file1 = NewName("f") + ".txt", file2 = NewName("f") + ".txt";

            sa.Post("/_admin/addlist", "Title", list);
            sa.Post("/_admin/list/" + list + "/addcolumn", "Title", "Name", "Type", "String", "ShowInView", "true");
            sa.Post("/_admin/list/additem/" + list, "Name", item1);
            sa.Post("/_admin/list/additem/" + list, "Name", item2);
            sa.Post("/_admin/adddocument", "Title", library);
            sa.PostFile("/_admin/files/additem/" + library, file1, Encoding.UTF8.GetBytes("one"), "replaceFile", "false");
            sa.PostFile("/_admin/files/additem/" + library, file2, Encoding.UTF8.GetBytes("two"), "replaceFile", "false");
            long pageId = AddPage(sa, page);
            // Single fails the test unless exactly one list has this static name.
            long listId = Ids("SELECT [Id] FROM [UserDataLibrary_Lists] WHERE [StaticName] = @p", list).Single();
            long libraryId = Ids("SELECT [Id] FROM [UserDocumentLibrary_Lists] WHERE [StaticName] = @p", library).Single();
            var itemIds = Ids("SELECT [Id] FROM [UserDataLibrary_AllData] WHERE [ListId] = @p", listId);
            var fileIds = Ids("SELECT [Id] FROM [UserDocumentLibrary_AllData] WHERE [ListId] = @p", libraryId);

            foreach (var id in itemIds)
            {
                // Each list item is deleted by the id read from the database, which sends it to
                // the cart.
                sa.Post("/AdminListItems/DeleteItem", "dataBaseName", "", "listStaticName", list, "id", id.ToString(), "rootFolder", "");
            }
            foreach (var id in fileIds)
            {
                sa.Post("/AdminFilesItems/DeleteItem", "dataBaseName", "", "listStaticName", library, "id", id.ToString(), "rootFolder", "");
            }
            // Deleting the page also sends it to the cart. The next line's extra page is needed
            // before the restore at the end of this section can serve it again.
            sa.Post("/AdminPages/DeletePage", "id", pageId.ToString(), "rootFolder", "");
            AddPage(sa, NewName("cartother")); // saving another page drops the deleted page's route
            var cart = Cart(sa);
            foreach (var text in new[] { item1, item2, file1, file2, page })
            {
                // The cart page must show all five deleted objects by name.
                Assert.Contains(text, cart);
            }

            // one by one
            Assert.Equal("/_admin/cart", sa.Post("/AdminCart/RestoreItem", "dataBaseName", "", "id", itemIds[0].ToString()).Location);
            // item2 is cleared for good, while item1 was restored in the step before.
            sa.Post("/AdminCart/ClearListItem", "dataBaseName", "", "id", itemIds[1].ToString());
            sa.Post("/AdminCart/RestoreDocument", "documentLibraryName", "", "id", fileIds[0].ToString());
            // Clearing a single document also needs its library's static name, unlike restoring
            // one.
            sa.Post("/AdminCart/ClearDocument", "documentLibraryName", "", "listStaticName", library, "id", fileIds[1].ToString());
            sa.Post("/AdminCart/RestorePage", "id", pageId.ToString());
            cart = Cart(sa);
            foreach (var text in new[] { item1, item2, file1, file2, page })
            {
                // Whether each object was restored or cleared, none of them is left in the cart.
                Assert.DoesNotContain(text, cart);
            }
            Assert.Contains(page, sa.Get("/_admin/pages").Html);
            // A new, logged-out client loads the restored page at its URL, which shows its route
            // is back.
            Assert.Contains("<title>" + page + "</title>", new SiteClient().Get("/" + page).Html);

            // by group
            sa.Post("/AdminListItems/DeleteItem", "dataBaseName", "", "listStaticName", list, "id", itemIds[0].ToString(), "rootFolder", "");
            sa.Post("/AdminFilesItems/DeleteItem", "dataBaseName", "", "listStaticName", library, "id", fileIds[0].ToString(), "rootFolder", "");
            sa.Post("/AdminPages/DeletePage", "id", pageId.ToString(), "rootFolder", "");
            // The file deleted a second time is back in the cart before the group clears run.
            Assert.Contains(file1, Cart(sa));
            // The group clears work per list, per library and for all pages, and each must remove
            // that group's entries.
            sa.Post("/AdminCart/ClearListItems", "dataBaseName", "", "listStaticName", list);
            sa.Post("/AdminCart/ClearDocumentsInDocumentLibrary", "documentLibraryName", "", "listStaticName", library);
            sa.Post("/AdminCart/ClearPages");
            cart = Cart(sa);
            Assert.DoesNotContain(item1, cart);
            Assert.DoesNotContain(file1, cart);
            Assert.DoesNotContain(page, cart);

            // lists and libraries: restore, then clear one and clear a group
            sa.Post("/AdminLists/DeleteList", "dataBaseName", "", "id", listId.ToString());
            // Deleting whole lists and libraries moves them into the cart as well.
            sa.Post("/AdminDocumentLibraries/DeleteList", "dataBaseName", "", "id", libraryId.ToString());
            cart = Cart(sa);
            Assert.Contains(list, cart);
            Assert.Contains(library, cart);
            // A restore takes each one out of the cart by id.
            sa.Post("/AdminCart/RestoreList", "dataBaseName", "", "id", listId.ToString());
            sa.Post("/AdminCart/RestoreDocumentLibrary", "documentLibraryName", "", "id", libraryId.ToString());
            cart = Cart(sa);
            Assert.DoesNotContain(list, cart);
            Assert.DoesNotContain(library, cart);
            sa.Post("/AdminLists/DeleteList", "dataBaseName", "", "id", listId.ToString());
            sa.Post("/AdminDocumentLibraries/DeleteList", "dataBaseName", "", "id", libraryId.ToString());
            // The list is cleared by id, while the library goes through the group clear for all
            // libraries.
            sa.Post("/AdminCart/ClearList", "dataBaseName", "", "id", listId.ToString());
            sa.Post("/AdminCart/ClearDocumentLibraries", "documentLibraryName", "");
            cart = Cart(sa);
            Assert.DoesNotContain(list, cart);
            Assert.DoesNotContain(library, cart);

            // all at once
            string list2 = NewName("cartlist");
            sa.Post("/_admin/addlist", "Title", list2);
            long list2Id = Ids("SELECT [Id] FROM [UserDataLibrary_Lists] WHERE [StaticName] = @p", list2).Single();
            sa.Post("/AdminLists/DeleteList", "dataBaseName", "", "id", list2Id.ToString());
            sa.Post("/AdminPages/DeletePage", "id", AddPage(sa, page + "b").ToString(), "rootFolder", "");
            cart = Cart(sa);
            Assert.Contains(list2, cart);
            Assert.Contains(page + "b", cart);
            // ClearAll takes both database names and must leave the cart showing its empty
            // message.
            sa.Post("/AdminCart/ClearAll", "dataBaseName", "", "documentLibraryName", "");
            Assert.Contains("Корзина пуста.", Cart(sa));
        }

        [Fact]
        public void J17_SaAddsViewsEditsChangesThePasswordOfAndDeletesAUser()
        {
            var sa = SiteClient.LoggedIn();
            string user = NewName("user");

            // Mismatched passwords are refused, and the form is shown again with a message.
            var refused = sa.Post("/_admin/adduser", "UserName", user, "Password", "p1", "PasswordConfirm", "p2", "Email", user + "@example.com");
            Assert.Contains("Пароли не совпадают.", refused.Html);
            Assert.Equal("/_admin/users", sa.Post("/_admin/adduser", "UserName", user, "Password", "p1", "PasswordConfirm", "p1", "Email", user + "@example.com").Location);

            var users = sa.Get("/_admin/users").Html;
            // The user's id is taken from the view link whose text is the user name.
            string id = Regex.Match(users, "/_admin/viewuser/(\\d+)\">" + user + "<").Groups[1].Value;
            Assert.Contains(user + "@example.com", sa.Get("/_admin/viewuser/" + id).Html);
            Assert.Equal(user, sa.Get("/_admin/edituser/" + id).Field("UserName"));
            // Only the email changes here, and the view page must then show the new address.
            sa.Post("/_admin/edituser/" + id, "UserName", user, "Email", user + "@example.org");
            Assert.Contains(user + "@example.org", sa.Get("/_admin/viewuser/" + id).Html);
            Assert.Equal("/_admin/users", sa.Post("/_admin/edituserpassword/" + id, "UserName", user, "NewPassword", "p3", "NewPasswordConfirm", "p3").Location);
            // Mail files are read from the pickup folder and kept only if they quote this user's
            // name, so mails for other users are ignored.
            var mails = Directory.GetFiles("/tmp/garnolia-mail", "*.eml").Select(File.ReadAllText).Where(x => x.Contains("'" + user + "'")).ToArray();
            Assert.Contains(mails, x => x.Contains("New user '" + user + "' was added successful."));
            Assert.Contains(mails, x => x.Contains("Password change successful for user '" + user + "'."));
            // Neither mail may contain the password text.
            Assert.DoesNotContain(mails, x => x.Contains("assword: p"));

            var client = new SiteClient();
            // After the change, the old password fails and the new one logs in with a redirect to
            // /_admin.
            Assert.Contains("Не правильно введены", client.Login(user, "p1").Html);
            Assert.Equal("/_admin", client.Login(user, "p3").Location);

            sa.Post("/AdminUsers/DeleteUser", "id", id);
            Assert.DoesNotContain(user, sa.Get("/_admin/users").Html);
        }

        [Fact]
        public void J18_AUserOtherThanSaIsSentToAccessDeniedFromUsersAndTheSystemLibrary()
        {
            var sa = SiteClient.LoggedIn();
            string user = NewName("user");
            sa.Post("/_admin/adduser", "UserName", user, "Password", "p1", "PasswordConfirm", "p1", "Email", user + "@example.com");
            var client = SiteClient.LoggedIn(user, "p1");

            // Both the friendly URL and the controller route for users redirect a non-sa user to
            // /accessdenied, as does the system library index.
            Assert.Equal("/accessdenied", client.Get("/_admin/users").Location);
            Assert.Equal("/accessdenied", client.Get("/AdminUsers/Index").Location);
            Assert.Equal("/accessdenied", client.Get("/_admin/documents?dataBaseName=SystemDocumentLibrary").Location);
            // the left menu sa sees first, with the system library, is not the one the user gets
            sa.Post("/_admin/addlist", "Title", NewName("menulist"));
            // sa sees the system library link in the left menu, but the other user's menu must not
            // include it.
            Assert.Contains("allitems/SystemDocuments?dataBaseName=SystemDocumentLibrary", sa.Get("/_admin/pages").Html);
            Assert.DoesNotContain("allitems/SystemDocuments?dataBaseName=SystemDocumentLibrary", client.Get("/_admin/pages").Html);
            // The cart stays open to this user, and sa still reaches the users page.
            Assert.Equal(200, client.Get("/_admin/cart").Status);
            Assert.Equal(200, sa.Get("/_admin/users").Status);
        }

        [Fact]
        public void J19_HostNameIsSetAndRobotsAndSitemapAreWrittenAndServed()
        {
            var sa = SiteClient.LoggedIn();
            // A fresh host per run means the robots and sitemap checks cannot pass on an earlier
            // run's output.
            string host = "http://" + NewName("h") + ".example.com";
            string page = NewName("seopage");
            AddPage(sa, page);

            // Saving the host name redirects to the SEO page, and the saved value comes back in
            // its hostName field.
            Assert.Equal("/_admin/seo", sa.Post("/AdminSEO/UpdateHostName", "hostName", host).Location);
            Assert.Equal(host, sa.Get("/_admin/seo").Field("hostName"));
            // UpdateAll writes the robots and sitemap files that an anonymous client then fetches.
            sa.Post("/AdminSEO/UpdateAll");

            var robots = new SiteClient().Get("/robots.txt");
            Assert.Equal(200, robots.Status);
            Assert.Contains("Sitemap: " + host + "/sitemap.xml", robots.Html);
            var sitemap = new SiteClient().Get("/sitemap.xml");
            Assert.Equal(200, sitemap.Status);
            // The sitemap lists the new page under the saved host.
            Assert.Contains("<loc>" + host + "/" + page + "</loc>", sitemap.Html);
        }

        /// <summary>The form of the page as a browser would post it, with only the chosen checkboxes checked.</summary>
        private static string[] FormFields(string html, Func<string, bool> check)
        {
            // This matches only the first post form. Singleline lets "." cross line breaks, and
            // the lazy match stops at that form's own closing tag.
            var form = Regex.Match(html, "<form action=\"[^\"]*\" method=\"post\">(.*?)</form>", RegexOptions.Singleline).Groups[1].Value;
            var fields = new List<string>();
            foreach (Match input in Regex.Matches(form, "<input[^>]*>"))
            {
                // Names and values are HTML-decoded so they are posted the way a browser would
                // send them. An input with no value attribute posts an empty string.
                string name = WebUtility.HtmlDecode(Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value);
                string value = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
                // Inputs without a name are skipped, and so are checkboxes the predicate does not
                // choose. Hidden and text inputs are always kept, in page order.
                if (name.Length == 0 || (input.Value.Contains("type=\"checkbox\"") && !check(name)))
                {
                    continue;
                }
                // Names and values are appended in turn, which matches the pairs that
                // SiteClient.Post takes.
                fields.Add(name);
                fields.Add(value);
            }
            return fields.ToArray();
        }

        [Fact]
        public void J20_PatternIsCreatedFromChosenPagesAndListsDownloadedRestoredAndDeleted()
        {
            var sa = SiteClient.LoggedIn();
            string pattern = NewName("pattern"), page = NewName("patpage"), list = NewName("patlist");
            long pageId = AddPage(sa, page);
            sa.Post("/_admin/addlist", "Title", list);

            var form = sa.Get("/_admin/addpattern").Html;
            // The hidden Element.Name input that carries the page's name gives its index prefix,
            // such as "Pages[3]".
            string pageIndex = Regex.Match(form, "name=\"(Pages\\[\\d+\\])\\.Element\\.Name\" type=\"hidden\" value=\"" + page + "\"").Groups[1].Value;
            // A list sits inside a nested index, such as "Lists[0].ListsNames[2]", and the whole
            // prefix is captured.
            string listIndex = Regex.Match(form, "name=\"(Lists\\[\\d+\\]\\.ListsNames\\[\\d+\\])\\.Element\\.Name\" type=\"hidden\" value=\"" + list + "\"").Groups[1].Value;
            // Only the Checked boxes of the chosen page and list are posted.
            var fields = FormFields(form, name => name == pageIndex + ".Checked" || name == listIndex + ".Checked").ToList();
            // The value follows its name in the flat array, so the slot after "PatternName" is
            // overwritten with the new name.
            fields[fields.IndexOf("PatternName") + 1] = pattern;
            Assert.Equal("/_admin/patterns", sa.Post("/_admin/addpattern", fields.ToArray()).Location);
            // Posting the same form a second time is refused because the name already exists.
            Assert.Contains("Шаблон с таким именем уже существует.", sa.Post("/_admin/addpattern", fields.ToArray()).Html);
            Assert.Contains("/_admin/pattern/" + pattern, sa.Get("/_admin/patterns").Html);

            string disposition;
            // The download must come back as an attachment named after the pattern with the .sp
            // extension.
            byte[] file = sa.Download("/_admin/pattern/" + pattern, out disposition);
            Assert.Equal("attachment; filename=" + pattern + ".sp", disposition);
            // the .sp file is a zip holding SitePattern.xml alone: inflate it after its local header
            Assert.Equal("PK", Encoding.ASCII.GetString(file, 0, 2));
            // A ZIP local file header is 30 bytes, followed by the file name and the extra field,
            // whose lengths are stored at offsets 26 and 28. For example, with a 15-byte name and
            // no extra field, the data starts at byte 45.
            int start = 30 + BitConverter.ToUInt16(file, 26) + BitConverter.ToUInt16(file, 28);
            // DeflateStream reads the raw deflate data that starts at that offset.
            using (var reader = new StreamReader(new DeflateStream(new MemoryStream(file, start, file.Length - start), CompressionMode.Decompress)))
            {
                string xml = reader.ReadToEnd();
                Assert.Contains("<StaticName>" + page + "</StaticName>", xml);
                Assert.Contains("<StaticName>" + list + "</StaticName>", xml);
                // The main page was not chosen, so it must not appear in the pattern.
                Assert.DoesNotContain("<StaticName>Главная</StaticName>", xml);
            }

            // restores from the saved name a deleted page whose route another saved page dropped,
            // then from the uploaded file over a site that has the page
            sa.Post("/AdminPages/DeletePage", "id", pageId.ToString(), "rootFolder", "");
            // As in the cart test, saving another page drops the deleted page's route, so the
            // restore has to bring it back.
            AddPage(sa, NewName("patother"));
            // This restore uses the pattern saved on the server, with site data kept.
            var restored = sa.Post("/_admin/restorefrompattern", "RestoreFromFile", "false", "SitePatternName", pattern, "ClearSiteData", "false");
            Assert.Contains("Сайт успешно восстановлен из шаблона.", restored.Html);
            Assert.Contains("<title>" + page + "</title>", new SiteClient().Get("/" + page).Html);
            // This restore uploads the downloaded file over a site that already has the page.
            restored = sa.PostFile("/_admin/restorefrompattern", pattern + ".sp", file, "RestoreFromFile", "true", "SitePatternName", pattern, "ClearSiteData", "false");
            Assert.Contains("Сайт успешно восстановлен из шаблона.", restored.Html);
            // Single makes sure that restoring over the existing page leaves exactly one row for
            // it, not two.
            Assert.Single(Regex.Matches(sa.Get("/_admin/pages").Html, "<td><a href=\"/_admin/editpage/\\d+\">" + page + "</a></td>"));

            // Deleting the pattern removes it from the patterns page.
            sa.Post("/AdminPatterns/DeletePattern", "pattern", pattern);
            Assert.DoesNotContain(pattern, sa.Get("/_admin/patterns").Html);
        }

        [Fact]
        public void J21_LogPageShowsAndSearchesTheLog()
        {
            var sa = SiteClient.LoggedIn();
            // A random nine-digit id is expected to belong to no user, so viewing it redirects to
            // /error and writes a log entry.
            string missingUser = new Random().Next(100000000, 999999999).ToString();
            Assert.StartsWith("/error", sa.Get("/_admin/viewuser/" + missingUser).Location);

            // An empty search returns the log unfiltered.
            Assert.Contains("Set auth cookie by default.", sa.Get("/_admin/logs?searchText=").Html);
            string found = null;
            // The loop polls up to 50 times, 100 ms apart (about 5 seconds), in case the entry
            // reaches the log after the request that caused it.
            for (int i = 0; i < 50 && (found == null || !found.Contains(missingUser + " not fount.")); i++)
            {
                Thread.Sleep(100);
                found = sa.Get("/_admin/logs?searchText=" + missingUser).Html;
            }
            Assert.Contains("User &#39;" + missingUser + " not fount.", found);
            // A search for the id filters out entries that do not contain it.
            Assert.DoesNotContain("Set auth cookie by default.", found);
        }

        [Fact]
        public void J22_ConfigurationAndLinksPagesOpen()
        {
            var sa = SiteClient.LoggedIn();
            Assert.Contains("<h1>Конфигурация</h1>", sa.Get("/_admin/config").Html);
            // The links page must include the link to the pattern restore page.
            var links = sa.Get("/AdminLinks").Html;
            Assert.Contains("<h1>Ссылки</h1>", links);
            Assert.Contains("href=\"/_admin/restorefrompattern\"", links);
        }
    }
}

/*
 * Drives the running site's admin pages over HTTP as sa, checking form validation, redirects and
 * stored results for pages, the master page, uploaded images and files, both menus and folders.
 * Each test posts forms through its logged-in SiteClient. It then reads either the redirect
 * Location or the returned HTML and pulls values back out with the Errors and TextArea regex
 * helpers. Unique adds random suffixes to names so the tests can run again and again against the
 * same site. UploadReplaceAndDelete holds the shared upload steps, so J6 and J7 differ only in the
 * admin URL, controller and list they pass.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>J4-J9: pages, master page, site images and files, menus, folders, as sa on the started site.</summary>
    [Collection("Site")]
    public class ContentJobTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so LoggedIn runs once per test.
        /// </summary>
        private readonly SiteClient _Client = SiteClient.LoggedIn();

        private static string Unique(string prefix)
        {
            // For example, Unique("page") gives "page" plus eight hex digits, such as
            // "page1a2b3c4d".
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static string Errors(Page page)
        {
            // Captures the text between the validation-summary-errors marker and the first closing
            // div, across line breaks, or an empty string when the page shows no summary.
            return Regex.Match(page.Html, "validation-summary-errors(.*?)</div>", RegexOptions.Singleline).Groups[1].Value;
        }

        private static string TextArea(Page page, string name)
        {
            // The optional line break after the opening tag is skipped because HTML drops a
            // newline placed right after <textarea>. The lazy capture stops at the first closing
            // tag, and the value is decoded so it can be compared with the posted text.
            var match = Regex.Match(page.Html, "<textarea[^>]*name=\"" + name + "\"[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline);
            return WebUtility.HtmlDecode(match.Groups[1].Value);
        }

        private Page NewFolder(string list, string dataBaseName, string rootFolder, string source, string name)
        {
            // Only source is URL-encoded; the list, library and folder names passed here contain
            // nothing that needs encoding.
            var url = "/_admin/newfolder?listStaticName=" + list + "&rootFolder=" + rootFolder + "&dataBaseName=" + dataBaseName + "&source=" + WebUtility.UrlEncode(source);
            // Post takes the URL followed by alternating field names and values.
            return _Client.Post(url, "folderName", name);
        }

        [Fact]
        public void J4_PageIsAddedEditedInBothModesPutInAFolderAndDeleted()
        {
            var title = Unique("page");
            // An empty Title and StaticName fail as required fields, a URL under "/_admin/" is
            // refused, and "/" is refused because a page already has that URL.
            Assert.Contains("Столбец обязателен для заполнения", Errors(_Client.Post("/_admin/addpage", "Title", "", "StaticName", "", "URL", "/" + title)));
            Assert.Contains("не может начинаться с", Errors(_Client.Post("/_admin/addpage", "Title", title, "StaticName", title, "URL", "/_admin/" + title)));
            Assert.Contains("Страница с таким url уже существует.", Errors(_Client.Post("/_admin/addpage", "Title", title, "StaticName", title, "URL", "/")));

            // Creating a folder in the Pages list of SystemDataLibrary redirects back to the
            // source URL passed in.
            Assert.Equal("/_admin/pages", NewFolder("Pages", "SystemDataLibrary", "", "/_admin/pages", title).Location);
            var added = _Client.Post("/_admin/addpage?rootFolder=" + title, "Title", title, "StaticName", title, "URL", "/" + title);
            var editUrl = added.Location;
            // On success the redirect goes to the edit page, whose last segment is the new page's
            // Id, later read back for the delete.
            Assert.Matches("^/_admin/editpage/[0-9]+$", editUrl);
            // the static name is taken from the title, as the form without script posts it
            Assert.Contains("Страница с таким именем уже существует.", Errors(_Client.Post("/_admin/addpage", "Title", title, "StaticName", "", "URL", "/" + title + "x")));

            // isFullEdit=1 gives the form with every field. Id, StaticName and Folder are echoed
            // back, and isClose False redirects to the same edit URL.
            var full = _Client.Get(editUrl + "?isFullEdit=1");
            Assert.Equal(editUrl, _Client.Post(editUrl + "?isFullEdit=1", "Id", full.Field("Id"), "StaticName", full.Field("StaticName"), "Folder", full.Field("Folder"),
                "Title", title, "URL", "/" + title, "Head", "<meta name=\"h\" />", "MainContent", "<p>full</p>", "Content1", "<p>c1</p>", "isClose", "False").Location);

            // the basic form shows MainContent only and carries the rest in hidden inputs
            var basic = _Client.Get(editUrl);
            Assert.Equal("<p>full</p>", TextArea(basic, "MainContent"));
            // Posting the hidden fields back unchanged keeps Head and Content1 through the basic
            // save, and isClose True redirects to the page list of the folder.
            var fields = new[] { "Id", "StaticName", "Folder", "URL", "Head", "Content1", "Content2", "Content3", "Content4", "Content5", "Content6", "Content7" };
            var post = fields.SelectMany(field => new[] { field, basic.Field(field) })
                .Concat(new[] { "Title", title + "b", "MainContent", "<p>basic</p>", "isClose", "True" }).ToArray();
            Assert.Equal("/_admin/pages?rootFolder=" + title, _Client.Post(editUrl, post).Location);

            // Reading the full form again shows that Head and Content1 survived while MainContent
            // was replaced.
            full = _Client.Get(editUrl + "?isFullEdit=1");
            Assert.Equal("<meta name=\"h\" />", TextArea(full, "Head"));
            Assert.Equal("<p>c1</p>", TextArea(full, "Content1"));
            Assert.Equal("<p>basic</p>", TextArea(full, "MainContent"));
            Assert.Contains(title + "b", _Client.Get("/_admin/pages?rootFolder=" + title).Html);

            var id = editUrl.Substring(editUrl.LastIndexOf('/') + 1);
            Assert.Equal("/_admin/pages?rootFolder=" + title, _Client.Post("/AdminPages/DeletePage", "id", id, "rootFolder", title).Location);
            // The closing quote keeps another page's link, such as .../editpage/123, from matching
            // the deleted .../editpage/12.
            Assert.DoesNotContain(editUrl + "\"", _Client.Get("/_admin/pages?rootFolder=" + title).Html);
        }

        [Fact]
        public void J5_MasterPageIsSaved()
        {
            var form = _Client.Get("/_admin/masterpage");
            var content = TextArea(form, "Content");
            // The marker is unique per run, so finding it on reload proves that this save was
            // stored.
            var marker = Unique("<p>master") + "</p>";
            var saved = _Client.Post("/_admin/masterpage", "Id", form.Field("Id"), "StaticName", form.Field("StaticName"), "Head", TextArea(form, "Head"), "Content", marker + content);
            Assert.Contains("Изменения сохранены успешно", saved.Html);
            Assert.Equal(marker + content, TextArea(_Client.Get("/_admin/masterpage"), "Content"));
            // Saves the original content back so the site's master page ends as it began; the
            // result isn't checked.
            _Client.Post("/_admin/masterpage", "Id", form.Field("Id"), "StaticName", form.Field("StaticName"), "Head", TextArea(form, "Head"), "Content", content);
        }

        /// <summary>Upload into a new folder, the link serves the file, a second upload replaces it only when asked, delete.</summary>
        private void UploadReplaceAndDelete(string adminUrl, string controller, string list)
        {
            var folder = Unique("f");
            Assert.Equal(adminUrl, NewFolder(list, "UserDocumentLibrary", "", adminUrl, folder).Location);
            var listUrl = adminUrl + "?rootFolder=" + folder;
            // Uploads a.png with the body "one"; replaceFile false means an existing file of the
            // same name is kept.
            Assert.Equal(listUrl, _Client.PostFile(adminUrl + "/additem?rootFolder=" + folder, "a.png", Encoding.ASCII.GetBytes("one"), "replaceFile", "false").Location);

            // Files are served from /Files/{library}/{list}/{folder}/{name}, and Html here is the
            // raw body of the served file.
            var link = "/Files/UserDocumentLibrary/" + list + "/" + folder + "/a.png";
            Assert.Contains("href=\"" + link + "\"", _Client.Get(listUrl).Html);
            Assert.Equal("one", _Client.Get(link).Html);

            // The refused upload leaves the stored body as "one".
            var refused = _Client.PostFile(adminUrl + "/additem?rootFolder=" + folder, "a.png", Encoding.ASCII.GetBytes("two"), "replaceFile", "false");
            Assert.Contains("Файл уже загружен", Errors(refused));
            Assert.Equal("one", _Client.Get(link).Html);
            // The true and false pair is what a checked checkbox posts together with its hidden
            // false field, and this time the file is replaced.
            _Client.PostFile(adminUrl + "/additem?rootFolder=" + folder, "a.png", Encoding.ASCII.GetBytes("two"), "replaceFile", "true", "replaceFile", "false");
            Assert.Equal("two", _Client.Get(link).Html);

            var ids = Regex.Matches(_Client.Get(listUrl).Html, "name=\"id\" value=\"([0-9]+)\"");
            // A single delete form in the listing shows that the replacement updated the existing
            // item instead of adding a second one.
            Assert.Single(ids);
            Assert.Equal(listUrl, _Client.Post("/" + controller + "/DeleteItem", "id", ids[0].Groups[1].Value, "rootFolder", folder).Location);
            Assert.DoesNotContain(link, _Client.Get(listUrl).Html);
        }

        [Fact]
        public void J6_SiteImageIsUploadedIntoAFolderReplacedOnlyWhenAskedAndDeleted()
        {
            UploadReplaceAndDelete("/_admin/siteimages", "AdminSiteImages", "SiteImages");
        }

        [Fact]
        public void J7_SiteFileIsUploadedIntoAFolderReplacedOnlyWhenAskedAndDeleted()
        {
            UploadReplaceAndDelete("/_admin/sitefiles", "AdminSiteFiles", "SiteDocuments");
        }

        [Fact]
        public void J8_MenuItemsAreAddedUnderAParentEditedAndDeletedInBothMenus()
        {
            foreach (var menu in new[] { "/_admin/menu", "/_admin/additionalmenu" })
            {
                var parent = Unique("parent");
                var child = Unique("child");
                // An empty name and URL fail as required fields; ParentItem -1 adds a top-level
                // item.
                Assert.Contains("Столбец обязателен для заполнения", Errors(_Client.Post(menu + "/additem", "ItemName", "", "ItemUrl", "", "ParentItem", "-1", "Order", "0")));
                Assert.Equal(menu, _Client.Post(menu + "/additem", "ItemName", parent, "ItemUrl", "/" + parent, "ParentItem", "-1", "Order", "1").Location);
                // Ids are scraped from the edititem link whose text is the item's name, so the
                // names must be unique.
                var parentId = Regex.Match(_Client.Get(menu).Html, "edititem/([0-9]+)\">" + parent + "<").Groups[1].Value;
                Assert.Equal(menu, _Client.Post(menu + "/additem", "ItemName", child, "ItemUrl", "/" + child, "ParentItem", parentId, "Order", "1").Location);
                var childId = Regex.Match(_Client.Get(menu).Html, "edititem/([0-9]+)\">" + child + "<").Groups[1].Value;

                var edit = _Client.Get(menu + "/edititem/" + childId);
                // The edit form preselects the parent in the parent dropdown.
                Assert.Matches("<option selected=\"selected\" value=\"" + parentId + "\">", edit.Html);
                Assert.Equal(menu, _Client.Post(menu + "/edititem/" + childId, "Id", childId, "ItemName", child + "b", "ItemUrl", "/x", "ParentItem", parentId, "Order", "2").Location);

                // the tree nests the edited child inside its parent's item
                Assert.Matches(parent + "</a>[^<]*<form(?:(?!</li>).)*<ul>\\s*<li>\\s*<a[^>]*>" + child + "b</a>", Regex.Replace(_Client.Get(menu).Html, "\\s+", " "));

                // isMainMenu comes from bool.ToString, giving "True" for the main menu and "False"
                // for the additional one. The child is deleted before the parent.
                Assert.Equal(menu, _Client.Post("/AdminMenu/DeleteMenuItem", "id", childId, "isMainMenu", (menu == "/_admin/menu").ToString()).Location);
                _Client.Post("/AdminMenu/DeleteMenuItem", "id", parentId, "isMainMenu", (menu == "/_admin/menu").ToString());
                Assert.DoesNotContain(parent, _Client.Get(menu).Html);
            }
        }

        [Fact]
        public void J9_FolderIsAddedNestedAndDeleted()
        {
            var folder = Unique("f");
            var form = _Client.Get("/_admin/newfolder?listStaticName=SiteDocuments&rootFolder=&dataBaseName=UserDocumentLibrary&source=%2f_admin%2fsitefiles");
            // The form posts back to the same query, with the ampersands escaped as &amp; inside
            // the attribute.
            Assert.Contains("action=\"/_admin/newfolder?listStaticName=SiteDocuments&amp;rootFolder=&amp;dataBaseName=UserDocumentLibrary&amp;source=%2f_admin%2fsitefiles\"", form.Html);
            // An empty folder name is refused, and a repeated name in the same place is refused as
            // already existing.
            Assert.Contains("Название папки не может быть пустым.", Errors(NewFolder("SiteDocuments", "UserDocumentLibrary", "", "/_admin/sitefiles", "")));
            Assert.Equal("/_admin/sitefiles", NewFolder("SiteDocuments", "UserDocumentLibrary", "", "/_admin/sitefiles", folder).Location);
            Assert.Contains("Папка с таким именем уже существует.", Errors(NewFolder("SiteDocuments", "UserDocumentLibrary", "", "/_admin/sitefiles", folder)));
            // Passing the folder as rootFolder nests "sub" inside it, and the listing links to it
            // as folder/sub.
            NewFolder("SiteDocuments", "UserDocumentLibrary", folder, "/_admin/sitefiles", "sub");
            Assert.Contains("rootFolder=" + folder + "/sub\"", _Client.Get("/_admin/sitefiles?rootFolder=" + folder).Html);

            // a folder in a list of the user data library
            var list = Unique("list");
            _Client.Post("/_admin/addlist", "Title", list);
            // A new list in the user data library accepts a folder with the name already used in
            // SiteDocuments, while a second folder of that name in the same list is refused.
            Assert.Equal("/_admin/lists", NewFolder(list, "UserDataLibrary", "", "/_admin/lists", folder).Location);
            Assert.Contains("Папка с таким именем уже существует.", Errors(NewFolder(list, "UserDataLibrary", "", "/_admin/lists", folder)));

            // DeleteFolder takes the library, list, parent folder and name, then redirects to
            // source.
            Assert.Equal("/_admin/sitefiles", _Client.Post("/Folders/DeleteFolder", "dataBaseName", "UserDocumentLibrary", "listStaticName", "SiteDocuments",
                "rootFolder", "", "folderName", folder, "source", "/_admin/sitefiles").Location);
            Assert.DoesNotContain("/_admin/sitefiles?rootFolder=" + folder + "\"", _Client.Get("/_admin/sitefiles").Html);
        }
    }
}

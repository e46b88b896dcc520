/*
 * Exercises the GARNOLIA.API static services directly against a real SQL Server database and a
 * scratch folder. ApiSetup runs once for the "Api" collection. It sets the site root, file folders
 * and connection string, then calls CheckTable on each service the tests use. Each test makes its
 * names unique with NewName, so runs sharing one database don't collide. It then drives one
 * service through add, read, change and delete, and checks the files on disk where a test involves
 * them. State lives in the static Config and Modules, so every test relies on the fixture having
 * run first.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>The API configured as the site's start does, on the tests' own stand-in and folder.</summary>
    public class ApiSetup
    {
        /// <summary>
        /// xUnit creates this once and shares it across the "Api" collection, so the static
        /// configuration it sets holds for every test there.
        /// </summary>
        public ApiSetup()
        {
            // Uses GARNOLIA_TEST_DIR when it is set, otherwise a fixed "garnolia-api" folder under
            // the temp path, so repeated runs reuse the same root.
            string root = Environment.GetEnvironmentVariable("GARNOLIA_TEST_DIR") ?? Path.Combine(Path.GetTempPath(), "garnolia-api");
            Directory.CreateDirectory(root);
            // Uploaded files go under root/Files and are served from the "/Files" prefix, which
            // the file test's expected URL depends on.
            Config.SetStartUpConfig(new GARNOLIAAPIInitializationData
            {
                SiteRootDir = root,
                DocumentLibraryFilesDir = Path.Combine(root, "Files"),
                DocumentLibraryFilesDirUrl = "/Files",
                CustomDataBases = new DataBaseInfo[0]
            });
            // Takes the connection string from the database tests so both suites use the same
            // database.
            Modules.ConnectionString = DataBaseTests.ConnectionString;
            // The CheckTable calls follow the connection string assignment because they are issued
            // against the database it names.
            Users.CheckTable();
            Pages.CheckTable();
            MasterPages.CheckTable();
            MainMenu.CheckTable();
            AdditionalMenu.CheckTable();
            SiteFiles.CheckTable();
        }
    }

    /// <summary>
    /// Classes tagged [Collection("Api")] share one ApiSetup instance and don't run in parallel
    /// with each other.
    /// </summary>
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiSetup>
    {
    }

    [Collection("Api")]
    public class ApiTests
    {
        private static string NewName()
        {
            // Returns "t" plus the first 12 hex digits of a new GUID, e.g. "t3f9a0c1b2d4e", which
            // is 13 characters.
            return "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        [Fact]
        public void ModulesHoldTheFourDefaultLibraries()
        {
            // Sorting makes the comparison independent of the order in which Modules returns the
            // libraries.
            Assert.Equal(new[] { "SystemDataLibrary", "UserDataLibrary" }, Modules.GetAllDataLibraryes().Select(x => x.DataAdapter.DataBaseName).OrderBy(x => x));
            Assert.Equal(new[] { "SystemDocumentLibrary", "UserDocumentLibrary" }, Modules.GetAllDocumentLibraryes().Select(x => x.DataAdapter.DataBaseName).OrderBy(x => x));
            // Assert.Same shows that an empty name falls back to the very instance a lookup by
            // name returns; a null name falls back the same way for data libraries.
            Assert.Same(Modules.GetDocumentLibrary("UserDocumentLibrary"), Modules.GetDocumentLibraryOrUserDocumentLibrary(""));
            Assert.Equal("UserDataLibrary", Modules.GetDataLibraryOrUserDataLibrary(null).DataAdapter.DataBaseName);
            Assert.Equal("Data Library 'Nothing' not exists.", Assert.Throws<Exception>(() => Modules.GetDataLibrary("Nothing")).Message);
        }

        [Fact]
        public void UsersAreAddedCheckedChangedAndDeleted()
        {
            Assert.True(Users.ContainsSAUser());
            // The sa user is expected to exist already, but "sa" is not its password.
            Assert.False(Users.IsTrueCredentials("sa", "sa"));
            string name = NewName();
            long id = Users.Add(name, "пароль1", "u@example.com");
            // A second Add with the same user name is refused with this exact message, whatever
            // the other fields are.
            Assert.Equal("Item already added", Assert.Throws<Exception>(() => Users.Add(name, "x", "x@example.com")).Message);

            Assert.True(Users.IsTrueCredentials(name, "пароль1"));
            Users.UpdatePassword(name, "new");
            Assert.False(Users.IsTrueCredentials(name, "пароль1"));
            Assert.True(Users.IsTrueCredentials(name, "new"));
            Assert.Equal("u@example.com", Users.Get(id).Email);

            Users.Delete(id);
            Assert.False(Users.Contains(name));
            // ContainsSAUser is still true after the sa row is deleted, so an sa user is expected
            // to be present afterwards.
            Users.Delete(Users.Get("sa").Id);
            Assert.True(Users.ContainsSAUser());
        }

        [Fact]
        public void PagesAreAddedFoundByUrlUpdatedAndDeleted()
        {
            string name = NewName();
            long id = Pages.Add(new PageData { StaticName = name, Title = name, URL = "/" + name, MainContent = "<p>a & b</p>" });
            Assert.Equal("Item already added", Assert.Throws<Exception>(() => Pages.Add(new PageData { StaticName = name, Title = name })).Message);
            // With null as the first argument the URL counts as taken. Passing the page's own
            // static name makes it not count, so an edited page can keep its URL.
            Assert.True(Pages.ContainsUrl(null, "/" + name));
            Assert.False(Pages.ContainsUrl(name, "/" + name));
            // A trailing slash in the lookup still finds the page stored as "/name".
            Assert.Equal(id, Pages.GetByUrl("/" + name + "/").Id);

            var page = Pages.Get(id);
            Assert.Equal("<p>a & b</p>", page.MainContent);
            page.Title = "Новое";
            Pages.Update(page);
            Assert.Equal("Новое", Pages.Get(name).Title);

            Pages.Delete(id);
            // A deleted page is no longer found by URL but stays in the deleted list, and Restore
            // brings it back under the same Id.
            Assert.Throws<Exception>(() => Pages.GetByUrl("/" + name));
            Assert.Contains(Pages.GetAllDeletedPages().DeletedItems.Rows, x => (long)x["Id"].Value == id);
            Pages.Restore(id);
            Assert.Equal(id, Pages.GetByUrl("/" + name).Id);
        }

        [Fact]
        public void MasterPageIsCreatedOnceAndUpdated()
        {
            string name = NewName();
            Assert.True(MasterPages.CreateIfNotExists(name));
            // Both calls return true, so the result doesn't show whether a row was created;
            // Assert.Single below shows that no duplicate was added.
            Assert.True(MasterPages.CreateIfNotExists(name));
            var master = MasterPages.Get(name);
            master.Content = "<div><section type=\"page\" name=\"mainContent\"></section></div>";
            MasterPages.Update(master);
            Assert.Equal(master.Content, MasterPages.Get(name).Content);
            Assert.Single(MasterPages.GetAll(), x => x.StaticName == name);
        }

        [Fact]
        public void MenuItemsFormATreeAndAreDeleted()
        {
            string name = NewName();
            long parent = MainMenu.Add(new MainMenuData { ItemName = name, ItemUrl = "/", ParentItem = -1 });
            long child = MainMenu.Add(new MainMenuData { ItemName = name + "c", ItemUrl = "/c", ParentItem = parent });
            // BuildShowMenuData nests each item under the item whose Id equals its ParentItem; -1
            // marks a top-level item.
            var tree = ShowMenuData.BuildShowMenuData(MainMenu.GetAll());
            Assert.Equal(child, tree.Single(x => x.Id == parent).Children.Single().Id);

            MainMenu.Delete(child);
            Assert.Empty(ShowMenuData.BuildShowMenuData(MainMenu.GetAll()).Single(x => x.Id == parent).Children);

            long extra = AdditionalMenu.Add(new AdditionalMenuData { ItemName = name, ItemUrl = "/x", ParentItem = -1 });
            Assert.Equal(name, AdditionalMenu.GetName(extra));
            AdditionalMenu.Delete(extra);
            Assert.DoesNotContain(AdditionalMenu.GetAll(), x => x.Id == extra);
        }

        [Fact]
        public void FileSavedIntoALibraryLandsOnDiskAndIsRemovedWhenCleared()
        {
            var library = Modules.UserDocumentLibrary;
            string folder = NewName();
            // An '&' in a file name is rejected, while Cyrillic letters and spaces are accepted.
            Assert.False(library.IsTrueFileName("a&b.txt"));
            Assert.True(library.IsTrueFileName("отчет 1.txt"));

            long id = SiteFiles.Save(new MemoryStream(new byte[] { 1, 2, 3 }), "отчет 1.txt", folder);
            var file = SiteFiles.Get(new GetListItemsData(), folder).Single();
            Assert.Equal(id, file.Id);
            // The URL is the fixture's "/Files" prefix, then the library, the SiteDocuments list,
            // the folder and the name as given.
            Assert.Equal("/Files/UserDocumentLibrary/SiteDocuments/" + folder + "/отчет 1.txt", file.Url);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file.FilePath));
            Assert.True(SiteFiles.Contains("отчет 1.txt", folder));

            // Saving the same name into the same folder returns the existing Id and overwrites the
            // bytes instead of adding an item.
            Assert.Equal(id, SiteFiles.Save(new MemoryStream(new byte[] { 4 }), "отчет 1.txt", folder));
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(file.FilePath));

            // Delete only marks the item; the file stays on disk until ClearFiles runs for the
            // list, which removes both the file and the item.
            SiteFiles.Delete(id);
            Assert.True(File.Exists(file.FilePath));
            library.ClearFiles(library.DataAdapter.Lists.GetList<SiteFilesData>());
            Assert.False(File.Exists(file.FilePath));
            Assert.False(SiteFiles.Contains("отчет 1.txt", folder));
        }

        [Fact]
        public void ScheduledCleanUpPurgesFilesDeletedTenDaysAgo()
        {
            var library = Modules.UserDocumentLibrary;
            string folder = NewName();
            long oldId = SiteFiles.Save(new MemoryStream(new byte[] { 1 }), "old.txt", folder);
            long newId = SiteFiles.Save(new MemoryStream(new byte[] { 2 }), "new.txt", folder);
            // The paths are read while both files are still listed, before the deletes.
            var files = SiteFiles.Get(new GetListItemsData(), folder);
            SiteFiles.Delete(oldId);
            SiteFiles.Delete(newId);
            // Backdates the old item's ModifyDate by 11 days directly in the library's AllData
            // table, so it passes the ten-day limit while the file deleted just now does not.
            using (var connection = new SqlConnection(DataBaseTests.ConnectionString))
            using (var command = new SqlCommand("UPDATE [UserDocumentLibrary_AllData] SET [ModifyDate] = @date WHERE [Id] = @id", connection))
            {
                command.Parameters.AddWithValue("@date", DateTime.Now.AddDays(-11));
                command.Parameters.AddWithValue("@id", oldId);
                connection.Open();
                command.ExecuteNonQuery();
            }

            // The scheduled check purges the old deleted item and its file; the new one stays in
            // the deleted list with its file intact.
            Services.ScheduledCheckDataBases(true);

            var deleted = library.DataAdapter.AllData.GetDeletedItems<SiteFilesData>().DeletedItems.Rows.Select(x => (long)x["Id"].Value).ToArray();
            Assert.DoesNotContain(oldId, deleted);
            Assert.Contains(newId, deleted);
            Assert.False(File.Exists(files.Single(x => x.Id == oldId).FilePath));
            Assert.True(File.Exists(files.Single(x => x.Id == newId).FilePath));
        }

        [Fact]
        public void LogSearchReadsTheNewestLogFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), NewName());
            Directory.CreateDirectory(dir);
            // Backups log.1.txt to log.3.txt are dated one to three days back, so log.txt is the
            // newest file.
            for (int i = 1; i <= 3; i++)
            {
                string backup = Path.Combine(dir, "log." + i + ".txt");
                File.WriteAllText(backup, "old line\n");
                File.SetLastWriteTime(backup, DateTime.Now.AddDays(-i));
                File.SetLastAccessTime(backup, DateTime.Now.AddDays(-i));
            }
            File.WriteAllText(Path.Combine(dir, "log.txt"), "current line\n");
            Log.Init(new LogSettings { FileName = Path.Combine(dir, "log.txt"), FileSize = 5242880L, FilesCount = 100 });

            // Only the line containing the search text comes back, without its trailing newline.
            Assert.Equal(new[] { "current line" }, Log.GetLogs("current"));
        }

        [Fact]
        public void PatternIsCreatedFromTheSiteAndRestored()
        {
            string name = NewName();
            Pages.Add(new PageData { StaticName = name, Title = name, URL = "/" + name, MainContent = "first" });
            var model = Patterns.GetFullSiteData();
            model.PatternName = name;
            // Only the new page is checked, so the pattern carries just that page.
            model.Pages.ForEach(x => x.Checked = x.Element.Name == name);
            // CreateSitePattern returns the path of the file it writes, and the pattern is then
            // listed under PatternName.
            string file = Patterns.CreateSitePattern(model.GetSitePatternData());
            Assert.Contains(name, Patterns.GetAllPatterns());

            var page = Pages.Get(name);
            page.MainContent = "changed";
            Pages.Update(page);

            DataBaseInfo[] newDataBases;
            using (var stream = File.OpenRead(file))
            {
                // With ClearSiteData false the page is rewritten from the file, so its content
                // goes back from "changed" to "first"; the out value isn't checked.
                Patterns.RestoreSiteFromPattern(new RestoreSitePatternModel { RestoreFromFile = true, ClearSiteData = false, FileStream = stream }, out newDataBases);
            }
            Assert.Equal("first", Pages.Get(name).MainContent);
            Patterns.DeletePattern(name);
            Assert.DoesNotContain(name, Patterns.GetAllPatterns());
        }
    }
}

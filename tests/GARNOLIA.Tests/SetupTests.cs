/*
 * Relies on the InstalledSite fixture of the "Site" collection: the install has already run once,
 * and these tests check its outcome, the refusal of a second install, login and logoff, and the
 * anonymous redirects and error pages.
 */
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>J1-J3: install, log in and off, the admin home.</summary>
    [Collection("Site")]
    public class SetupTests
    {
        private readonly InstalledSite _Site;

        public SetupTests(InstalledSite site)
        {
            // xUnit passes in the one fixture instance shared by the "Site" collection.
            _Site = site;
        }

        [Fact]
        public void InstallTakesTheConnectionStringAndThenRefusesASecondInstall()
        {
            Assert.Equal("/_admin", _Site.FirstInstall.Location);
            // The posted values are dummies; the refusal is shown by the page mentioning
            // install.lock, so the first install stays in effect.
            var again = new SiteClient().Post("/_admin/install", "ConnectionString", "x", "SAPassword", "a", "SAPasswordConfirm", "a", "Email", "a@b");
            Assert.Contains("install.lock", again.Html);
        }

        [Fact]
        public void LoginChecksThePasswordAndLogoffEndsTheSession()
        {
            var client = new SiteClient();
            Assert.Contains("Не правильно введены имя пользователя или пароль.", client.Login("sa", "wrong").Html);
            // Empty credentials fail the required-field check instead of the password check, so a
            // different message appears.
            Assert.Contains("Столбец обязателен для заполнения", client.Login("", "").Html);

            Assert.Equal("/_admin", client.Login("sa", SiteClient.SA_PASSWORD).Location);
            var home = client.Get("/_admin/pages");
            Assert.Contains("Главная", home.Html);
            Assert.Contains("/_admin/masterpage", home.Html);

            Assert.Equal("/_admin/login", client.Post("/_admin/logoff").Location);
            // After logoff, the same client's cookies no longer give access. StartsWith is used
            // because a ReturnUrl is appended to the login path.
            Assert.StartsWith("/_admin/login", client.Get("/_admin/pages").Location);
        }

        [Fact]
        public void AnonymousAdminRequestGoesToLoginAndErrorPagesShow()
        {
            var client = new SiteClient();
            Assert.StartsWith("/_admin/login?ReturnUrl=", client.Get("/_admin/lists").Location);
            Assert.Contains("Доступ запрещен", client.Get("/accessdenied").Html);
            Assert.Contains("Страница не найдена", client.Get("/pagenotfound").Html);
        }
    }
}

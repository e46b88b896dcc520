/*
 * Wraps HttpClient so that each SiteClient instance acts as one browser session with its own
 * cookies. Redirects are not followed, so tests read them from Page.Location. Every request goes
 * through Send, which blocks on the result and returns the status, Location header and body text
 * as a Page. InstalledSite is the collection fixture that xUnit builds once before the "Site"
 * tests, and it runs the install those tests depend on.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace GARNOLIA.Tests
{
    /// <summary>A browser-like client of the started site (test.sh gives its address in GARNOLIA_SITE).</summary>
    public class SiteClient
    {
        public const string SA_PASSWORD = "secret";
        /// <summary>
        /// If the environment variable is unset, a local address is used.
        /// </summary>
        private static readonly string BaseUrl = Environment.GetEnvironmentVariable("GARNOLIA_SITE") ?? "http://127.0.0.1:18080";
        private readonly HttpClient _Client;

        public SiteClient()
        {
            // The cookie container keeps the session and antiforgery cookies between calls. With
            // auto-redirect off, a 302 comes back as-is, Location included.
            _Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                BaseAddress = new Uri(BaseUrl),
                Timeout = TimeSpan.FromMinutes(2)
            };
        }

        public static SiteClient LoggedIn(string userName = "sa", string password = SA_PASSWORD)
        {
            var client = new SiteClient();
            Assert.Equal("/_admin", client.Login(userName, password).Location);
            return client;
        }

        public Page Get(string url)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public Page Post(string url, params string[] nameValues)
        {
            var fields = new List<KeyValuePair<string, string>>();
            // nameValues is a flat list of name, value pairs, such as "Title", "x". An odd count
            // would index past the end at i + 1.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                fields.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1]));
            }
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(fields) });
        }

        /// <summary>A multipart form post with one file in the field "file".</summary>
        public Page PostFile(string url, string fileName, byte[] content, params string[] nameValues)
        {
            return PostFileIn("file", url, fileName, content, nameValues);
        }

        /// <summary>A multipart form post with one file in the field fileField.</summary>
        public Page PostFileIn(string fileField, string url, string fileName, byte[] content, params string[] nameValues)
        {
            var form = new MultipartFormDataContent();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                form.Add(new StringContent(nameValues[i + 1]), nameValues[i]);
            }
            // The file part goes after the text fields, named by fileField and carrying the given
            // file name.
            form.Add(new ByteArrayContent(content), fileField, fileName);
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = form });
        }

        /// <summary>A file download: its bytes and its Content-Disposition header.</summary>
        public byte[] Download(string url, out string contentDisposition)
        {
            using (var response = _Client.GetAsync(url).Result)
            {
                contentDisposition = response.Content.Headers.ContentDisposition.ToString();
                return response.Content.ReadAsByteArrayAsync().Result;
            }
        }

        public Page Login(string userName, string password)
        {
            // The GET sets the antiforgery cookie in this client's container, and the matching
            // token is read from the form. Both are needed for the POST to validate.
            var token = Get("/_admin/login").Field("__RequestVerificationToken");
            return Post("/_admin/login", "__RequestVerificationToken", token, "UserName", userName, "Password", password, "RememberMe", "false");
        }

        private Page Send(HttpRequestMessage request)
        {
            using (var response = _Client.SendAsync(request).Result)
            {
                // OriginalString keeps a relative Location as the server sent it, so tests can
                // compare it with paths such as "/_admin". The body is read even for redirects.
                return new Page
                {
                    Status = (int)response.StatusCode,
                    Location = response.Headers.Location == null ? null : response.Headers.Location.OriginalString,
                    Html = response.Content.ReadAsStringAsync().Result
                };
            }
        }
    }

    public class Page
    {
        public int Status { get; set; }
        public string Location { get; set; }
        public string Html { get; set; }

        /// <summary>The value of the input with that name.</summary>
        public string Field(string name)
        {
            // The name attribute must come before value within the same tag. The value is returned
            // HTML-decoded, or null when there is no match.
            var match = Regex.Match(Html, "name=\"" + Regex.Escape(name) + "\"[^>]*value=\"([^\"]*)\"");
            return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
        }
    }

    /// <summary>Installs the started site once, as a new user would, before the site's tests run.</summary>
    public class InstalledSite
    {
        public InstalledSite()
        {
            var client = new SiteClient();
            // The connection string comes from GARNOLIA_SQL. The response is kept so that
            // SetupTests can check the redirect of this first install.
            FirstInstall = client.Post("/_admin/install",
                "ConnectionString", Environment.GetEnvironmentVariable("GARNOLIA_SQL"),
                "SAPassword", SiteClient.SA_PASSWORD, "SAPasswordConfirm", SiteClient.SA_PASSWORD, "Email", "sa@example.com");
        }

        public Page FirstInstall { get; private set; }
    }

    /// <summary>
    /// The empty class only ties the "Site" collection name to the InstalledSite fixture, so every
    /// test class marked with that collection shares one install.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<InstalledSite>
    {
    }
}

/*
 * Builds relative URLs for the admin area, site pages and error page from path constants, and
 * reads the current request back into an ElementData. Most builders format a pattern with a list
 * name, id or static name and then pass the string through GetRootFolderQuery, GetDataBaseQuery or
 * GetSourceQuery. Each helper appends one parameter and picks "?" or "&" depending on whether the
 * URL already has a query; empty arguments add nothing. The helpers encode differently: source is
 * form-encoded, root folder is escaped but keeps its slashes, and database names, list names and
 * ids go in as given.
 */
namespace GARNOLIA.API
{
    using System;
    using System.Linq;
    using System.Web.Routing;
    using System.Web;
    using GARNOLIA.API.Controllers;
    using System.Collections.Specialized;

    public class URLsBuilder
    {
        public const string URL_ADMIN = "/_admin";
        public const string URL_INSTALL = "/_admin/install";
        /// <summary>
        /// Takes the list static name; the edit and view patterns below take the list name first
        /// and the item id second.
        /// </summary>
        public static string URL_LIST_ITEMS_PATTERN = @"/_admin/list/allitems/{0}";
        public static string URL_ADD_LIST_ITEM_PATTERN = @"/_admin/list/additem/{0}";
        public static string URL_EDIT_LIST_ITEMS_PATTERN = @"/_admin/list/edititem/{0}/{1}";
        public static string URL_VIEW_LIST_ITEMS_PATTERN = @"/_admin/list/viewitem/{0}/{1}";
        public const string URL_ERROR_PATTERN = @"/error?errorId={0}";
        /// <summary>
        /// These fragments carry no leading separator; the helpers add "?" or "&amp;" in front of
        /// them.
        /// </summary>
        private const string URL_SOURCE_PATTERN = @"source={0}";
        private const string URL_ROOT_FOLDER_PATTERN = @"rootFolder={0}";

        /// <summary>
        /// The placeholders are list static name, database name and an already encoded source; the
        /// builders encode only the source.
        /// </summary>
        public const string URL_SITE_PAGES_ADD_ITEM_PATTERN = @"/SitePages/AddItem?listStaticName={0}&dataBaseName={1}&source={2}";

        public const string URL_SITE_PAGES_UPLOAD_ITEM_PATTERN = @"/SitePages/UploadItem?listStaticName={0}&dataBaseName={1}&source={2}";

        /// <summary>
        /// Combines URL_NEW_FOLDER_PATH with list and root folder. Because the result already holds
        /// "?", parameters added later start with "&amp;".
        /// </summary>
        public const string URL_NEW_FOLDER_PATTERN = @"{0}?listStaticName={1}&rootFolder={2}";


        public const string URL_NEW_FOLDER_PATH = @"/_admin/newfolder";

        public const string URL_PAGES = @"/_admin/pages";
        public static string URL_FILES_ITEMS_PATTERN = @"/_admin/files/allitems/{0}";
        public static string URL_ADD_DOCUMENT_LIBRARY_ITEM_PATTERN = @"/_admin/files/additem/{0}";
        public static string URL_EDIT_DOCUMENT_LIBRARY_ITEMS_PATTERN = @"/_admin/files/edititem/{0}/{1}";
        public static string URL_USER_IMAGES = @"/_admin/siteimages";
        public static string URL_ADD_USER_IMAGES = @"/_admin/siteimages/additem";
        public static string URL_USER_FILES = @"/_admin/sitefiles";
        public static string URL_ADD_USER_FILE = @"/_admin/sitefiles/additem";
        public const string URL_ADD_PAGE = @"/_admin/addpage";
        public const string URL_EDIT_PAGE_PATTERN = @"/_admin/editpage/{0}";


        public const string URL_MASTER_PAGE = @"/_admin/masterpage";
        public const string URL_LISTS = @"/_admin/lists";
        public const string URL_ADD_LIST = @"/_admin/addlist";
        /// <summary>
        /// Takes a numeric list id, not a list name.
        /// </summary>
        public const string URL_EDIT_LIST = @"/_admin/editlist/{0}";
        public static string URL_LIST_COLUMNS_PATTERN = @"/_admin/list/{0}/columns";
        public static string URL_ADD_LIST_COLUMN_PATTERN = @"/_admin/list/{0}/addcolumn";
        public static string URL_EDIT_LIST_COLUMN_PATTERN = @"/_admin/list/{0}/editcolumn/{1}";
        /// <summary>
        /// GetDataBaseQuery appends this without encoding the value.
        /// </summary>
        private const string URL_DATA_BASE_PATTERN = @"dataBaseName={0}";

        public const string URL_FILES = @"/_admin/documents";
        public const string URL_ADD_DOCUMENT_LIBRARY = @"/_admin/adddocument";
        public const string URL_EDIT_DOCUMENT_LIBRARY = @"/_admin/editdocument/{0}";

        public const string URL_ACCESS_DENIED = @"/accessdenied";

        public const string URL_SEO = @"/_admin/seo";

        public const string URL_CONFIG = @"/_admin/config";

        public const string URL_LOGIN = @"/_admin/login";

        public const string URL_LOGOFF = @"/_admin/logoff";

        public const string URL_USERS_ALL = @"/_admin/users";

        public const string URL_VIEW_USER_PATTERN = @"/_admin/viewuser/{0}";

        public const string URL_EDIT_USER_PATTERN = @"/_admin/edituser/{0}";

        public const string URL_ADD_USER = @"/_admin/adduser";

        public const string URD_EDIT_USER_PASSWORD_PATTERN = @"/_admin/edituserpassword/{0}";

        public const string URL_CART = @"/_admin/cart";

        public const string URL_MAIN_MENU = @"/_admin/menu";

        public const string URL_MAIN_MENU_ADD_ITEM = @"/_admin/menu/additem";

        public const string URL_MAIN_MENU_EDIT_ITEM_PATTERN = @"/_admin/menu/edititem/{0}";

        public const string URL_ADDITIONAL_MENU = @"/_admin/additionalmenu";

        public const string URL_ADDITIONAL_MENU_ADD_ITEM = @"/_admin/additionalmenu/additem";


        public const string URL_ADDITIONAL_MENU_EDIT_ITEM_PATTERN = @"/_admin/additionalmenu/edititem/{0}";
        public const string URL_LOGS = @"/_admin/logs";

        public const string URL_LIST_DATA_EXAMPLES_PATTERN = @"/_admin/listcode/lists/{0}";

        /// <summary>
        /// Begins with "?" and is appended directly, so it follows patterns that carry no query of
        /// their own.
        /// </summary>
        public const string URL_LIST_DATA_EXAMPLES_DATA_BASE_PATTERN = @"?dataBaseName={0}";

        public const string URL_LIST_DATA_EXAMPLES_DATA_LIBRARIES_PATTERN = @"/_admin/listcode/datalibraries/{0}";
        
        public const string URL_ALL_PATTERNS = @"/_admin/patterns";
        public const string URL_ADD_PATTERN = @"/_admin/addpattern";
        public const string URL_GET_PATTERN_PATTERN = @"/_admin/pattern/{0}";

        public const string URL_RESTORE_FROM_PATTERN = @"/_admin/restorefrompattern";

        

        /// <summary>
        /// The id is inserted without encoding, e.g. "5" gives "/error?errorId=5".
        /// </summary>
        public static string GetErrorURL(string errorId)
        {
            return string.Format(URL_ERROR_PATTERN, errorId);
        }

        /// <summary>
        /// Form encoding turns a return path "/a b?x=1" into "%2fa+b%3fx%3d1", so its own query
        /// cannot mix with the outer one.
        /// </summary>
        private static string GetSourceQuery(string source, string url)
        {
            if (!string.IsNullOrEmpty(source))
            {
                source = HttpUtility.UrlEncode(source);
                if (!url.Contains("?"))
                {
                    url += "?";
                }
                else
                {
                    url += "&";
                }
                url += string.Format(URL_SOURCE_PATTERN, source);
            }

            return url;
        }

        private static string GetRootFolderQuery(string rootFolder, string url)
        {
            // A null or empty folder leaves the URL unchanged.
            if (!string.IsNullOrEmpty(rootFolder))
            {
                if (!url.Contains("?"))
                {
                    url += "?";
                }
                else
                {
                    url += "&";
                }

                // EscapeDataString encodes every reserved character, and the encoded slashes are
                // then restored so the folder stays readable, e.g. "docs/my files" becomes
                // "docs/my%20files".
                rootFolder = Uri.EscapeDataString(rootFolder).Replace("%2F", "/");
                url += string.Format(URL_ROOT_FOLDER_PATTERN, rootFolder);
            }

            return url;
        }

        public static string GetSitePagesAddItem(string listStaticName, string dataBaseName)
        {
            // Outside a request HttpContext.Current is null, and an empty string is returned
            // instead of a link.
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                return GetSitePagesAddItem(HttpContext.Current.Request.Url, listStaticName, dataBaseName);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetSitePagesAddItem(string currentUrl, string listStaticName, string dataBaseName)
        {
            // A relative URL is resolved against a placeholder host so that it parses. An absolute
            // URL keeps its own host, which PathAndQuery drops anyway.
            Uri url = new Uri(new Uri(@"http://localhost"), currentUrl);

            return GetSitePagesAddItem(url, listStaticName, dataBaseName);
        }
        
        public static string GetSitePagesAddItem(Uri currentUrl, string listStaticName, string dataBaseName)
        {
            // Only path and query are kept, so "/catalog?page=2" becomes "%2fcatalog%3fpage%3d2"
            // once encoded.
            string source = currentUrl.PathAndQuery;

            source = HttpUtility.UrlEncode(source);

            // List and database names go into the URL unencoded.
            return string.Format(URL_SITE_PAGES_ADD_ITEM_PATTERN, listStaticName, dataBaseName, source);
        }

        public static string GetSitePagesUploadItem(string listStaticName, string dataBaseName)
        {
            // Resolves the current URL the same way as GetSitePagesAddItem and ends in the upload
            // pattern.
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                return GetSitePagesUploadItem(HttpContext.Current.Request.Url, listStaticName, dataBaseName);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetSitePagesUploadItem(string currentUrl, string listStaticName, string dataBaseName)
        {
            Uri url = new Uri(new Uri(@"http://localhost"), currentUrl);

            return GetSitePagesUploadItem(url, listStaticName, dataBaseName);
        }

        public static string GetSitePagesUploadItem(Uri currentUrl, string listStaticName, string dataBaseName)
        {
            string source = currentUrl.PathAndQuery;

            source = HttpUtility.UrlEncode(source);

            return string.Format(URL_SITE_PAGES_UPLOAD_ITEM_PATTERN, listStaticName, dataBaseName, source);
        }

        public static string GetNewFolderUrl(string listName, string dataBaseName, string rootFolder, string source)
        {
            // Here the root folder is form-encoded, slashes included ("a/b" becomes "a%2fb"),
            // unlike GetRootFolderQuery, which keeps them. The database name follows with "&",
            // then the source.
            string result = string.Format(URL_NEW_FOLDER_PATTERN, URL_NEW_FOLDER_PATH, HttpUtility.UrlEncode(listName), HttpUtility.UrlEncode(rootFolder));

            result = GetDataBaseQuery(dataBaseName, result);
            result = GetSourceQuery(source, result);

            return result;
        }

        public static string GetEditPageUrl(long pageId)
        {
            return string.Format(URL_EDIT_PAGE_PATTERN, pageId);
        }

        /// <summary>
        /// The edit pattern has no query, so the flag follows "?", e.g. page 42 gives
        /// "/_admin/editpage/42?isFullEdit=1".
        /// </summary>
        public static string GetFullEditPageUrl(long pageId)
        {
            string result = GetEditPageUrl(pageId);

            if (!result.Contains("?"))
            {
                result += "?";
            }
            else
            {
                result += "&";
            }

            result += "isFullEdit=1";

            return result;
        }

        public static string GetPagesUrl(string rootFolder)
        {
            // Without a folder the bare pages URL is returned.
            return GetRootFolderQuery(rootFolder, URL_PAGES);
        }

        public static string GetAddPageUrl(string rootFolder)
        {
            return GetRootFolderQuery(rootFolder, URL_ADD_PAGE);
        }

        public static string GetListsUrl(string dataBaseName)
        {
            string result = URL_LISTS;

            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetAddListUrl(string dataBaseName)
        {
            string result = URL_ADD_LIST;

            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetEditListUrl(int listId, string dataBaseName)
        {
            // The id fills the path, e.g. 7 with database "Shop" gives
            // "/_admin/editlist/7?dataBaseName=Shop".
            string result = string.Format(URL_EDIT_LIST, listId);

            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        private static string GetDataBaseQuery(string dataBaseName, string url)
        {
            // Null or empty names add nothing, so callers can pass an optional database.
            if (!string.IsNullOrEmpty(dataBaseName))
            {
                if (!url.Contains("?"))
                {
                    url += "?";
                }
                else
                {
                    url += "&";
                }
                url += string.Format(URL_DATA_BASE_PATTERN, dataBaseName);
            }

            return url;
        }

        public static string GetListItemsUrl(string listName, string dataBaseName, string rootFolder)
        {
            string result = string.Format(URL_LIST_ITEMS_PATTERN, listName);
            // The folder goes before the database, so both together give
            // "/_admin/list/allitems/Books?rootFolder=a/b&dataBaseName=Main".
            result = GetRootFolderQuery(rootFolder, result);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetAddListItemUrl(string listName, string dataBaseName, string rootFolder)
        {
            string result = string.Format(URL_ADD_LIST_ITEM_PATTERN, listName);
            result = GetRootFolderQuery(rootFolder, result);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetEditListItemUrl(string listName, object id, string dataBaseName)
        {
            // A null id yields an empty string; any other id uses ToString, e.g. a long 15 becomes
            // "15".
            if (id != null)
            {
                return GetEditListItemUrl(listName, id.ToString(), dataBaseName);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetEditListItemUrl(string listName, string id, string dataBaseName)
        {
            // Neither the list name nor the id is encoded.
            string result = string.Format(URL_EDIT_LIST_ITEMS_PATTERN, listName, id);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetViewListItemUrl(string listName, object id, string dataBaseName)
        {
            if (id != null)
            {
                return GetViewListItemUrl(listName, id.ToString(), dataBaseName);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetViewListItemUrl(string listName, string id, string dataBaseName)
        {
            string result = string.Format(URL_VIEW_LIST_ITEMS_PATTERN, listName, id);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetFilesUrl(string dataBaseName)
        {
            string result = URL_FILES;

            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetAddDocumentLibraryUrl(string dataBaseName)
        {
            string result = URL_ADD_DOCUMENT_LIBRARY;

            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetEditDocumentLibraryUrl(int listId, string dataBaseName)
        {
            string result = string.Format(URL_EDIT_DOCUMENT_LIBRARY, listId);

            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetDocumentLibraryItemsUrl(string listName, string dataBaseName, string rootFolder)
        {
            // Same order as the list items URL: folder first, then database.
            string result = string.Format(URL_FILES_ITEMS_PATTERN, listName);
            result = GetRootFolderQuery(rootFolder, result);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetAddDocumentLibraryItemUrl(string listName, string dataBaseName, string rootFolder)
        {
            string result = string.Format(URL_ADD_DOCUMENT_LIBRARY_ITEM_PATTERN, listName);
            result = GetRootFolderQuery(rootFolder, result);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetEditDocumentLibraryItemUrl(string listName, object id, string dataBaseName)
        {
            // A null id yields an empty string.
            if (id != null)
            {
                return GetEditDocumentLibraryItemUrl(listName, id.ToString(), dataBaseName);
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetEditDocumentLibraryItemUrl(string listName, string id, string dataBaseName)
        {
            string result = string.Format(URL_EDIT_DOCUMENT_LIBRARY_ITEMS_PATTERN, listName, id);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetUserImagesUrl(string rootFolder)
        {
            // Site images and files take only a folder; GetCurrentElementData later fixes their
            // library from the path prefix.
            return GetRootFolderQuery(rootFolder, URL_USER_IMAGES);
        }

        public static string GetAddUserImagesUrl(string rootFolder)
        {
            return GetRootFolderQuery(rootFolder, URL_ADD_USER_IMAGES);
        }

        public static string GetUserFilesUrl(string rootFolder)
        {
            return GetRootFolderQuery(rootFolder, URL_USER_FILES);
        }

        public static string GetAddUserFilesUrl(string rootFolder)
        {
            return GetRootFolderQuery(rootFolder, URL_ADD_USER_FILE);
        }
        public static string GetListColumnsUrl(string listName, string dataBaseName)
        {
            string result = string.Format(URL_LIST_COLUMNS_PATTERN, listName);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetAddListColumnUrl(string listName, string dataBaseName)
        {
            string result = string.Format(URL_ADD_LIST_COLUMN_PATTERN, listName);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetEditListColumnUrl(string listName, string dataBaseName, string columnName)
        {
            // The column name goes second in the path, after the list name.
            string result = string.Format(URL_EDIT_LIST_COLUMN_PATTERN, listName, columnName);
            result = GetDataBaseQuery(dataBaseName, result);

            return result;
        }

        public static string GetViewUserUrl(long userId)
        {
            return string.Format(URL_VIEW_USER_PATTERN, userId);
        }

        public static string GetEditUserUrl(long userId)
        {
            return string.Format(URL_EDIT_USER_PATTERN, userId);
        }

        public static string GetEditUserPasswordUrl(long userId)
        {
            return string.Format(URD_EDIT_USER_PASSWORD_PATTERN, userId);
        }

       
       
        public static string GetEditMainMenuUrl(long itemId)
        {
            return string.Format(URL_MAIN_MENU_EDIT_ITEM_PATTERN, itemId);
        }

        public static string GetEditAdditionalMenuUrl(long itemId)
        {
            return string.Format(URL_ADDITIONAL_MENU_EDIT_ITEM_PATTERN, itemId);
        }

        public static string GetListDataWebPartExamplesUrl(string dataBaseName, string listStaticName)
        {
            string result = string.Format(URL_LIST_DATA_EXAMPLES_PATTERN, listStaticName);

            // The database parameter is added only when a name is given, and without encoding.
            if (!string.IsNullOrEmpty(dataBaseName))
            {
                result += string.Format(URL_LIST_DATA_EXAMPLES_DATA_BASE_PATTERN, dataBaseName);
            }


            return result;
        }

        public static string GetListDataWebPartDataLibrariesExamplesUrl(string dataBaseName, string listStaticName)
        {
            string result = string.Format(URL_LIST_DATA_EXAMPLES_DATA_LIBRARIES_PATTERN, listStaticName);

            if (!string.IsNullOrEmpty(dataBaseName))
            {
                result += string.Format(URL_LIST_DATA_EXAMPLES_DATA_BASE_PATTERN, dataBaseName);
            }


            return result;
        }

        public static string GetGetPatternUrl(string pattern)
        {
            // The pattern name fills the path unencoded.
            return string.Format(URL_GET_PATTERN_PATTERN, pattern);
        }

        public static ElementData GetCurrentElementData()
        {
            // Requires a current HTTP request; route values and the query string are both read
            // from it.
            Uri currentUri = HttpContext.Current.Request.Url;
            RouteData routeData = RouteInfo.GetRouteData(currentUri);

            // ParseQueryString decodes values, so a folder sent as "a%20b/c" is read back as "a
            // b/c".
            NameValueCollection currentUriQuery = HttpUtility.ParseQueryString(currentUri.Query);

            ElementData result = new ElementData();
            result.DataBaseName = currentUriQuery["dataBaseName"];
            // A list name in the route takes precedence over one in the query. The item id comes
            // only from the route and is empty when absent.
            result.ListName = routeData.Values["listStaticName"] != null ? routeData.Values["listStaticName"].ToString() : currentUriQuery["listStaticName"];
            result.RootFolder = currentUriQuery["rootFolder"];
            result.ItemId = routeData.Values["itemId"] != null ? routeData.Values["itemId"].ToString() : string.Empty;
                       

            // These path tests run after the generic reads and override them. They are
            // case-sensitive prefix tests, so "/_admin/SiteImages" does not match. Site images and
            // site files map to fixed lists in UserDocumentLibrary whatever the query says.
            if (currentUri.AbsolutePath.StartsWith("/_admin/siteimages") || currentUri.AbsolutePath.StartsWith("/_admin/siteimages/additem"))
            {
                result.DataBaseName = "UserDocumentLibrary";
                result.ListName = "SiteImages";
            }

            if (currentUri.AbsolutePath.StartsWith("/_admin/sitefiles") || currentUri.AbsolutePath.StartsWith("/_admin/sitefiles/additem"))
            {
                result.DataBaseName = "UserDocumentLibrary";
                result.ListName = "SiteDocuments";
            }

            if (currentUri.AbsolutePath.StartsWith(URL_PAGES) || currentUri.AbsolutePath.StartsWith(URL_ADD_PAGE) || currentUri.AbsolutePath.StartsWith("/_admin/editpage"))
            {
                // Page admin paths point at the Pages list in SystemDataLibrary even when the
                // query names another database.
                result.DataBaseName = "SystemDataLibrary";
                result.ListName = "Pages";
            }


            if (currentUri.AbsolutePath.StartsWith("/_admin/list/allitems") || 
                currentUri.AbsolutePath.StartsWith("/_admin/list/additem") || 
                currentUri.AbsolutePath.StartsWith("/_admin/list/edititem") || 
                currentUri.AbsolutePath.StartsWith("/_admin/list/viewitem"))
            {
                // For list item pages the database from the query is kept; only a missing one
                // defaults to UserDataLibrary.
                if (string.IsNullOrEmpty(result.DataBaseName))
                {
                    result.DataBaseName = "UserDataLibrary";
                }
            }

            if (currentUri.AbsolutePath.StartsWith("/_admin/files/allitems") || 
                currentUri.AbsolutePath.StartsWith("/_admin/files/additem") || 
                currentUri.AbsolutePath.StartsWith("/_admin/files/edititem"))
            {
                // File item pages likewise default to UserDocumentLibrary only when the query
                // gives no database.
                if (string.IsNullOrEmpty(result.DataBaseName))
                {
                    result.DataBaseName = "UserDocumentLibrary";
                }
            }

            return result;
        }


    }
}

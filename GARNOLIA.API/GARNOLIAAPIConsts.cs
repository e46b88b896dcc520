/*
 * Gathers the fixed names, titles and column types of the system lists and document libraries, the
 * String.Format templates that build file paths, URLs, log entries, robots.txt and sitemap.xml
 * text, the message texts, the admin and site routes, and the HTML tag and attribute names used by
 * web parts. Name constants are meant to be fed into the matching templates, for example
 * PATTERN_FILE_NAME_PATTERN with PATTERN_FILE_EXTENSION. Route entries, column and library
 * descriptors and the grouping arrays are static readonly objects, and they are initialised in the
 * order written. ALL_SYSTEM_ROUTES and SA_ROUTES would therefore hold null for any route field
 * declared below them. Optional route segments default to NOT_SET_ROUTE_DATA or
 * NOT_SET_ROUTE_DATA_INT.
 */
using GARNOLIA.Common;
using GARNOLIA.DataBase;
using System;
using System.IO;
using System.Web.Configuration;
using GARNOLIA.API;

namespace GARNOLIA.API
{
    /// <summary>
    /// Holds only const and static readonly members. A const value is copied into every assembly
    /// compiled against it, so changing one means rebuilding those assemblies, while static
    /// readonly values are read at run time.
    /// </summary>
    public class GARNOLIAAPIConsts
    {
        /// <summary>
        /// Anchored at both ends, so the whole name must be digits and lowercase Latin letters:
        /// "page1" matches, "Page1" and "my-page" do not. Because of the * quantifier an empty
        /// string also matches. The doubled backslash is C# escaping for a single \d, which in .NET
        /// without RegexOptions.ECMAScript also accepts non-ASCII Unicode digits.
        /// </summary>
        public const String REGEX_STATIC_NAME = "^[\\da-z]*$";//строка для валидации статического имени документа

        /// <summary>
        /// Document columns come as triples of static name, display title and SQLColumnType.
        /// ALL_DOCUMENT_COLUMN_NAMES bundles the four triples, so a new document column needs both
        /// a triple here and an entry in that array.
        /// </summary>
        public const String DOCUMENT_COLUMN_URL_NAME = "FileURL";
        public const String DOCUMENT_COLUMN_URL_TITLE = "Ссылка";
        public const SQLColumnType DOCUMENT_COLUMN_URL_TYPE = SQLColumnType.Url;

        /// <summary>
        /// The file path column has its own triple but uses the same SQLColumnType as the URL
        /// column. It is listed last in ALL_DOCUMENT_COLUMN_NAMES although it is declared second.
        /// </summary>
        public const String DOCUMENT_COLUMN_FILEPATH_NAME = "FilePath";
        public const String DOCUMENT_COLUMN_FILEPATH_TITLE = "Путь к файлу";
        public const SQLColumnType DOCUMENT_COLUMN_FILEPATH_TYPE = SQLColumnType.Url;

        public const String DOCUMENT_COLUMN_NAME_NAME = "Name";
        public const String DOCUMENT_COLUMN_NAME_TITLE = "Название";
        /// <summary>
        /// The name column uses the same SQLColumnType as the URL and path columns, while the
        /// description column below uses Text.
        /// </summary>
        public const SQLColumnType DOCUMENT_COLUMN_NAME_TYPE = SQLColumnType.Url;

        public const String DOCUMENT_COLUMN_DESCRIPTION_NAME = "Description";
        public const String DOCUMENT_COLUMN_DESCRIPTION_TITLE = "Описание";
        public const SQLColumnType DOCUMENT_COLUMN_DESCRIPTION_TYPE = SQLColumnType.Text;

        /// <summary>
        /// format
        /// {0} - files dir
        /// {1} - file name
        /// </summary>
        public const String DOCUMENT_FILE_NAME_PATTERN = "{0}/{1}";

        /// <summary>
        /// format
        /// {0} - files dir url
        /// {1} - file name
        /// </summary>
        public const String DOCUMENT_FILE_URL_PATTERN = "{0}/{1}";

        /// <summary>
        /// format
        /// {0} - root name
        /// {1} - library name
        /// {2} - file name
        /// </summary>
        public const String DOCUMENT_FILES_DIR_URL_PATTERN = "{0}/{1}/{2}";
        /// <summary>
        /// format
        /// {0} - root dir
        /// {1} - list id
        /// {2} - files dir name
        /// </summary>
        public const String LIST_FILES_DIR_PATTERN = "{0}/{1}/{2}";
        /// <summary>
        /// format
        /// {0} - root dir
        /// {1} - files dir name
        /// </summary>
        public const String DATABASE_FILES_DIR_PATTERN = "{0}/{1}";

        /// <summary>
        /// Each of the four image and document lists pairs an ASCII static name with a Russian
        /// display title. The title is separate text, so editing it leaves the static name
        /// unchanged.
        /// </summary>
        public const String SITE_IMAGES_LIST_NAME = "SiteImages";
        public const String SITE_IMAGES_LIST_TITLE = "Изображения";

        public const String SYSTEM_IMAGES_LIST_NAME = "SystemImages";
        public const String SYSTEM_IMAGES_LIST_TITLE = "Системные изображения";

        public const String SITE_DOCUMENTS_LIST_NAME = "SiteDocuments";
        public const String SITE_DOCUMENTS_LIST_TITLE = "Файлы";

        public const String SYSTEM_DOCUMENTS_LIST_NAME = "SystemDocuments";
        public const String SYSTEM_DOCUMENTS_LIST_TITLE = "Системные файлы";

        /// <summary>
        /// Relative path that already contains the Logs subfolder. Joined to a root through
        /// LOG_FILE_NAME_PATTERN, a root "R" gives "R/Logs/log.txt".
        /// </summary>
        public const String LOG_FILE_NAME = "Logs/log.txt";
        /// <summary>
        /// Like the other "{0}/{1}" templates, it inserts exactly one forward slash and does not
        /// inspect its arguments, so a root that already ends in "/" yields "R//Logs/log.txt".
        /// </summary>
        public const String LOG_FILE_NAME_PATTERN = "{0}/{1}";
        public const int LOG_MAX_ARHIVE_FILES = 100;
        /// <summary>
        /// 5242880 equals 5 × 1024 × 1024. It is declared long, the same type as FileInfo.Length,
        /// so it can be compared with file lengths without conversion.
        /// </summary>
        public const long LOG_FILE_SIZE = 5242880L;
        /// <summary>
        /// Joins three values with a space and CRLF after each of the first two: "a", "b", "c"
        /// gives "a \r\nb \r\nc". CUSTOM_ERROR_PATTERN further down has the same shape without the
        /// spaces.
        /// </summary>
        public const String LOG_CUSTOM_ERROR_PATTERN = "{0} \r\n{1} \r\n{2}";
        /// <summary>
        /// Counts only. Three is the number of log files and 5000 the number of lines, as their
        /// names state.
        /// </summary>
        public const int SHOW_LOG_FILES = 3;
        public const int SHOW_LOG_LINES = 5000;
        /// <summary>
        /// Includes the leading dot, unlike PATTERN_FILE_EXTENSION, whose templates add the dot
        /// themselves. Path.GetExtension("log.txt") returns ".txt", so the two compare directly.
        /// </summary>
        public const String LOG_FILE_EXTENTIONS = ".txt";

        /// <summary>
        /// The login name and the password have the same value, "sa". Being consts, both are
        /// compiled into every caller.
        /// </summary>
        public const String SA_LOGIN_NAME = "sa";
        public const String SA_PASSWORD = "sa";

        /// <summary>
        /// Users list schema: a static name plus four column triples. The column titles are English
        /// while the list title is Russian.
        /// </summary>
        public const String USERS_LIST_NAME = "Users";
        public const String USERS_LIST_TITLE = "Пользователи";
        public const String USERS_COLUMN_USERNAME_NAME = "UserName";
        public const String USERS_COLUMN_USERNAME_TITLE = "Username";
        public const SQLColumnType USERS_COLUMN_USERNAME_TYPE = SQLColumnType.Url;
        /// <summary>
        /// The password column uses the same SQLColumnType as the user name and email columns.
        /// Roles below is the only Text column of the four.
        /// </summary>
        public const String USERS_COLUMN_PASSWORD_NAME = "Password";
        public const String USERS_COLUMN_PASSWORD_TITLE = "Password";
        public const SQLColumnType USERS_COLUMN_PASSWORD_TYPE = SQLColumnType.Url;
        public const String USERS_COLUMN_ROLES_NAME = "Roles";
        public const String USERS_COLUMN_ROLES_TITLE = "Roles";
        public const SQLColumnType USERS_COLUMN_ROLES_TYPE = SQLColumnType.Text;
        /// <summary>
        /// The email constants lack the COLUMN_ infix used by the other user columns, so a search
        /// for USERS_COLUMN_ misses them.
        /// </summary>
        public const String USERS_EMAIL_NAME = "Email";
        public const String USERS_EMAIL_TITLE = "Email";
        public const SQLColumnType USERS_EMAIL_TYPE = SQLColumnType.Url;

        /// <summary>
        /// Two menu list names are declared, but there is only one MENU_COLUMN_* set of column
        /// triples for both.
        /// </summary>
        public const String MAIN_MENU_LIST_NAME = "MainMenu";
        public const String MAIN_MENU_LIST_TITLE = "Главное меню";
        public const String ADDITIONAL_MENU_LIST_NAME = "AdditionalMenu";
        public const String ADDITIONAL_MENU_LIST_TITLE = "Дополнительное меню";
        public const String MENU_COLUMN_ITEM_NAME = "Item";
        public const String MENU_COLUMN_ITEM_TITLE = "Item";
        public const SQLColumnType MENU_COLUMN_ITEM_TYPE = SQLColumnType.Url;
        public const String MENU_COLUMN_ITEM_URL_NAME = "ItemUrl";
        public const String MENU_COLUMN_ITEM_URL_TITLE = "Item url";
        public const SQLColumnType MENU_COLUMN_ITEM_URL_TYPE = SQLColumnType.Url;
        /// <summary>
        /// Typed ListItemId, so its value refers to an item id rather than free text. It is the
        /// only menu column of that type.
        /// </summary>
        public const String MENU_COLUMN_PARENT_ITEM_ID_NAME = "ParentItemId";
        public const String MENU_COLUMN_PARENT_ITEM_ID_TITLE = "Parent item id";
        public const SQLColumnType MENU_COLUMN_PARENT_ITEM_ID_TYPE = SQLColumnType.ListItemId;
        /// <summary>
        /// ORDER is a reserved word in SQL, so this column name must be quoted wherever it is
        /// written into a query by hand. Its type is ListItemNumber.
        /// </summary>
        public const String MENU_COLUMN_ORDER_NAME = "Order";
        public const String MENU_COLUMN_ORDER_TITLE = "Order";
        public const SQLColumnType MENU_COLUMN_ORDER_TYPE = SQLColumnType.ListItemNumber;

        public const String PAGES_LIST_NAME = "Pages";
        public const String PAGES_LIST_TITLE = "Страницы сайта";
        /// <summary>
        /// The static name is "StaticName" but its title is "Name". Lookups must use the _NAME
        /// value, not the title.
        /// </summary>
        public const String PAGES_COLUMN_STATICNAME_NAME = "StaticName";
        public const String PAGES_COLUMN_STATICNAME_TITLE = "Name";
        public const SQLColumnType PAGES_COLUMN_STATICNAME_TYPE = SQLColumnType.Url;
        public const String PAGES_COLUMN_TITLE_NAME = "Title";
        public const String PAGES_COLUMN_TITLE_TITLE = "Title";
        public const SQLColumnType PAGES_COLUMN_TITLE_TYPE = SQLColumnType.Url;
        /// <summary>
        /// PAGE_NOT_FOUND_BY_URL_PATTERN and PAGES_URL_EXISTS_PATTERN are the message texts that
        /// refer to this page value.
        /// </summary>
        public const String PAGES_COLUMN_URL_NAME = "Url";
        public const String PAGES_COLUMN_URL_TITLE = "Url";
        public const SQLColumnType PAGES_COLUMN_URL_TYPE = SQLColumnType.Url;
        public const String PAGES_COLUMN_HEAD_NAME = "Head";
        public const String PAGES_COLUMN_HEAD_TITLE = "Head";
        public const SQLColumnType PAGES_COLUMN_HEAD_TYPE = SQLColumnType.Text;
        /// <summary>
        /// MainContent and Content1 to Content7 give eight Text columns. The SECTION_PAGE_* names
        /// at the end pair with them one to one by number, in camel case.
        /// </summary>
        public const String PAGES_COLUMN_MAIN_CONTENT_NAME = "MainContent";
        public const String PAGES_COLUMN_MAIN_CONTENT_TITLE = "MainContent";
        public const SQLColumnType PAGES_COLUMN_MAIN_CONTENT_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_1_NAME = "Content1";
        public const String PAGES_COLUMN_CONTENT_1_TITLE = "Content1";
        public const SQLColumnType PAGES_COLUMN_CONTENT_1_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_2_NAME = "Content2";
        public const String PAGES_COLUMN_CONTENT_2_TITLE = "Content2";
        public const SQLColumnType PAGES_COLUMN_CONTENT_2_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_3_NAME = "Content3";
        public const String PAGES_COLUMN_CONTENT_3_TITLE = "Content3";
        public const SQLColumnType PAGES_COLUMN_CONTENT_3_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_4_NAME = "Content4";
        public const String PAGES_COLUMN_CONTENT_4_TITLE = "Content4";
        public const SQLColumnType PAGES_COLUMN_CONTENT_4_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_5_NAME = "Content5";
        public const String PAGES_COLUMN_CONTENT_5_TITLE = "Content5";
        public const SQLColumnType PAGES_COLUMN_CONTENT_5_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_6_NAME = "Content6";
        public const String PAGES_COLUMN_CONTENT_6_TITLE = "Content6";
        public const SQLColumnType PAGES_COLUMN_CONTENT_6_TYPE = SQLColumnType.Text;
        public const String PAGES_COLUMN_CONTENT_7_NAME = "Content7";
        public const String PAGES_COLUMN_CONTENT_7_TITLE = "Content7";
        public const SQLColumnType PAGES_COLUMN_CONTENT_7_TYPE = SQLColumnType.Text;
        /// <summary>
        /// Query parameter name checked against PAGES_FULL_EDIT_VALUE.
        /// </summary>
        public const String PAGES_FULL_EDIT_PARAM = "isFullEdit";
        /// <summary>
        /// Compared as a string, so only the exact text "1" equals it; "true" or "01" do not.
        /// </summary>
        public const String PAGES_FULL_EDIT_VALUE = "1";

        /// <summary>
        /// Mixed case, so it would not satisfy REGEX_STATIC_NAME, which accepts only lowercase
        /// letters and digits. Unlike the list constants below, it has no title or type.
        /// </summary>
        public const String MASTER_PAGE_MAIN_NAME = "MasterPageMain";
        /// <summary>
        /// Master pages use three column triples: StaticName, Head and Content. The StaticName and
        /// Head strings are the same as the Pages columns, but they are separate constants, so
        /// either set can change alone.
        /// </summary>
        public const String MASTERPAGES_LIST_NAME = "MasterPages";
        public const String MASTERPAGES_LIST_TITLE = "Шаблоны страниц";
        public const String MASTERPAGES_COLUMN_STATICNAME_NAME = "StaticName";
        public const String MASTERPAGES_COLUMN_STATICNAME_TITLE = "Name";
        public const SQLColumnType MASTERPAGES_COLUMN_STATICNAME_TYPE = SQLColumnType.Url;
        public const String MASTERPAGES_COLUMN_HEAD_NAME = "Head";
        public const String MASTERPAGES_COLUMN_HEAD_TITLE = "Head";
        public const SQLColumnType MASTERPAGES_COLUMN_HEAD_TYPE = SQLColumnType.Text;
        public const String MASTERPAGES_COLUMN_CONTENT_NAME = "Content";
        public const String MASTERPAGES_COLUMN_CONTENT_TITLE = "Content";
        public const SQLColumnType MASTERPAGES_COLUMN_CONTENT_TYPE = SQLColumnType.Text;

        /// <summary>
        /// These four names are the ones paired with a DataBaseType in
        /// CUSTOM_DATA_BASES_NAMES_DEFAULT; two of them are documents and two are data. The two
        /// user names also make up USERS_DATA_BASES.
        /// </summary>
        public const string SYSTEM_DOCUMENT_LIBRARY_NAME = "SystemDocumentLibrary";//имя системной документной библиотеки
        public const string SYSTEM_DATA_LIBRARY_NAME = "SystemDataLibrary";//имя системной библиотеки данных
        public const String USER_DOCUMENT_LIBRARY_NAME = "UserDocumentLibrary";//имя пользовательской документной библиотеки
        public const String USER_DATA_LIBRARY_NAME = "UserDataLibrary";//имя пользовательской библиотеки данных

        /// <summary>
        /// Three parts separated by CRLF with no trailing separator: "x", "y", "z" gives
        /// "x\r\ny\r\nz".
        /// </summary>
        public const String CUSTOM_ERROR_PATTERN = "{0}\r\n{1}\r\n{2}";
        /// <summary>
        /// Each *_PATTERN message takes its argument at {0}. String.Format throws FormatException
        /// when no argument is supplied for an index in the template.
        /// </summary>
        public const String PAGE_NOT_FOUND_PATTERN = "Page '{0} not fount.";
        public const String PAGE_NOT_FOUND_BY_URL_PATTERN = "Page with url '{0} not fount.";
        public const String MASTER_PAGE_NOT_FOUND_PATTERN = "Page '{0} not fount.";
        public const String IMAGE_NOT_FOUND_PATTERN = "Image '{0} not fount.";
        public const String FILE_NOT_FOUND_PATTERN = "File '{0} not fount.";
        public const String USER_NOT_FOUND_PATTERN = "User '{0} not fount.";
        public const String LIST_IS_NOT_DOCUMENTS_PATTERN = "List '{0} is not documents.";
        public const String FILES_DIRECTORY_IS_BAD_PATTERN = "Directory '{0} not found and not created.";
        public const String CLASS_NOT_HAVE_DEFAULT_CONSTRUCTOR_PATTERN = "Class '{0}' not have default constructor.";
        /// <summary>
        /// The messages without placeholders are used as they stand. They contain no braces, so
        /// passing one through String.Format leaves it unchanged.
        /// </summary>
        public const String CONNECTION_STRING_EMPTY = "Connection strng empty.";
        public const String RESTORE_QUERY_FILE_NOT_EXISTS = "Restore query file not exists.";
        /// <summary>
        /// Takes two arguments: {0} is the query text and {1} the file. Braces inside the query are
        /// harmless because they arrive as an argument, not as part of the template.
        /// </summary>
        public const String RESTORE_ERROR_PATTERN = "Could not restore from backup by query\r\n '{0}'\r\n from file '{1}'";
        public const String ITEM_ALREADY_ADDED = "Item already added";
        public const String SA_EXISTS = "SA user already exists";
        public const String SA_NOT_EXISTS = "SA user not exists";
        /// <summary>
        /// Data and document library messages take the library name at {0}. Note the mixed-case
        /// "Library" inside the constant names when searching for them.
        /// </summary>
        public const String DATA_Library_NOT_EXISTS_PATTERN = "Data Library '{0}' not exists.";
        public const String DOCUMENT_Library_NOT_EXISTS_PATTERN = "Document Library '{0}' not exists.";
        public const String PAGES_URL_EXISTS_PATTERN = "Page with url '{0}' exists.";
        public const String MENU_NOT_FOUND_PATTERN = "Menu '{0} not fount.";

        //ALL URL ROUTES NAMES

        public const String NOT_SET_ROUTE_DATA = "no-data";
        /// <summary>
        /// A string, not an int, because route defaults are carried as text: int.Parse("-1000")
        /// gives -1000. It is the default placed on every itemId and userId segment, while
        /// NOT_SET_ROUTE_DATA is used for listStaticName, columnName and pattern.
        /// </summary>
        public const String NOT_SET_ROUTE_DATA_INT = "-1000";

        /// <summary>
        /// Every admin route template below starts with this prefix, and
        /// SYSTEM_URL_START_ADMIN_PAGE uses it as its full template.
        /// </summary>
        public const String ADMIN_START_URL = "/_admin";
        /// <summary>
        /// The PATH_* values repeat the fixed part of the matching SYSTEM_URL_* templates, which
        /// are written as separate literals, so editing one without the other makes them disagree.
        /// Appending "/news" to this value gives a URL matching
        /// "/_admin/list/allitems/{listStaticName}".
        /// </summary>
        public const String PATH_ALL_LIST_ITEMS = "/_admin/list/allitems";
        public const String PATH_ADD_LIST_ITEM = "/_admin/list/additem";
        /// <summary>
        /// Edit and view item routes need two further segments: this value plus "/news/5" matches
        /// "/_admin/list/edititem/{listStaticName}/{itemId}", with itemId "5".
        /// </summary>
        public const String PATH_EDIT_LIST_ITEM = "/_admin/list/edititem";
        public const String PATH_VIEW_LIST_ITEM = "/_admin/list/viewitem";
        /// <summary>
        /// File library paths follow the same scheme as list items, under /_admin/files: one
        /// segment for the list name, and two for edit.
        /// </summary>
        public const String PATH_ALL_FILES_ITEMS = "/_admin/files/allitems";
        /// <summary>
        /// The plural "ITEMS" matches the name SYSTEM_URL_ADD_FILE_ITEMS, while the edit constant
        /// uses "FILES_ITEM".
        /// </summary>
        public const String PATH_ADD_FILE_ITEMS = "/_admin/files/additem";
        public const String PATH_EDIT_FILES_ITEM = "/_admin/files/edititem";
        /// <summary>
        /// Site image and site file routes take no parameters, so these paths equal the full
        /// templates of SYSTEM_URL_SITE_IMAGES and its neighbours.
        /// </summary>
        public const String PATH_SITE_IMAGES = "/_admin/siteimages";
        public const String PATH_ADD_SITE_IMAGE = "/_admin/siteimages/additem";
        public const String PATH_SITE_FILES = "/_admin/sitefiles";
        public const String PATH_ADD_SITE_FILE = "/_admin/sitefiles/additem";
        /// <summary>
        /// Also a complete template, identical to the one in SYSTEM_URL_ALL_PAGES.
        /// </summary>
        public const String PATH_ALL_PAGES = "/_admin/pages";
        public const String PATH_ADD_PAGE = "/_admin/addpage";
        /// <summary>
        /// This value plus "/7" matches "/_admin/editpage/{itemId}", with itemId "7".
        /// </summary>
        public const String PATH_EDIT_PAGE = "/_admin/editpage";
        /// <summary>
        /// This value plus "/" and a list name matches the SYSTEM_URL_LIST_CODE_LISTS template; the
        /// data library variant below works the same way.
        /// </summary>
        public const String PATH_LIST_CODE_LISTS = "/_admin/listcode/lists";
        public const String PATH_LIST_CODE_DATA_LIBRARIES = "/_admin/listcode/datalibraries";


        //анонимный класс хранит данные о пути и метода действия в классе
        public static readonly object SITE_PAGES_DEFAULTS = new { Controller = "SitePages", Action = "Index" };

        //пути и действия статических страниц

        //стартовая страница панели администратора
        public static readonly SiteRouteData SYSTEM_URL_START_ADMIN_PAGE = new SiteRouteData(ADMIN_START_URL, new { Controller = "Admin", Action = "Index" });
        //добавление папки
        public static readonly SiteRouteData SYSTEM_URL_NEW_FOLDER = new SiteRouteData("/_admin/newfolder", new { Controller = "Folders", Action = "AddFolder" });
        //все таблицы
        public static readonly SiteRouteData SYSTEM_URL_ALL_CONTENT = new SiteRouteData("/_admin/lists", new { Controller = "AdminLists", Action = "Index" });
        //добавить таблицу
        public static readonly SiteRouteData SYSTEM_URL_ADD_LIST = new SiteRouteData("/_admin/addlist", new { Controller = "AdminLists", Action = "AddList" });
        //редактировать таблицу
        public static readonly SiteRouteData SYSTEM_URL_EDIT_LIST = new SiteRouteData("/_admin/editlist/{itemId}", new { Controller = "AdminLists", Action = "EditList", itemId = NOT_SET_ROUTE_DATA_INT });
        //показать колонки списка
        public static readonly SiteRouteData SYSTEM_URL_LIST_COLUMNS = new SiteRouteData("/_admin/list/{listStaticName}/columns", new { Controller = "AdminListColumns", Action = "Index", listStaticName = NOT_SET_ROUTE_DATA });
        //добавить колонку в таблицу
        public static readonly SiteRouteData SYSTEM_URL_ADD_LIST_COLUMN = new SiteRouteData("/_admin/list/{listStaticName}/addcolumn", new { Controller = "AdminListColumns", Action = "AddColumn", listStaticName = NOT_SET_ROUTE_DATA });
        //редактирование колонки таблицы
        public static readonly SiteRouteData SYSTEM_URL_EDIT_LIST_COLUMN = new SiteRouteData("/_admin/list/{listStaticName}/editcolumn/{columnName}", new { Controller = "AdminListColumns", Action = "EditColumn", listStaticName = NOT_SET_ROUTE_DATA, columnName = NOT_SET_ROUTE_DATA });
        //показать все записи таблицы
        public static readonly SiteRouteData SYSTEM_URL_ALL_LIST_ITEMS = new SiteRouteData("/_admin/list/allitems/{listStaticName}", new { Controller = "AdminListItems", Action = "Index", listStaticName = NOT_SET_ROUTE_DATA });
        //добавить запись в таблицу
        public static readonly SiteRouteData SYSTEM_URL_ADD_LIST_ITEM = new SiteRouteData("/_admin/list/additem/{listStaticName}", new { Controller = "AdminListItems", Action = "AddItem", listStaticName = NOT_SET_ROUTE_DATA });
        //редактировать запись в таблицы
        public static readonly SiteRouteData SYSTEM_URL_EDIT_LIST_ITEM = new SiteRouteData("/_admin/list/edititem/{listStaticName}/{itemId}", new { Controller = "AdminListItems", Action = "EditItem", listStaticName = NOT_SET_ROUTE_DATA, itemId = NOT_SET_ROUTE_DATA_INT });
        //показать запись в таблице
        public static readonly SiteRouteData SYSTEM_URL_VIEW_LIST_ITEM = new SiteRouteData("/_admin/list/viewitem/{listStaticName}/{itemId}", new { Controller = "AdminListItems", Action = "ViewItem", listStaticName = NOT_SET_ROUTE_DATA, itemId = NOT_SET_ROUTE_DATA_INT });
        //показать все библиотеки документов
        public static readonly SiteRouteData SYSTEM_URL_ALL_DOCUMENT_LIBRARIES = new SiteRouteData("/_admin/documents", new { Controller = "AdminDocumentLibraries", Action = "Index" });
        //добавить библиотеку документов
        public static readonly SiteRouteData SYSTEM_URL_ADD_DOCUMENT_LIBRARY = new SiteRouteData("/_admin/adddocument", new { Controller = "AdminDocumentLibraries", Action = "AddList" });
        //редактировать библиотеку документов
        public static readonly SiteRouteData SYSTEM_URL_EDIT_DOCUMENT_LIBRARY = new SiteRouteData("/_admin/editdocument/{itemId}", new { Controller = "AdminDocumentLibraries", Action = "EditList", itemId = NOT_SET_ROUTE_DATA_INT });
        //показать все записи библиотеки документов
        public static readonly SiteRouteData SYSTEM_URL_ALL_FILES_ITEMS = new SiteRouteData("/_admin/files/allitems/{listStaticName}", new { Controller = "AdminFilesItems", Action = "Index", listStaticName = NOT_SET_ROUTE_DATA });
        //добавить запись в библиотеку документов
        public static readonly SiteRouteData SYSTEM_URL_ADD_FILE_ITEMS = new SiteRouteData("/_admin/files/additem/{listStaticName}", new { Controller = "AdminFilesItems", Action = "AddItem", listStaticName = NOT_SET_ROUTE_DATA });
        //редактировать запись в библиотеке документов
        public static readonly SiteRouteData SYSTEM_URL_EDIT_FILES_ITEM = new SiteRouteData("/_admin/files/edititem/{listStaticName}/{itemId}", new { Controller = "AdminFilesItems", Action = "EditItem", listStaticName = NOT_SET_ROUTE_DATA, itemId = NOT_SET_ROUTE_DATA_INT });
        //логин пользователя
        public static readonly SiteRouteData SYSTEM_URL_LOGIN = new SiteRouteData("/_admin/login", new { Controller = "AdminUsers", Action = "Login" });
        //показать всех пользователей
        public static readonly SiteRouteData SYSTEM_URL_ALL_USERS = new SiteRouteData("/_admin/users", new { Controller = "AdminUsers", Action = "Index" });
        //просмотр пользовател
        public static readonly SiteRouteData SYSTEM_URL_VIEW_USER = new SiteRouteData("/_admin/viewuser/{userId}", new { Controller = "AdminUsers", Action = "ViewUser", userId = NOT_SET_ROUTE_DATA_INT });
        //добавить пользователя
        public static readonly SiteRouteData SYSTEM_URL_ADD_USER = new SiteRouteData("/_admin/adduser", new { Controller = "AdminUsers", Action = "AddUser" });
        //редактировать пользователя
        public static readonly SiteRouteData SYSTEM_URL_EDIT_USER = new SiteRouteData("/_admin/edituser/{userId}", new { Controller = "AdminUsers", Action = "EditUser", userId = NOT_SET_ROUTE_DATA_INT });
        //редактировать пароль пользователя
        public static readonly SiteRouteData SYSTEM_URL_EDIT_USER_PASSWORD = new SiteRouteData("/_admin/edituserpassword/{userId}", new { Controller = "AdminUsers", Action = "EditUserPassword", userId = NOT_SET_ROUTE_DATA_INT });
        //отобразить конфигурацию
        public static readonly SiteRouteData SYSTEM_URL_CONFIG = new SiteRouteData("/_admin/config", new { Controller = "AdminConfig", Action = "Index" });
        //переустановить систему
        public static readonly SiteRouteData SYSTEM_URL_INSTALL = new SiteRouteData("/_admin/install", new { Controller = "AdminInstall", Action = "Index" });
        //перейти к сео параметрам
        public static readonly SiteRouteData SYSTEM_URL_SEO = new SiteRouteData("/_admin/seo", new { Controller = "AdminSEO", Action = "Index" });
        //отобразить изображения
        public static readonly SiteRouteData SYSTEM_URL_SITE_IMAGES = new SiteRouteData("/_admin/siteimages", new { Controller = "AdminSiteImages", Action = "Index" });
        //добавить изображение
        public static readonly SiteRouteData SYSTEM_URL_ADD_SITE_IMAGE = new SiteRouteData("/_admin/siteimages/additem", new { Controller = "AdminSiteImages", Action = "AddItem" });
        //отобразить файлы
        public static readonly SiteRouteData SYSTEM_URL_SITE_FILES = new SiteRouteData("/_admin/sitefiles", new { Controller = "AdminSiteFiles", Action = "Index" });
        //добавить файл
        public static readonly SiteRouteData SYSTEM_URL_ADD_SITE_FILE = new SiteRouteData("/_admin/sitefiles/additem", new { Controller = "AdminSiteFiles", Action = "AddItem" });
        //отобразить страницы мастер пейдж
        public static readonly SiteRouteData SYSTEM_URL_MASTERPAGE = new SiteRouteData("/_admin/masterpage", new { Controller = "AdminMasterPages", Action = "Index" });
        //отобразить страницы
        public static readonly SiteRouteData SYSTEM_URL_ALL_PAGES = new SiteRouteData("/_admin/pages", new { Controller = "AdminPages", Action = "Index" });
        //добавить страницу
        public static readonly SiteRouteData SYSTEM_URL_ADD_PAGE = new SiteRouteData("/_admin/addpage", new { Controller = "AdminPages", Action = "AddPage" });
        //редактировать страницу
        public static readonly SiteRouteData SYSTEM_URL_EDIT_PAGE = new SiteRouteData("/_admin/editpage/{itemId}", new { Controller = "AdminPages", Action = "EditPage", itemId = NOT_SET_ROUTE_DATA_INT });
        //отобразить меню
        public static readonly SiteRouteData SYSTEM_URL_MENU = new SiteRouteData("/_admin/menu", new { Controller = "AdminMenu", Action = "Index" });
        //добавить элемент меню
        public static readonly SiteRouteData SYSTEM_URL_MENU_ADD_ITEM = new SiteRouteData("/_admin/menu/additem", new { Controller = "AdminMenu", Action = "AddMainMenuItem" });
        //редактировать элемент меню
        public static readonly SiteRouteData SYSTEM_URL_MENU_EDIT_ITEM = new SiteRouteData("/_admin/menu/edititem/{itemId}", new { Controller = "AdminMenu", Action = "EditMainMenuItem", itemId = NOT_SET_ROUTE_DATA_INT });
        //отобразить дополнительное меню
        public static readonly SiteRouteData SYSTEM_URL_ADDITIONAL_MENU = new SiteRouteData("/_admin/additionalmenu", new { Controller = "AdminMenu", Action = "ShowAdditionalMenu" });
        //добавить элемент дополнительного меню
        public static readonly SiteRouteData SYSTEM_URL_ADDITIONAL_MENU_ADD_ITEM = new SiteRouteData("/_admin/additionalmenu/additem", new { Controller = "AdminMenu", Action = "AddAdditionalMenuItem" });
        //редактировать элемент дополнительного меню
        public static readonly SiteRouteData SYSTEM_URL_ADDITIONAL_MENU_EDIT_ITEM = new SiteRouteData("/_admin/additionalmenu/edititem/{itemId}", new { Controller = "AdminMenu", Action = "EditAdditionalMenuItem", itemId = NOT_SET_ROUTE_DATA_INT });
        //показать примеры отображений списка
        public static readonly SiteRouteData SYSTEM_URL_LIST_CODE_LISTS = new SiteRouteData("/_admin/listcode/lists/{listStaticName}", new { Controller = "ListDataWebPartExamples", Action = "Index", listStaticName = NOT_SET_ROUTE_DATA });
        //показать примеры отображение библиотеки документов
        public static readonly SiteRouteData SYSTEM_URL_LIST_CODE_DATA_LIBRARIES = new SiteRouteData("/_admin/listcode/datalibraries/{listStaticName}", new { Controller = "ListDataWebPartExamples", Action = "DataLibraries", listStaticName = NOT_SET_ROUTE_DATA });
        //показать все шаблоны сайта
        public static readonly SiteRouteData SYSTEM_URL_ALL_PATTERNS = new SiteRouteData("/_admin/patterns", new { Controller = "AdminPatterns", Action = "Index" });
        //добавить шаблон сайта
        public static readonly SiteRouteData SYSTEM_URL_ADD_PATTERN = new SiteRouteData("/_admin/addpattern", new { Controller = "AdminPatterns", Action = "AddPattern" });
        //отобразить шаблон сайта
        public static readonly SiteRouteData SYSTEM_URL_GET_PATTERN = new SiteRouteData("/_admin/pattern/{pattern}", new { Controller = "AdminPatterns", Action = "GetPattern", pattern = NOT_SET_ROUTE_DATA });
        //восстановить данные из файла шаблона сайта
        public static readonly SiteRouteData SYSTEM_URL_RESTORE_FROM_PATTERN = new SiteRouteData("/_admin/restorefrompattern", new { Controller = "AdminPatterns", Action = "RestoreFromPattern" });
        //страница не найдена
        public static readonly SiteRouteData SYSTEM_URL_404_ERROR = new SiteRouteData("/pagenotfound", new { Controller = "PageNotFound", Action = "Index" });
        //site error
        public static readonly SiteRouteData SYSTEM_URL_ERROR = new SiteRouteData("/error", new { Controller = "SiteError", Action = "Index" });
        //нет доступа к документу
        public static readonly SiteRouteData SYSTEM_URL_ACCESS_DENIED = new SiteRouteData("/accessdenied", new { Controller = "AccessDenied", Action = "Index" });
        //просмотр log файлов
        public static readonly SiteRouteData SYSTEM_URL_LOGS = new SiteRouteData("/_admin/logs", new { Controller = "AdminLogs", Action = "Index" });
        //search
        public static readonly SiteRouteData SYSTEM_URL_SEARCH = new SiteRouteData("/search", new { Controller = "Search", Action = "Index" });
        //корзина
        public static readonly SiteRouteData SYSTEM_URL_CART = new SiteRouteData("/_admin/cart", new { Controller = "AdminCart", Action = "Index" });

        //пути и действия статических страниц
        public static readonly SiteRouteData[] ALL_SYSTEM_ROUTES = new SiteRouteData[]
        {
            SYSTEM_URL_START_ADMIN_PAGE,//начальная страница панели администратора
            SYSTEM_URL_NEW_FOLDER,//добавление папки
            SYSTEM_URL_ALL_CONTENT,//все таблицы
            SYSTEM_URL_ADD_LIST,//добавить таблицу
            SYSTEM_URL_EDIT_LIST,//редактировать таблицу
            SYSTEM_URL_LIST_COLUMNS,//показать колонки списка
            SYSTEM_URL_ADD_LIST_COLUMN,//добавить колонку в таблицу
            SYSTEM_URL_EDIT_LIST_COLUMN,//редактирование колонки таблицы
            SYSTEM_URL_ALL_LIST_ITEMS,//показать все записи таблицы
            SYSTEM_URL_ADD_LIST_ITEM,//добавить запись в таблицу
            SYSTEM_URL_EDIT_LIST_ITEM,//редактировать запись в таблицы
            SYSTEM_URL_VIEW_LIST_ITEM,//показать запись в таблице
            SYSTEM_URL_ALL_DOCUMENT_LIBRARIES,//показать все библиотеки документов
            SYSTEM_URL_ADD_DOCUMENT_LIBRARY,//добавить библиотеку документов
            SYSTEM_URL_EDIT_DOCUMENT_LIBRARY,//редактировать библиотеку документов
            SYSTEM_URL_ALL_FILES_ITEMS,//показать все записи библиотеки документов
            SYSTEM_URL_ADD_FILE_ITEMS,//добавить запись в библиотеку документов
            SYSTEM_URL_EDIT_FILES_ITEM,//редактировать запись в библиотеке документов
            SYSTEM_URL_LOGIN,//логин пользователя
            SYSTEM_URL_ALL_USERS,//показать всех пользователей
            SYSTEM_URL_VIEW_USER,//просмотр пользовател
            SYSTEM_URL_ADD_USER,//добавить пользователя
            SYSTEM_URL_EDIT_USER,//редактировать пользователя
            SYSTEM_URL_EDIT_USER_PASSWORD,//редактировать пароль пользователя
            SYSTEM_URL_CONFIG,//отобразить конфигурацию
            SYSTEM_URL_INSTALL,//переустановить систему
            SYSTEM_URL_SEO,//перейти к сео параметрам
            SYSTEM_URL_SITE_IMAGES,//отобразить изображения
            SYSTEM_URL_ADD_SITE_IMAGE,//добавить изображение
            SYSTEM_URL_SITE_FILES,//отобразить файлы
            SYSTEM_URL_ADD_SITE_FILE,//добавить файл
            SYSTEM_URL_ALL_PAGES,//отобразить страницы
            SYSTEM_URL_ADD_PAGE,//добавить страницу
            SYSTEM_URL_EDIT_PAGE,//редактировать страницу
            SYSTEM_URL_MASTERPAGE,//отобразить страницы мастер пейдж
            SYSTEM_URL_MENU,//отобразить меню
            SYSTEM_URL_MENU_ADD_ITEM,//добавить элемент меню
            SYSTEM_URL_MENU_EDIT_ITEM,//редактировать элемент меню
            SYSTEM_URL_ADDITIONAL_MENU,//отобразить дополнительное меню
            SYSTEM_URL_ADDITIONAL_MENU_ADD_ITEM,//добавить элемент дополнительного меню
            SYSTEM_URL_ADDITIONAL_MENU_EDIT_ITEM,//редактировать элемент дополнительного меню
            SYSTEM_URL_LIST_CODE_LISTS,//показать примеры отображений списка
            SYSTEM_URL_LIST_CODE_DATA_LIBRARIES,//показать примеры отображение библиотеки документов
            SYSTEM_URL_ALL_PATTERNS,//показать все шаблоны сайта
            SYSTEM_URL_ADD_PATTERN,//добавить шаблон сайта
            SYSTEM_URL_GET_PATTERN,//отобразить шаблон сайта
            SYSTEM_URL_RESTORE_FROM_PATTERN,//восстановить данные из файла шаблона сайта
            SYSTEM_URL_404_ERROR,//страница не найдена
            SYSTEM_URL_ERROR,//site error
            SYSTEM_URL_ACCESS_DENIED,//нет доступа к документу
            SYSTEM_URL_LOGS,//просмотр log файлов
            SYSTEM_URL_SEARCH,//search
            SYSTEM_URL_CART//корзина
        };
        //роуты супер пользователя
        public static readonly SiteRouteData[] SA_ROUTES = new SiteRouteData[]
        {
            SYSTEM_URL_ALL_USERS,//показать всех пользователей
            SYSTEM_URL_VIEW_USER,//отобразить пользователя
            SYSTEM_URL_ADD_USER,//добавить пользователя
            SYSTEM_URL_EDIT_USER,//редактировать пользователя
            SYSTEM_URL_EDIT_USER_PASSWORD,//редактировать пароль пользователя
            SYSTEM_URL_CONFIG,//отобразить конфигурацию
            SYSTEM_URL_ALL_PATTERNS,//показать все шаблоны сайта
            SYSTEM_URL_ADD_PATTERN//добавить шаблон сайта
        };

        //старый элемент таблицы устаревает
        public static readonly TimeSpan EXPIRED_ITEMS_TIME_SPAN = new TimeSpan(10, 0, 0, 0);
        //время автоматической проверки баз данных
        public static readonly TimeSpan SCHEDULED_CHECK_DATABASES_TIMESPAN = new TimeSpan(1, 0, 0, 0);

        /// <summary>
        /// Built only from consts, so unlike the route arrays its position in the class does not
        /// affect its contents. The order is URL, Name, Description, FilePath, which differs from
        /// the order the triples are declared in.
        /// </summary>
        public static readonly ListColumnBase[] ALL_DOCUMENT_COLUMN_NAMES = { new ListColumnBase { StaticName = DOCUMENT_COLUMN_URL_NAME, Title = DOCUMENT_COLUMN_URL_TITLE, Type = DOCUMENT_COLUMN_URL_TYPE },
                                                                              new ListColumnBase { StaticName = DOCUMENT_COLUMN_NAME_NAME, Title = DOCUMENT_COLUMN_NAME_TITLE, Type = DOCUMENT_COLUMN_NAME_TYPE },
                                                                              new ListColumnBase { StaticName = DOCUMENT_COLUMN_DESCRIPTION_NAME, Title = DOCUMENT_COLUMN_DESCRIPTION_TITLE, Type = DOCUMENT_COLUMN_DESCRIPTION_TYPE },
                                                                              new ListColumnBase { StaticName = DOCUMENT_COLUMN_FILEPATH_NAME, Title = DOCUMENT_COLUMN_FILEPATH_TITLE, Type = DOCUMENT_COLUMN_FILEPATH_TYPE } };
        //время жизни кэша мастер страниц
        public static readonly TimeSpan MASTER_PAGE_CACHE_SPAN = new TimeSpan(0, 1, 0);


        /// <summary>
        /// Lists the user data library before the user document library, the reverse of their order
        /// in CUSTOM_DATA_BASES_NAMES_DEFAULT.
        /// </summary>
        public static readonly String[] USERS_DATA_BASES = new string[] { USER_DATA_LIBRARY_NAME, USER_DOCUMENT_LIBRARY_NAME };
        //строки для создания библиотеки
        //имя библиотеки - тип данных
        public static readonly DataBaseInfo[] CUSTOM_DATA_BASES_NAMES_DEFAULT =
        {
            new DataBaseInfo(SYSTEM_DOCUMENT_LIBRARY_NAME, DataBaseType.Documents),
            new DataBaseInfo(SYSTEM_DATA_LIBRARY_NAME, DataBaseType.Data),
            new DataBaseInfo(USER_DOCUMENT_LIBRARY_NAME,DataBaseType.Documents),
            new DataBaseInfo(USER_DATA_LIBRARY_NAME,DataBaseType.Data)
        };
        //паттерны папок
        public static readonly String PATTERN_FILE_SEARCH = String.Format("*.{0}", GARNOLIAAPIConsts.PATTERN_FILE_EXTENSION);
        //кэширование данных из баз данных
        public static readonly TimeSpan CACHE_TIME = new TimeSpan(0, 1, 0);
        /// <summary>
        /// Formatting the single entry with ROBOTS_DISALLOW_PATTERN gives "Disallow: /_admin/".
        /// Because the entry has a trailing slash, that rule is written for paths below /_admin/.
        /// </summary>
        public static readonly String[] DISALLOW_URLS = new String[]
        {
            "/_admin/"
        };


        //search consts
        public const int SEARCH_CONTENT_FOUND_START_INDEX = 30;
        /// <summary>
        /// Start value 30 and length value 100 come with the marker below. The marker is three
        /// ASCII dots (length 3), not a single ellipsis character, which matters when counting
        /// lengths.
        /// </summary>
        public const int SEARCH_CONTENT_FOUND_LENGTH_INDEX = 100;
        public const string SEARCH_CONTENT_FOUND_MORE_TEXT = "...";

        //robots.txt и sitemap.xml
        public const String ROBOTS_FILE_NAME = "robots.txt";
        /// <summary>
        /// Joined to a root through ROBOTS_FILE_PATTERN or SITE_MAP_FILE_PATTERN, a root "R" gives
        /// "R/robots.txt" and "R/sitemap.xml".
        /// </summary>
        public const String SITE_MAP_FILE_NAME = "sitemap.xml";
        /// <summary>
        /// format
        /// {0} - root dir
        /// {1} - file name
        /// </summary>
        public const String ROBOTS_FILE_PATTERN = "{0}/{1}";
        /// <summary>
        /// format
        /// {0} - root dir
        /// {1} - file name
        /// </summary>
        public const String SITE_MAP_FILE_PATTERN = "{0}/{1}";
        /// <summary>
        /// format
        /// {0} - root url
        /// {1} - file name
        /// </summary>
        public const String SITE_MAP_FILE_URL_PATTERN = "{0}/{1}";
        /// <summary>
        /// format
        /// {0} - root url
        /// {1} - url
        /// </summary>
        public const String SITE_MAP_PAGE_URL_PATTERN = "{0}/{1}";
        /// <summary>
        /// Together with ROBOTS_DISALLOW_PATTERN, DISALLOW_URLS and ROBOTS_SITE_MAP_PATTERN, it
        /// produces the lines "User-agent: *", "Disallow: /_admin/" and "Sitemap: " followed by the
        /// sitemap URL.
        /// </summary>
        public const String ROBOTS_USER_AGENT = "User-agent: *";
        /// <summary>
        /// format
        /// {0} - disallow url
        /// </summary>
        public const String ROBOTS_DISALLOW_PATTERN = "Disallow: {0}";
        /// <summary>
        /// format
        /// {0} - site map url
        /// </summary>
        public const String ROBOTS_SITE_MAP_PATTERN = "Sitemap: {0}";
        /// <summary>
        /// format
        /// {0} - urls
        /// </summary>
        public const String SITE_MAP_BODY_PATTERN = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n\r\n<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">\r\n{0}\r\n</urlset>";
        /// <summary>
        /// format
        /// {0} - page url
        /// {1} - last update
        /// {2} - change frequency
        /// {3} - page priority
        /// </summary>
        public const String SITE_MAP_URL_PATTERN = "  <url>\r\n        <loc>{0}</loc>\r\n        <lastmod>{1}</lastmod>\r\n        <changefreq>{2}</changefreq>\r\n        <priority>{3}</priority>\r\n    </url>";
        /// <summary>
        /// /// format
        /// {0} - year
        /// {1} - month
        /// {2} - day
        /// </summary>
        public const String SITE_MAP_DATE_PATTERN = "{0}-{1}-{2}";
        /// <summary>
        /// Fills {2} of SITE_MAP_URL_PATTERN. The URL entries go into {0} of SITE_MAP_BODY_PATTERN,
        /// which has no other braces, so only that one placeholder is consumed.
        /// </summary>
        public const String SITE_MAP_DEFAULT_CHANGE_FREQ = "weekly";
        /// <summary>
        /// Kept as a string: formatting the double 0.5 under a culture whose decimal separator is a
        /// comma would give "0,5", whereas this text stays "0.5".
        /// </summary>
        public const String SITE_MAP_DEFAULT_PAGE_PRIORITY = "0.5";

        // resource files

        /// <summary>
        /// format
        /// {0} - resource directory
        /// {1} - resource file name
        /// {2} -  resource name
        /// </summary>
        public const string RESOURCE_FILE_NAME_PATTERN = "{0}/{1}.{2}.resx";
        /// <summary>
        /// Fills {2} of RESOURCE_FILE_NAME_PATTERN: directory "res" and file name "Strings" give
        /// "res/Strings.en-US.resx".
        /// </summary>
        public const string DEFAULT_RESOURCE_NAME = "en-US";


        /// <summary>
        /// Joined to a root folder through INSTALL_LOCK_FILE_PATTERN, root "R" gives
        /// "R/install.lock".
        /// </summary>
        public const string INSTALL_LOCK_FILE_PATH = "install.lock";
        /// <summary>
        /// /// format
        /// {0} - root folder
        /// {1} - file name
        /// </summary>
        public const string INSTALL_LOCK_FILE_PATTERN = "{0}/{1}";

        //web part
        public const String WEB_PART_TAG = "div";
        /// <summary>
        /// web part attribute description:
        /// always is a list
        /// web part id for many web parts on on page exists
        /// </summary>
        public const String WEB_PART_ATTR = "cmswebpart";
        /// <summary>
        /// The web part markup attribute names share a cms prefix (cmswebpart, cmswebpartid,
        /// cmspartial, cmssettings), which keeps them apart from standard HTML attribute names.
        /// </summary>
        public const String WEB_PART_ATTR_ID = "cmswebpartid";
        /// <summary>
        /// The three type values are lowercase, so markup must use these exact spellings unless the
        /// comparison ignores case.
        /// </summary>
        public const string WEB_PART_TYPE_LIST = "list";
        public const string WEB_PART_TYPE_ADD = "add";
        public const string WEB_PART_TYPE_UPLOAD = "upload";

        /// <summary>
        /// The WEB_PART_CHILD_ATTR_TYPE_VALUE_* strings below are lowercase single words, while the
        /// settings attribute uses its own name, "cmssettings".
        /// </summary>
        public const String WEB_PART_CHILD_ATTR_TYPE = "cmspartial";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_SETTINGS = "settings";
        public const String WEB_PART_SETTINGS_CHILD_ATTR_TYPE = "cmssettings";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_HTML = "html";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_XSLT = "xslt";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_LISTNAME = "listname";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_DATABASENAME = "databasename";
        /// <summary>
        /// Like the other child values, this is plain text in markup; any flag or number it carries
        /// arrives as a string.
        /// </summary>
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_IS_DOCUMENT_LIBRARY = "isdocumentlibrary";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_ITEMSINPAGE = "itemsinpage";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_QUERY = "query";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_ORDERBY = "orderby";
        public const String WEB_PART_CHILD_ATTR_TYPE_VALUE_ADDITEMMESSAGE = "addmessage";
        //для кнопки добавления значения в список
        public const String ADD_ITEM_FORM_ELEMENT_ATTR_NAME = "name";//название поля
        /// <summary>
        /// Name and value are the two attributes read from each field element of an add-item form.
        /// </summary>
        public const String ADD_ITEM_FORM_ELEMENT_ATTR_VALUE = "value";//значения поля
        /// <summary>
        /// Wraps its argument in a div: "x" gives "&lt;div&gt;x&lt;/div&gt;". String.Format inserts
        /// the argument as is, without HTML encoding.
        /// </summary>
        public const String ADD_ITEM_FORM_HTML_PATTERN = "<div>{0}</div>";
        //web part form
        public const String WEB_PART_FORM_TAG = "form";
        /// <summary>
        /// A form element is paired with a div for its data, and the post method is written in
        /// lowercase; HTML treats the method attribute case-insensitively.
        /// </summary>
        public const String WEB_PART_FORM_DATA_TAG = "div";
        public const String WEB_PART_FORM_ATTR_ACTION = "action";
        public const String WEB_PART_FORM_ATTR_METHOD = "method";
        public const String WEB_PART_FORM_ATTR_METHOD_VALUE_POST = "post";

        /// <summary>
        /// Browsers send file contents only when a form's enctype is multipart/form-data, so this
        /// attribute pair is what lets a form carry a file.
        /// </summary>
        public const String WEB_PART_FORM_UPLOAD_ATTR_ENCTYPE = "enctype";
        public const String WEB_PART_FORM_UPLOAD_ATTR_ENCTYPE_VALUE = "multipart/form-data";

        /// <summary>
        /// The page, anti-spam and web-part-id hidden inputs are built from the same attribute set
        /// and differ only in their id prefix. "pagefor_" plus a web part id "news" gives
        /// "pagefor_news".
        /// </summary>
        public const String WEB_PART_PAGE_TAG = "input";
        public const String WEB_PART_PAGE_ATTR_WEBPART = "id";
        public const String WEB_PART_PAGE_ATTR_WEBPART_NAME = "name";
        public const String WEB_PART_PAGE_ATTR_TYPE = "type";
        public const String WEB_PART_PAGE_ATTR_TYPE_VALUE = "hidden";
        public const String WEB_PART_PAGE_ATTR_VALUE = "value";
        /// <summary>
        /// Same shape as ANTI_SPAM_ID_START and ID_FOR_ID_START; the three prefixes must stay
        /// distinct so ids built from one web part id do not collide.
        /// </summary>
        public const String WEB_PART_PAGE_ID_START = "pagefor_";
        /// <summary>
        /// анти спам поле add item
        /// </summary>
        public const String WEB_PART_ANTI_SPAM_TAG = "input";
        public const String WEB_PART_ANTI_SPAM_ATTR_WEBPART = "id";
        public const String WEB_PART_ANTI_SPAM_ATTR_WEBPART_NAME = "name";
        public const String WEB_PART_ANTI_SPAM_ATTR_TYPE = "type";
        public const String WEB_PART_ANTI_SPAM_ATTR_TYPE_VALUE = "hidden";
        public const String WEB_PART_ANTI_SPAM_ATTR_VALUE = "value";
        /// <summary>
        /// "antispamfor_" plus "news" gives "antispamfor_news".
        /// </summary>
        public const String WEB_PART_ANTI_SPAM_ID_START = "antispamfor_";
        //webPartIdFor
        //элемент определяет от какого web part передан POST запрос
        public const String WEB_PART_ID_FOR_TAG = "input";
        public const String WEB_PART_ID_FOR_ATTR_WEBPART = "id";
        public const String WEB_PART_ID_FOR_ATTR_WEBPART_NAME = "name";
        public const String WEB_PART_ID_FOR_ATTR_TYPE = "type";
        public const String WEB_PART_ID_FOR_ATTR_TYPE_VALUE = "hidden";
        public const String WEB_PART_ID_FOR_ATTR_VALUE = "value";
        /// <summary>
        /// "webpartidfor_" plus "news" gives "webpartidfor_news".
        /// </summary>
        public const String WEB_PART_ID_FOR_ID_START = "webpartidfor_";
        //error message
        public const String ADD_ITEM_ERROR_MESSAGE = "Данные введены не верно. Повторите ввод данных.";
        /// <summary>
        /// Russian user-facing texts: the two error messages for add and upload here, and the two
        /// success messages below.
        /// </summary>
        public const String UPLOAD_ITEM_ERROR_MESSAGE = "Не удалось загрузить файл.";
        //success message
        public const String ADD_ITEM_MESSAGE = "Элемент успешно добавлен.";
        public const String UPLOAD_ITEM_MESSAGE = "Файл загружен.";

        //end web part 

        public const int WEB_PART_EXAMPLES_LAST_ITEMS_COUNT = 10;
        /// <summary>
        /// Both example counts are 10.
        /// </summary>
        public const int WEB_PART_EXAMPLES_ITEMS_COUNT = 10;
        /// <summary>
        /// Negative, so it cannot be mistaken for a real item count.
        /// </summary>
        public const int WEB_PART_EXAMPLES_ALL_ITEMS = -1;


        /// <summary>
        /// In String.Format a doubled brace is a literal brace, so "pagesCount" gives
        /// "&lt;!--{pagesCount}--&gt;". A single brace added here would make String.Format throw
        /// FormatException.
        /// </summary>
        public const String VARIABLE_PATTERN = "<!--{{{0}}}-->";
        public const String XSL_VARIABLE_PATTERN = "@{0}@";

        /// <summary>
        /// Fed to VARIABLE_PATTERN this gives "&lt;!--{successAddItem}--&gt;"; the two error names
        /// below work the same way.
        /// </summary>
        public const String VARIABLE_SUCCESS_ADD_ITEM = "successAddItem";//данные вставлены в таблицу
        public const String VARIABLE_ERROR_ADD_ITEM = "errorAddItem";//ошибка записи данных в таблицу
        public const String VARIABLE_ERROR_ADD_ITEM_DETAILS = "errorAddItemDetails";//ошибка записи данных в таблицу подробности

        public const String VARIABLE_PAGES_COUNT = "pagesCount";//количество страниц

        //patterns
        public const String PATTERNS_FOLDER_NAME = "Patterns";
        /// <summary>
        /// format
        /// {0} - root web site folder
        /// {1} - PATTERNS_FOLDER_NAME
        /// </summary>
        public const String PATTERNS_FOLDER_NAME_PATTERN = "{0}/{1}";
        /// <summary>
        /// format
        /// {0} - root web site folder
        /// {1} - patterns folder
        /// {2} - pattern name
        /// </summary>
        public const String PATTERN_FOLDER_NAME_PATTERN = "{0}/{1}/{2}";
        /// <summary>
        /// The folder templates chain together: root "R" and pattern "shop" give "R/Patterns/shop",
        /// and PATTERN_XML_FILE_PATH_PATTERN then gives "R/Patterns/shop/SitePattern.xml".
        /// </summary>
        public const String PATTERN_XML_FILE_NAME = "SitePattern.xml";//файл с описанием шаблона
        /// <summary>
        /// format
        /// {0} - pattern folder name
        /// {1} - pattern name
        /// </summary>
        public const String PATTERN_XML_FILE_PATH_PATTERN = "{0}/{1}";//файл с описанием шаблона
        /// <summary>
        /// Joined through PATTERN_FILES_DIR_PATH_PATTERN to the pattern folder from the chain
        /// above, it gives "R/Patterns/shop/Data".
        /// </summary>
        public const String PATTERN_FILES_DIR_NAME = "Data";//папка с файлами данных
        /// <summary>
        /// format
        /// {0} - pattern files dir path
        /// {1} - PATTERN_FILES_DIR_NAME
        /// </summary>
        public const String PATTERN_FILES_DIR_PATH_PATTERN = "{0}/{1}";//полный путь к папке с файлами данных
        /// <summary>
        /// Stored without a dot because PATTERN_FILE_PATTERN and PATTERN_FILE_NAME_PATTERN add it:
        /// "R/Patterns/shop/Data" with file "backup" gives "R/Patterns/shop/Data/backup.sp".
        /// PATTERN_FILE_SEARCH reads this const and yields "*.sp"; consts are fixed at compile
        /// time, so that field's earlier position does not matter.
        /// </summary>
        public const String PATTERN_FILE_EXTENSION = "sp";//расширение файла шаблона
        /// <summary>
        /// format
        /// {0} - pattern files dir path
        /// {1} - pattern file name
        /// {2} - PATTERN_FILE_EXTENSION
        /// </summary>
        public const String PATTERN_FILE_PATTERN = "{0}/{1}.{2}";
        /// <summary>
        /// format
        /// {0} - pattern file name
        /// {1} - PATTERN_FILE_EXTENSION
        /// </summary>
        public const String PATTERN_FILE_NAME_PATTERN = "{0}.{1}";
        /// <summary>
        /// The generic binary MIME type, which browsers typically treat as a download rather than
        /// something to display.
        /// </summary>
        public const String PATTERN_MIME_TYPE = "application/octet-stream";

        //cache
        public const String CACHE_LEFT_MENU_MODEL = "LeftMenuModel";

        //section
        public const String SECTION_TAG_NAME = "section";
        /// <summary>
        /// A section element carries a type and a name attribute, for example type "page" with name
        /// "content1".
        /// </summary>
        public const String SECTION_TYPE_NAME = "type";
        public const String SECTION_NAME_NAME = "name";
        //for type page
        //type name
        public const String SECTION_PAGE_TYPE = "page";
        //names
        public const String SECTION_PAGE_MAIN_CONTENT_NAME = "mainContent";
        /// <summary>
        /// These differ from PAGES_COLUMN_CONTENT_n_NAME only in the case of the first letter
        /// ("content1" vs "Content1"), so an ordinal case-sensitive comparison never matches one
        /// against the other.
        /// </summary>
        public const String SECTION_PAGE_CONTENT_1_NAME = "content1";
        public const String SECTION_PAGE_CONTENT_2_NAME = "content2";
        public const String SECTION_PAGE_CONTENT_3_NAME = "content3";
        public const String SECTION_PAGE_CONTENT_4_NAME = "content4";
        public const String SECTION_PAGE_CONTENT_5_NAME = "content5";
        public const String SECTION_PAGE_CONTENT_6_NAME = "content6";
        public const String SECTION_PAGE_CONTENT_7_NAME = "content7";
    }
}

/*
 * Gives code one SimpleDataAdapter per database and declares the item types stored in its lists.
 * ListName ties each item class to a list, with an internal name and a display title. AllDataItem
 * maps each property to a column, with a column name, title and SQL type; Display sets form
 * labels, and RequiredCustom, CheckUrl and ValidPageContent attach validation. The four file and
 * image types share one column set and the two menu types another, while pages, master pages and
 * users take their list and column names from GARNOLIAAPIConsts.
 */
using GARNOLIA.DataBase;
using System.Web;

namespace GARNOLIA.API
{
    // Работа с библиотекой данных
    public class DataLibraryAccess : IDataLibraryAccess
    {
        #region Constructors
        // Конструктор класса DataLibraryAccess
        public DataLibraryAccess(string connectionString, string databaseName)
        {
            // The adapter is built once here; the private setter below keeps outside code from
            // swapping it.
            this.DataAdapter = new SimpleDataAdapter(connectionString, databaseName, false);
        }
        #endregion
        
        #region Public properties
        public SimpleDataAdapter DataAdapter { get; private set; }
        #endregion
    }

    // Элемент библиотеки сайта с файлами
    [ListName("SiteDocuments", "Файлы")]
    public class SiteFilesData : AllDataItemBase, IAllDataDocumentItem
    {
        // Свойства
        [AllDataItem("FileURL", "Ссылка", SQLColumnType.NVarCharMax)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Ссылка")]
        public string Url { get; set; }
        
        /// <summary>
        /// Every file and image type maps Url, Name, Description and FilePath to the columns
        /// FileURL, Name, Description and FilePath with the same SQL types.
        /// </summary>
        [AllDataItem("Name", "Название", SQLColumnType.NVarCharMax)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Название")]
        public string Name { get; set; }

        /// <summary>
        /// Description alone is stored as NText; the other text columns here use NVarCharMax.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Описание")]
        [AllDataItem("Description", "Описание", SQLColumnType.NText)]
        public string Description { get; set; }

        /// <summary>
        /// FilePath has no Display attribute, so unlike the three properties above it has no form
        /// label.
        /// </summary>
        [AllDataItem("FilePath", "Путь к файлу", SQLColumnType.NVarCharMax)]
        public string FilePath { get; set; }
    }

    // Элемент библиотеки системных файлов
    [ListName("SystemDocuments", "Системные файлы")]
    public class SystemFilesData : AllDataItemBase, IAllDataDocumentItem
    {
        // Свойства
        [AllDataItem("FileURL", "Ссылка", SQLColumnType.NVarCharMax)]
        public string Url { get; set; }

        /// <summary>
        /// System file items carry no Display attributes on any property, only the column mappings.
        /// </summary>
        [AllDataItem("Name", "Название", SQLColumnType.NVarCharMax)]
        public string Name { get; set; }

        [AllDataItem("Description", "Описание", SQLColumnType.NText)]
        public string Description { get; set; }

        [AllDataItem("FilePath", "Путь к файлу", SQLColumnType.NVarCharMax)]
        public string FilePath { get; set; }
    }

    // Элемент библиотеки системных изображений
    [ListName("SystemImages", "Системные изображения")]
    public class SystemImagesData : AllDataItemBase, IAllDataDocumentItem
    {
        // Свойства
        [AllDataItem("FileURL", "Ссылка", SQLColumnType.NVarCharMax)]
        public string Url { get; set; }

        /// <summary>
        /// System images repeat the system file columns under their own list name.
        /// </summary>
        [AllDataItem("Name", "Название", SQLColumnType.NVarCharMax)]
        public string Name { get; set; }

        [AllDataItem("Description", "Описание", SQLColumnType.NText)]
        public string Description { get; set; }

        [AllDataItem("FilePath", "Путь к файлу", SQLColumnType.NVarCharMax)]
        public string FilePath { get; set; }
    }

    // Элемент библиотеки картинок сайта
    [ListName("SiteImages", "Изображения")]
    public class SiteImagesData : AllDataItemBase, IAllDataDocumentItem
    {
        // Свойства
        [AllDataItem("FileURL", "Ссылка", SQLColumnType.NVarCharMax)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Ссылка")]
        public string Url { get; set; }

        /// <summary>
        /// Site images, like site files, label Url, Name and Description for forms and leave
        /// FilePath unlabeled.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Название")]
        [AllDataItem("Name", "Название", SQLColumnType.NVarCharMax)]
        public string Name { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Описание")]
        [AllDataItem("Description", "Описание", SQLColumnType.NText)]
        public string Description { get; set; }

        [AllDataItem("FilePath", "Путь к файлу", SQLColumnType.NVarCharMax)]
        public string FilePath { get; set; }
    }

    // Элемент дополнительного меню
    [ListName("AdditionalMenu", "Дополнительное меню")]
    public class AdditionalMenuData : AllDataItemBase, IMenuData
    {
        // Свойства
        [RequiredCustom]
        [System.ComponentModel.DataAnnotations.Display(Name = "Название")]
        [AllDataItem("Item", "Item", SQLColumnType.NVarCharMax)]
        public string ItemName { get; set; }

        /// <summary>
        /// Both ItemName and ItemUrl are marked RequiredCustom; ParentItem and Order are not.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Ссылка")]
        [AllDataItem("ItemUrl", "Item url", SQLColumnType.NVarCharMax)]
        [RequiredCustom]
        public string ItemUrl { get; set; }

        /// <summary>
        /// Kept as float in a Number column named ParentItemId, while the item id exposed through
        /// IMenuData is long.
        /// </summary>
        [AllDataItem("ParentItemId", "Parent item id", SQLColumnType.Number)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Родительский элемент")]
        public float ParentItem { get; set; }

        [AllDataItem("Order", "Order", SQLColumnType.Integer)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Порядок")]
        public int Order { get; set; }


        /// <summary>
        /// Explicit implementation: through IMenuData the id is reachable as long, and both the
        /// getter and setter use the same base Id, so the two views always agree.
        /// </summary>
        long IMenuData.Id
        {
            get
            {
                return base.Id;
            }
            set
            {
                base.Id = value;
            }
        }
    }

    // Главное меню
    [ListName("MainMenu", "Главное меню")]
    public class MainMenuData : AllDataItemBase, IMenuData
    {
        // Свойства
        [System.ComponentModel.DataAnnotations.Display(Name = "Название")]
        [RequiredCustom]
        [AllDataItem("Item", "Item", SQLColumnType.NVarCharMax)]
        public string ItemName { get; set; }

        /// <summary>
        /// Main menu items declare the same columns, names and required fields as additional menu
        /// items; only the list name and title differ.
        /// </summary>
        [AllDataItem("ItemUrl", "Item url", SQLColumnType.NVarCharMax)]
        [RequiredCustom]
        [System.ComponentModel.DataAnnotations.Display(Name = "Ссылка")]
        public string ItemUrl { get; set; }

        [AllDataItem("ParentItemId", "Parent item id", SQLColumnType.Number)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Родительский элемент")]
        public float ParentItem { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Порядок")]
        [AllDataItem("Order", "Order", SQLColumnType.Integer)]
        public int Order { get; set; }


        /// <summary>
        /// Same forwarding to base Id as in AdditionalMenuData.
        /// </summary>
        long IMenuData.Id
        {
            get
            {
                return base.Id;
            }
            set
            {
                base.Id = value;
            }
        }                                                                   
    }

}

namespace GARNOLIA.API
{
    using System.ComponentModel.DataAnnotations;
    using System.Web.Mvc;

    // Страница сайта
    [ListName(GARNOLIAAPIConsts.PAGES_LIST_NAME, GARNOLIAAPIConsts.PAGES_LIST_TITLE)]
    public class PageData : AllDataItemBase
    {
        /// <summary>
        /// StaticName has no label or validation attribute.
        /// </summary>
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_STATICNAME_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_STATICNAME_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_STATICNAME_TYPE)]
        public string StaticName { get; set; }

        /// <summary>
        /// Title is the only page field marked RequiredCustom.
        /// </summary>
        [RequiredCustom]
        [Display(Name = "Заголовок")]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_TITLE_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_TITLE_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_TITLE_TYPE)]
        public string Title { get; set; }

        /// <summary>
        /// URL is validated by CheckUrl instead of RequiredCustom.
        /// </summary>
        [CheckUrl]
        [Display(Name = "Ссылка")]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_URL_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_URL_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_URL_TYPE)]
        public string URL { get; set; }

        /// <summary>
        /// AllowHtml lets MVC model binding accept markup in this value without request validation
        /// rejecting it. Head has no ValidPageContent check, unlike the content fields below.
        /// </summary>
        [AllowHtml]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_HEAD_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_HEAD_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_HEAD_TYPE)]
        public string Head { get; set; }

        /// <summary>
        /// MainContent and Content1 to Content7 each allow HTML and pass ValidPageContent, and each
        /// slot maps to its own column constant.
        /// </summary>
        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_MAIN_CONTENT_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_MAIN_CONTENT_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_MAIN_CONTENT_TYPE)]
        public string MainContent { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_1_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_1_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_1_TYPE)]
        public string Content1 { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_2_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_2_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_2_TYPE)]
        public string Content2 { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_3_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_3_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_3_TYPE)]
        public string Content3 { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_4_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_4_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_4_TYPE)]
        public string Content4 { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_5_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_5_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_5_TYPE)]
        public string Content5 { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_6_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_6_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_6_TYPE)]
        public string Content6 { get; set; }

        [AllowHtml, ValidPageContent]
        [AllDataItem(GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_7_NAME, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_7_TITLE, GARNOLIAAPIConsts.PAGES_COLUMN_CONTENT_7_TYPE)]
        public string Content7 { get; set; }
    }

    // Мастер-страница (шаблон страниц сайта)
    [ListName(GARNOLIAAPIConsts.MASTERPAGES_LIST_NAME, GARNOLIAAPIConsts.MASTERPAGES_LIST_TITLE)]
    public class MasterPageData : AllDataItemBase
    {
        /// <summary>
        /// Master pages carry only a static name and two HTML fields, with no labels or validation
        /// attributes.
        /// </summary>
        [AllDataItem(GARNOLIAAPIConsts.MASTERPAGES_COLUMN_STATICNAME_NAME, GARNOLIAAPIConsts.MASTERPAGES_COLUMN_STATICNAME_TITLE, GARNOLIAAPIConsts.MASTERPAGES_COLUMN_STATICNAME_TYPE)]
        public string StaticName { get; set; }

        [AllowHtml]
        [AllDataItem(GARNOLIAAPIConsts.MASTERPAGES_COLUMN_HEAD_NAME, GARNOLIAAPIConsts.MASTERPAGES_COLUMN_HEAD_TITLE, GARNOLIAAPIConsts.MASTERPAGES_COLUMN_HEAD_TYPE)]
        public string Head { get; set; }

        /// <summary>
        /// HTML is allowed here without the ValidPageContent check used for page content.
        /// </summary>
        [AllowHtml]
        [AllDataItem(GARNOLIAAPIConsts.MASTERPAGES_COLUMN_CONTENT_NAME, GARNOLIAAPIConsts.MASTERPAGES_COLUMN_CONTENT_TITLE, GARNOLIAAPIConsts.MASTERPAGES_COLUMN_CONTENT_TYPE)]
        public string Content { get; set; }
    }

    // Пользователь
    [ListName(GARNOLIAAPIConsts.USERS_LIST_NAME, GARNOLIAAPIConsts.USERS_LIST_TITLE)]
    public class UserData : AllDataItemBase
    {
        /// <summary>
        /// Only UserName and Email get form labels; Password and Roles are mapped without one.
        /// </summary>
        [Display(Name = "Имя пользователя")]
        [AllDataItem(GARNOLIAAPIConsts.USERS_COLUMN_USERNAME_NAME, GARNOLIAAPIConsts.USERS_COLUMN_USERNAME_TITLE, GARNOLIAAPIConsts.USERS_COLUMN_USERNAME_TYPE)]
        public string UserName { get; set; }

        [AllDataItem(GARNOLIAAPIConsts.USERS_COLUMN_PASSWORD_NAME, GARNOLIAAPIConsts.USERS_COLUMN_PASSWORD_TITLE, GARNOLIAAPIConsts.USERS_COLUMN_PASSWORD_TYPE)]
        public string Password { get; set; }

        /// <summary>
        /// Roles are kept in a single string column; this class does not define how several roles
        /// are written into it.
        /// </summary>
        [AllDataItem(GARNOLIAAPIConsts.USERS_COLUMN_ROLES_NAME, GARNOLIAAPIConsts.USERS_COLUMN_ROLES_TITLE, GARNOLIAAPIConsts.USERS_COLUMN_ROLES_TYPE)]
        public string Roles { get; set; }

        [Display(Name = "E-mail")]
        [AllDataItem(GARNOLIAAPIConsts.USERS_EMAIL_NAME, GARNOLIAAPIConsts.USERS_EMAIL_TITLE, GARNOLIAAPIConsts.USERS_EMAIL_TYPE)]
        public string Email { get; set; }
    }
}

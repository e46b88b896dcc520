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
        
        [AllDataItem("Name", "Название", SQLColumnType.NVarCharMax)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Название")]
        public string Name { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Описание")]
        [AllDataItem("Description", "Описание", SQLColumnType.NText)]
        public string Description { get; set; }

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

        [System.ComponentModel.DataAnnotations.Display(Name = "Ссылка")]
        [AllDataItem("ItemUrl", "Item url", SQLColumnType.NVarCharMax)]
        [RequiredCustom]
        public string ItemUrl { get; set; }

        [AllDataItem("ParentItemId", "Parent item id", SQLColumnType.Number)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Родительский элемент")]
        public float ParentItem { get; set; }

        [AllDataItem("Order", "Order", SQLColumnType.Integer)]
        [System.ComponentModel.DataAnnotations.Display(Name = "Порядок")]
        public int Order { get; set; }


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

namespace GARNOLIA.API
{
    public class GARNOLIAAPIInitializationData
    {
        /// <summary>
        /// Полная ли информация в конфиге или не достает каких-либо ресурсов
        /// </summary>
        public bool IsFullConfig { get; set; }

        /// <summary>
        /// Директория для файлов библиотек сайта
        /// </summary>
        public string DocumentLibraryFilesDir { get; set; }

        /// <summary>
        /// URL директории для файлов библиотек сайта
        /// </summary>
        public string DocumentLibraryFilesDirUrl { get; set; }

        /// <summary>
        /// Корневая директория сайта
        /// </summary>
        public string SiteRootDir { get; set; }

        /// <summary>
        /// Строка подключения
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Файл запроса для восстановления данных
        /// </summary>
        public string RestoreQueryFile { get; set; }

        /// <summary>
        /// Имя сервера
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// директория с ресурсами
        /// </summary>
        public string ResourcesDir { get; set; }

        /// <summary>
        /// файл открываемый по умолчанию в корневой папке ресурсов
        /// </summary>
        public string ResourcesStartFileName { get; set; }

        /// <summary>
        /// Папка с редактором
        /// </summary>
        public string HTMLEditorScriptsDir { get; set; }

        public string AdminMenuFilePath { get; set; }

        public DataBaseInfo[] CustomDataBases { get; set; }
    }
}

/*
 * Holds the site settings that Serializer reads from App_Data/SiteConfig.xml, kept as one shared
 * instance created on first use. Reads go to the SiteConfigData object. The ConnectionString and
 * HostName setters and AddCustomDataBases change that object and then write the whole object back
 * to the same file straight away. The file is read only once, when the instance is created, and is
 * never read again.
 */
using System.Linq;
using System.Web.Hosting;
using GARNOLIA.API;

namespace GARNOLIA
{
    /// <summary>
    /// Настройки сайта из файла App_Data/SiteConfig.xml; изменения сразу записываются в файл.
    /// </summary>
    public class SiteConfig
    {
        private const string SITE_CONFIG_FILE = "~/App_Data/SiteConfig.xml";
        private static readonly object _lock = new object();
        private static SiteConfig _CurrentSiteConfigsFromFile;

        private readonly string _File;

        /// <summary>
        /// The constructor is private, so the file is loaded only through
        /// CurrentSiteConfigsFromFile.
        /// </summary>
        private SiteConfig(string file)
        {
            _File = file;
            Data = (SiteConfigData)Serializer.ReadObject(file, typeof(SiteConfigData));
        }

        public static SiteConfig CurrentSiteConfigsFromFile
        {
            get
            {
                // The lock makes concurrent first calls share one instance instead of each reading
                // the file; it guards only this creation, not later changes.
                lock (_lock)
                {
                    if (_CurrentSiteConfigsFromFile == null)
                    {
                        // MapPath turns the virtual ~/App_Data path into a disk path.
                        _CurrentSiteConfigsFromFile = new SiteConfig(HostingEnvironment.MapPath(SITE_CONFIG_FILE));
                    }
                    return _CurrentSiteConfigsFromFile;
                }
            }
        }

        public SiteConfigData Data { get; private set; }

        public string ConnectionString
        {
            get { return Data.ConnectionString; }
            set
            {
                Data.ConnectionString = value;
                Save();
            }
        }

        public string HostName
        {
            get { return Data.HostName; }
            set
            {
                Data.HostName = value;
                Save();
            }
        }

        /// <summary>
        /// Unlike the two properties above, this one has no setter, so it cannot be changed and
        /// saved through this class.
        /// </summary>
        public string HTMLEditorCSS
        {
            get { return Data.HTMLEditorCSS; }
        }

        /// <summary>
        /// Добавляет библиотеки, которых еще нет в настройках.
        /// </summary>
        public void AddCustomDataBases(DataBaseInfo[] dataBases)
        {
            // Names are compared exactly, and only against entries already stored. For example,
            // stored [A] plus added [A, B] gives [A, B]. Save runs even when nothing new was
            // added.
            Data.CustomDataBases = Data.CustomDataBases
                .Concat(dataBases.Where(x => !Data.CustomDataBases.Any(y => y.Name == x.Name))).ToArray();
            Save();
        }

        private void Save()
        {
            Serializer.SaveObject(Data, _File);
        }
    }

    public class SiteConfigData
    {
        public SiteConfigData()
        {
            // Starts as an empty array, so an object created through this constructor never holds
            // null here.
            CustomDataBases = new DataBaseInfo[0];
        }

        public string ConnectionString { get; set; }
        public string HostName { get; set; }
        public string HTMLEditorCSS { get; set; }
        public DataBaseInfo[] CustomDataBases { get; set; }
        /// <summary>Папки и файлы сайта, относительно его корня.</summary>
        public string DocumentLibraryFilesDir { get; set; }
        public string DocumentLibraryFilesDirUrl { get; set; }
        public string RestoreQueryFile { get; set; }
        public string ResourcesDir { get; set; }
        public string ResourcesStartFileName { get; set; }
        public string HTMLEditorScriptsDir { get; set; }
        public string AdminMenuFilePath { get; set; }
    }
}

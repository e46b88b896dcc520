/*
 * Starts the API from the site settings file. It reads SiteConfigData through the shared
 * SiteConfig instance, joins the relative folder and file settings to the application's physical
 * root, and passes the result to Config. It then sets up the log, the resources and the Modules
 * connection string from the same initialization data. With initDataBase it also runs CheckTable
 * on each built-in table set, one after another.
 */
using System.IO;
using System.Web.Hosting;
using GARNOLIA.API;

namespace GARNOLIA
{
    public class GARNOLIAConfig
    {
        /// <summary>
        /// Настраивает API по файлу настроек сайта.
        /// </summary>
        /// <param name="initDataBase"><c>true</c> - создать таблицы и списки сайта, если их нет.</param>
        public static void StartUpConfig(bool initDataBase)
        {
            string siteRootDir = HostingEnvironment.ApplicationPhysicalPath;
            SiteConfigData siteConfig = SiteConfig.CurrentSiteConfigsFromFile.Data;

            var data = new GARNOLIAAPIInitializationData
            {
                SiteRootDir = siteRootDir,
                ConnectionString = siteConfig.ConnectionString,
                HostName = siteConfig.HostName,
                DocumentLibraryFilesDir = Path.Combine(siteRootDir, siteConfig.DocumentLibraryFilesDir),
                DocumentLibraryFilesDirUrl = siteConfig.DocumentLibraryFilesDirUrl,
                RestoreQueryFile = Path.Combine(siteRootDir, siteConfig.RestoreQueryFile),
                ResourcesDir = Path.Combine(siteRootDir, siteConfig.ResourcesDir),
                ResourcesStartFileName = siteConfig.ResourcesStartFileName,
                HTMLEditorScriptsDir = siteConfig.HTMLEditorScriptsDir,
                AdminMenuFilePath = Path.Combine(siteRootDir, siteConfig.AdminMenuFilePath),
                CustomDataBases = siteConfig.CustomDataBases
            };

            Config.SetStartUpConfig(data);
            Log.Init(new LogSettings
            {
                FileName = string.Format(GARNOLIAAPIConsts.LOG_FILE_NAME_PATTERN, siteRootDir.TrimEnd('/'), GARNOLIAAPIConsts.LOG_FILE_NAME),
                FileSize = GARNOLIAAPIConsts.LOG_FILE_SIZE,
                FilesCount = GARNOLIAAPIConsts.LOG_MAX_ARHIVE_FILES
            });
            Resources.Init(data.ResourcesDir, data.ResourcesStartFileName);
            Modules.ConnectionString = data.ConnectionString;

            // Application_Start passes false, so at start-up no tables are checked.
            if (initDataBase)
            {
                Users.CheckTable();
                Pages.CheckTable();
                MasterPages.CheckTable();
                MainMenu.CheckTable();
                AdditionalMenu.CheckTable();
                SiteFiles.CheckTable();
                SiteImages.CheckTable();
                SystemFiles.CheckTable();
                SystemImages.CheckTable();
            }
        }
    }
}

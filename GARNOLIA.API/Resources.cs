/*
 * Looks up localized strings from .resx files. Each culture's file, named prefix.culture.resx in
 * the directory passed to Init, is read once into a dictionary cached under the culture name. Get
 * loads a culture on first use and falls back to en-US when that culture's file cannot be loaded.
 * It returns an empty string when the key is absent or neither file loads. Init must run before
 * the first lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Web;

namespace GARNOLIA.API
{
    public class Resources
    {
        /// <summary>
        /// Maps a culture name to its key/value table. Each inner dictionary is filled completely
        /// before it is stored, and is only read after that.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, Dictionary<string,string>> ResourcesDictionary = new System.Collections.Concurrent.ConcurrentDictionary<string, Dictionary<string, string>>();

        private static string _ResourcesDir;
        private static string _ResourcesStartFileName;

        public static void Init(string resourcesDir, string resourcesStartFileName)
        {
            _ResourcesDir = resourcesDir;
            _ResourcesStartFileName = resourcesStartFileName;
        }

        /// <summary>
        /// Always returns the current thread's culture; the setter does nothing.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get
            {
                return System.Threading.Thread.CurrentThread.CurrentCulture;
            }
            set { }
        }

        public static string DatePickerCulture
        {
            get
            {
                // Only ru-RU maps to "ru"; every other culture gets "en-GB".
                if (CurrentCulture.Name == "ru-RU")
                    return "ru";

                return "en-GB";
            }
        }

        public static string Get(string resourceName)
        {
            return Get(resourceName, CurrentCulture);
        }

        public static string Get(string resourceName, CultureInfo cultureInfo)
        {
            return Get(resourceName, cultureInfo.Name);
        }

        /// <summary>
        /// Take "de-DE" with no de-DE file: loading fails, the culture becomes en-US, and that file
        /// is loaded if not already cached; if it also fails, "" is returned. A failed load is not
        /// cached, so a missing file is retried, with a warning logged, on every call.
        /// </summary>
        public static string Get(string resourceName, string cultureName)
        {
            if (!IsResourcesLoad(cultureName))
            {
                if (!LoadResources(cultureName))
                {
                    cultureName = GetDefaultResourceName();
                    if (!IsResourcesLoad(cultureName) && !LoadResources(cultureName))
                        return string.Empty;
                }
            }

            if (IsContainsResource(resourceName, cultureName))
            {
                return GetResource(resourceName, cultureName);
            }
            else
            {
                return string.Empty;
            }
        }

        private static bool IsResourcesLoad(string cultureName)
        {
            return ResourcesDictionary.Keys.Contains(cultureName);
        }

        private static bool LoadResources(string cultureName)
        {
            var filePath = GetResourceFilePath(cultureName);
            try
            {
                if (File.Exists(filePath))
                {
                    var dictionary = new Dictionary<string, string>();
                    using (var resourceReader = new ResXResourceReader(filePath))
                    {
                        foreach (System.Collections.DictionaryEntry resource in resourceReader)
                        {
                            // Entries with a null key or value are skipped; values are stored as
                            // their ToString text, and a repeated key keeps the last value.
                            if (resource.Key != null && resource.Value != null)
                            {
                                dictionary[resource.Key.ToString()] = resource.Value.ToString();
                            }
                        }
                    }
                    ResourcesDictionary[cultureName] = dictionary;
                    return true;
                }
            }
            catch (Exception)
            {

            }
            // Reached both when the file is missing and when reading it throws.
            Log.Warn(string.Format("Resource file '{0}' not found or not load.", filePath));
            return false;
        }

        private static bool IsContainsResource(string resourceName, string cultureName)
        {
            return ResourcesDictionary[cultureName].Keys.Contains(resourceName);
        }

        private static string GetResource(string resourceName, string cultureName)
        {
            return ResourcesDictionary[cultureName][resourceName];
        }

        private static string GetDefaultResourceName()
        {
            return "en-US";
        }

        private static string GetResourceFilePath(string cultureName)
        {
            // For example, ("Content", "Strings", "ru-RU") gives "Content/Strings.ru-RU.resx".
            return string.Format("{0}/{1}.{2}.resx", _ResourcesDir, _ResourcesStartFileName, cultureName);
        }
    }
}

/*
 * Supplies the admin panel menu. The first GetAdminMenu call reads the menu from a serialized
 * file. If the file is missing, unreadable or empty, it falls back to a built-in default menu and
 * writes that out; otherwise it merges the defaults into what was read. The result is held in a
 * static field, so every later call in the process returns the same object without touching the
 * file again. AdminMenuData keeps the items in an array and groups them by section string and sort
 * order, and EqualsUrl matches a request URL against a menu URL by path and query.
 */
using System;
using System.Linq;
using System.IO;
using GARNOLIA.DataBase;
using System.Web;

namespace GARNOLIA.API
{
    public class AdminMenu
    {
        /// <summary>
        /// Filled on the first GetAdminMenu call and not reassigned anywhere else here; SetMenu
        /// writes the file but does not replace this object.
        /// </summary>
        private static AdminMenuData _AdminMenuData;

        public static AdminMenuData GetAdminMenu()
        {
            return GetAdminMenu(Config.Current.AdminMenuFilePath);
        }

        /// <summary>
        /// The file argument matters only while the cached menu is still null; once the menu is
        /// loaded, any file passed later is ignored.
        /// </summary>
        public static AdminMenuData GetAdminMenu(string file)
        {
            if (_AdminMenuData == null)
            {
                if (!TryGetAdminMenu(file, out _AdminMenuData))
                {
                    // When the file is missing, unreadable or has no items, the default menu
                    // becomes the cached one and is saved, so the next process start reads it back
                    // from the file.
                    _AdminMenuData = GetDefaultMenu();
                    SetMenu(file, _AdminMenuData);
                }
                else
                {
                    // A loaded menu is brought in line with the defaults in memory only; the
                    // merged result is not written back to the file here.
                    CheckAdminMenu(_AdminMenuData);
                }
            }
            return _AdminMenuData;
        }



        public static void SetMenu(AdminMenuData adminMenuData)
        {
            SetMenu(Config.Current.AdminMenuFilePath, adminMenuData);
        }

        public static void SetMenu(string file, AdminMenuData adminMenuData)
        {
            // When FilesUtilites.CheckDirForFile returns false for the path, nothing is saved and
            // no error is raised.
            if (FilesUtilites.CheckDirForFile(file))
            {
                Serializer.SaveObject(adminMenuData, file);
            }
        }

        public static string[] GetAdminMenuSections()
        {
            var menu = GetAdminMenu();

            // Yields each section name once; for the default menu that is three sections.
            return menu.Items.Select(x => x.ItemSection).Distinct().ToArray();
        }

        #region Private methods
        /// <summary>
        /// Returns true only for a file that exists, deserializes to AdminMenuData and has at least
        /// one item. Any exception, including a failed cast or a null Items array, yields false
        /// with a null result.
        /// </summary>
        private static bool TryGetAdminMenu(string file, out AdminMenuData adminMenuData)
        {
            try
            {
                if (!File.Exists(file))
                {
                    adminMenuData = null;
                    return false;
                }
                adminMenuData = (AdminMenuData)Serializer.ReadObject(file, typeof(AdminMenuData));
                return adminMenuData.Items.Length > 0;
            }
            catch (Exception)
            {
                adminMenuData = null;
                return false;
            }

        }

        /// <summary>
        /// Matches items to defaults by ItemName. A default missing from the menu is appended; a
        /// present one gets its URL, section and order reset to the default values while its name
        /// stays. Items whose names are not among the defaults are left as they are, and if several
        /// items share a default's name only the first is updated.
        /// </summary>
        private static void CheckAdminMenu(AdminMenuData adminMenuData)
        {
            var defaultMenu = GetDefaultMenu();
            foreach (var defaultItem in defaultMenu.Items)
            {
                if (adminMenuData.Items.Where(x => x.ItemName == defaultItem.ItemName).Count() == 0)
                {
                    adminMenuData.Add(defaultItem);
                }
                else
                {
                    var adminMenuItem = adminMenuData.Items.Where(x => x.ItemName == defaultItem.ItemName).First();
                    adminMenuItem.ItemUrl = defaultItem.ItemUrl;
                    adminMenuItem.ItemSection = defaultItem.ItemSection;
                    adminMenuItem.Order = defaultItem.Order;
                }
            }
        }

        /// <summary>
        /// Builds a fresh menu of twelve items in three sections. Order counts from 1 within each
        /// section, so it only ranks items inside their own section.
        /// </summary>
        private static AdminMenuData GetDefaultMenu()
        {
            AdminMenuData adminMenuData = new AdminMenuData();
            // Содержимое
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Страницы сайта",
                ItemUrl = "/_admin/pages",
                ItemSection = "Содержимое",
                Order = 1,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Шаблон страниц",
                ItemUrl = "/_admin/masterpage",
                ItemSection = "Содержимое",
                Order = 2,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Изображения",
                ItemUrl = URLsBuilder.URL_USER_IMAGES,
                ItemSection = "Содержимое",
                Order = 3,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Файлы",
                ItemUrl = URLsBuilder.URL_USER_FILES,
                ItemSection = "Содержимое",
                Order = 4,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Главное меню",
                ItemUrl = "/_admin/menu",
                ItemSection = "Содержимое",
                Order = 5,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Дополнительное меню",
                ItemUrl = "/_admin/additionalmenu",
                ItemSection = "Содержимое",
                Order = 6,
            });

            // Контент
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Все списки",
                ItemUrl = "/_admin/lists",
                ItemSection = "Контент",
                Order = 1,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Все библиотеки документов",
                ItemUrl = "/_admin/documents",
                ItemSection = "Контент",
                Order = 2,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Корзина",
                ItemUrl = "/_admin/cart",
                ItemSection = "Контент",
                Order = 3,
            });

            // Настройки
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Пользователи",
                ItemUrl = "/_admin/users",
                ItemSection = "Настройки",
                Order = 1,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "Системные файлы",
                ItemUrl = URLsBuilder.GetFilesUrl("SystemDocumentLibrary"),
                ItemSection = "Настройки",
                Order = 2,
            });
            adminMenuData.Add(new AdminMenuItemData()
            {
                ItemName = "СЕО",
                ItemUrl = "/_admin/seo",
                ItemSection = "Настройки",
                Order = 3,
            });
            return adminMenuData;
        }

        /// <summary>
        /// A menu URL matches when both URLs resolve to the same path and every query key in the
        /// menu URL appears in the current URL with the same value; extra keys in the current URL
        /// are ignored. Example: current /_admin/lists?list=5&amp;page=2 against menu
        /// /_admin/lists?list=5 gives true, against /_admin/lists?list=6 gives false.
        /// </summary>
        public static bool EqualsUrl(string currentUrl, string menuUrl)
        {
            // Resolving against a fixed base lets relative URLs such as /_admin/pages be parsed; a
            // full URL keeps its own host, but only path and query are compared below.
            var currentUri = new Uri(new Uri("http://localhost"), currentUrl);
            var menuUri = new Uri(new Uri("http://localhost"), menuUrl);

            //AbsolutePath - The URI path without the query, if one was specified
            if (currentUri.AbsolutePath != menuUri.AbsolutePath)
            {
                return false;
            }

            var currentQuery = HttpUtility.ParseQueryString(currentUri.Query);
            var menuQuery = HttpUtility.ParseQueryString(menuUri.Query);

            foreach (string key in menuQuery.AllKeys)
            {
                if (!currentQuery.AllKeys.Contains(key))
                {
                    return false;
                }

                // The indexer joins repeated values with commas, so a key repeated in either URL
                // must carry the same values in the same order to match.
                if (menuQuery[key] != currentQuery[key])
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }

    public class AdminMenuData
    {
        public AdminMenuData()
        {
            // Starts with an empty array so that Add and the section queries work before any item
            // is added.
            this.Items = new AdminMenuItemData[0];
        }

        public AdminMenuItemData[] Items { get; set; }

        /// <summary>
        /// Copies into a list and back, replacing Items with a new array one element longer; anyone
        /// holding the old array does not see the addition.
        /// </summary>
        public void Add(AdminMenuItemData item)
        {
            var menuList = this.Items.ToList();
            menuList.Add(item);
            this.Items = menuList.ToArray();
        }

        public AdminMenuItemData GetFirstSectionItem(string section)
        {
            var items = GetSectionItems(section);

            // Returns the section's item with the lowest Order, or null when the section has no
            // items.
            return items.Length > 0 ? items[0] : null;
        }

        public AdminMenuItemData[] GetSectionItems(string section)
        {
            // Exact, case-sensitive section match, sorted ascending by Order; OrderBy is stable,
            // so items with equal Order keep their array order.
            return this.Items.Where(x => x.ItemSection == section).OrderBy(x => x.Order).ToArray();
        }
    }

    public class AdminMenuItemData
    {
        public string ItemName { get; set; }

        public string ItemUrl { get; set; }

        public string ItemSection { get; set; }

        /// <summary>
        /// Rank within the item's section, used by GetSectionItems for sorting.
        /// </summary>
        public int Order { get; set; }
    }
}

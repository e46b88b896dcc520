/*
 * Runs the site's first-time setup, and refuses to run once an install lock exists. The GET shows
 * the setup form. The POST validates the form, sets the connection string, applies default config,
 * installs and registers the user databases it returns, then creates or updates the SA user. It
 * then sets the lock, writes a new machineKey and redirects to /_admin. If any step before
 * LockInstall throws, no lock is written and setup can be run again.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    public class AdminInstallController : Controller
    {
        public ActionResult Index()
        {
            if (GARNOLIAInstall.IsLock())
            {
                return Content("<html><head><meta name=\"robots\" content=\"noindex, nofollow\" /></head><body>Установка уже выполнялась. Для повторной установки удалите файл install.lock из корневой папки вашего сайта.</body></html>");
            }

            return View(new InstallDataModel());
        }

        [HttpPost]
        public ActionResult Index(InstallDataModel installData)
        {
            // The lock is checked again here because a POST can reach this action without the GET
            // form ever being shown.
            if (GARNOLIAInstall.IsLock())
            {
                return Content("<html><head><meta name=\"robots\" content=\"noindex, nofollow\" /></head><body>Установка уже выполнялась. Для повторной установки удалите файл install.lock из корневой папки вашего сайта.</body></html>");
            }

            if (!ModelState.IsValid)
            {
                return View(installData);
            }
                        
            // Выставляем строку подключения к БД, что бы GARNOLIAInstall мог обращаться к ней.
            SiteConfig.CurrentSiteConfigsFromFile.ConnectionString = installData.ConnectionString;

            // Инициализируем БД с настройками по умолчанию.
            GARNOLIAConfig.StartUpConfig(true);

            // Выполняем установку
            DataBaseInfo[] userDataBases;
            GARNOLIAInstall.Install(out userDataBases);
            // The user databases that Install returns are added to the site config so they are
            // known after setup.
            SiteConfig.CurrentSiteConfigsFromFile.AddCustomDataBases(userDataBases);           

            // Добавляем SA пользователя
            if (Users.ContainsSAUser())
            {
                Users.UpdateSAUser(installData.SAPassword, installData.Email);
            }
            else
            {
                Users.AddSAUser(installData.SAPassword, installData.Email);                
            }

            // Убираем возможность запуска программы установки
            GARNOLIAInstall.LockInstall();

            // Генерируем новый machineKey
            WebConfigItilites.SetMachineKey();

            return SiteUtilites.GetRedirect("/_admin");
        }

    }
}

/*
 * Edits the site master page: GET shows the current content, and POST validates the posted data,
 * assigns web part ids, saves it and redisplays the form with a status message. Both actions load
 * the HTML editor script folder and CSS into ViewBag.
 */
using GARNOLIA.API;
using System;
using System.Web;
using System.Web.Mvc;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminMasterPagesController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.HTMLEditorScriptsDir = HTMLEditor.GetHTMLEditorScriptDir();
            ViewBag.HTMLEditorCSS = SiteConfig.CurrentSiteConfigsFromFile.HTMLEditorCSS;
            return View(MasterPageMainContent.Current);
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Index(MasterPageData pageData)
        {
            ViewBag.HTMLEditorScriptsDir = HTMLEditor.GetHTMLEditorScriptDir();
            ViewBag.HTMLEditorCSS = SiteConfig.CurrentSiteConfigsFromFile.HTMLEditorCSS;
            // The message starts empty so a failed validation shows no success text.
            ViewBag.UpdateMessage = string.Empty;
            if (!ModelState.IsValid)
                return View(pageData);
            
            // Web part ids are assigned before Update so the saved data includes them.
            ListDataWebPart.SetWebPartsIds(pageData);

            MasterPages.Update(pageData);
            
            ViewBag.UpdateMessage = "Изменения сохранены успешно";

            return View(pageData);
        }
    }
}

/*
 * Serves public site pages and the two form targets that page web parts post to. Index finds the
 * page by the request path and renders it through ListDataWebPart.ParsePageHTML. AddItem and
 * UploadItem parse the form, take the web part id and the anti-spam key out of it, and check the
 * key. If the key passes, AddItem adds a list row and UploadItem saves a file in the named
 * library. Both POSTs record the outcome only in ListDataWebPart's success or error state for that
 * web part, and both redirect to "/" whatever happened.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA
{
    /// <summary>
    /// Страницы сайта и веб-части добавления элемента и загрузки файла
    /// </summary>
    public class SitePagesController : Controller
    {
        // GET: /{url страницы}
        public ActionResult Index()
        {
            PageData page;
            try
            {
                // Any exception from the lookup sends the visitor to the fixed 404 page instead of
                // to the application error handler.
                page = Pages.GetByUrl(Request.Url.AbsolutePath);
            }
            catch (Exception)
            {
                return Redirect(GARNOLIAAPIConsts.SYSTEM_URL_404_ERROR.URL);
            }

            // ключи защиты от спама строятся по Session.SessionID, который постоянен, только когда в сессии есть значение
            Session["SitePages"] = true;

            ParsePageHTMLData data = new ParsePageHTMLData() { WebPartsPages = ListDataWebPartHelper.GetWebPartPages(Request.QueryString) };
            return View(ListDataWebPart.ParsePageHTML(MasterPageMainContent.Current, page, data));
        }

        /// <summary>
        /// ASP.NET request validation is off for this action, so form values that contain markup
        /// reach FieldsValidation instead of being rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult AddItem(string dataBaseName, string listStaticName, FormCollection formCollection)
        {
            ListValueCollection values = ListValuesHelper.ParseFormCollection(formCollection);
            string webPartId = ListDataWebPartHelper.GetWebPartIdFromWebPartIdForElementId(values);
            string antiSpam = ListDataWebPartHelper.GetWebPartIdFromAntiSpamElementId(values);
            // row holds only the values that GetAddItemValues picks out. It is what gets
            // validated, stored, and kept with the messages on error.
            ListValueCollection row = ListDataWebPartHelper.GetAddItemValues(values);

            List<string> errors = new List<string>();
            // A failed anti-spam check skips the library completely and leaves a single message.
            if (!ListDataWebPart.CheckAntiSpam(webPartId, antiSpam))
            {
                errors.Add("Форма устарела. Повторите ввод данных.");
            }
            else
            {
                IDataLibraryAccess dataLibraryAccess = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
                ListData list = dataLibraryAccess.DataAdapter.Lists.GetList(listStaticName);
                // errors is passed to the validation, and the check below acts on whatever the
                // list holds afterwards.
                if (FieldsValidation.IsValid(row, list, errors))
                {
                    dataLibraryAccess.DataAdapter.AllData.AddListItem(row, list);
                    // The cache is reset only after a row has been stored.
                    SiteCache.ResetAllCache();
                    ListDataWebPart.SetTrueAddItem(webPartId);
                }
            }

            if (errors.Count > 0)
            {
                // The posted row is kept together with the messages for this web part.
                ListDataWebPart.SetErrorAddItem(webPartId, new AddItemErrorData() { Values = row, Errors = errors.ToArray() });
            }

            return SiteUtilites.GetRedirect("/");
        }

        [HttpPost]
        public ActionResult UploadItem(string dataBaseName, string listStaticName, HttpPostedFileBase uploadFile, bool replaceFile, FormCollection formCollection)
        {
            ListValueCollection values = ListValuesHelper.ParseFormCollection(formCollection);
            string webPartId = ListDataWebPartHelper.GetWebPartIdFromWebPartIdForElementId(values);
            string antiSpam = ListDataWebPartHelper.GetWebPartIdFromAntiSpamElementId(values);

            List<string> errors = new List<string>();
            if (!ListDataWebPart.CheckAntiSpam(webPartId, antiSpam))
            {
                errors.Add("Форма устарела. Повторите загрузку файла.");
            }
            else
            {
                IDocumentLibraryAccess documentLibrary = Modules.GetDocumentLibraryOrUserDocumentLibrary(dataBaseName);
                ListData list = documentLibrary.DataAdapter.Lists.GetList(listStaticName);
                // A missing file and a rejected name get the same message.
                if (uploadFile == null || !documentLibrary.IsTrueFileName(uploadFile))
                {
                    errors.Add("Недопустимое имя файла или файл пуст. Имя файла не должно содержать следующие знаки: \\ / : * ? \" < > | # { } % ~ &");
                }
                else if (!replaceFile && documentLibrary.FileExists(uploadFile, list, string.Empty))
                {
                    errors.Add("Файл уже загружен");
                }
                else
                {
                    // When replaceFile is true, the existence check is skipped and SaveFile is
                    // called even for a file that is already stored. The empty last argument is
                    // the same one used in the FileExists check.
                    documentLibrary.SaveFile(uploadFile, list, dataBaseName, string.Empty);
                    SiteCache.ResetAllCache();
                    ListDataWebPart.SetTrueUploadItem(webPartId);
                }
            }

            if (errors.Count > 0)
            {
                // Unlike AddItem, only the messages are kept; no posted values are stored.
                ListDataWebPart.SetErrorUploadItem(webPartId, new UploadItemErrorData() { Errors = errors.ToArray() });
            }

            return SiteUtilites.GetRedirect("/");
        }
    }
}

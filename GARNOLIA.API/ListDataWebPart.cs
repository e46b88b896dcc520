/*
 * Renders CMS pages in two stages: it merges a master page with a page's section content, then
 * replaces each marked web part element with generated HTML. It also stamps web parts with GUID
 * identifiers before content is stored. Both paths follow one pattern: normalize the HTML through
 * HtmlAgilityPack, collect matching elements as OuterHtml strings in document order, and build a
 * parallel array of replacements. GetTrueHTML then splices those replacements back in by text
 * search. List web parts query a list and run an XSLT over the result, while add and upload web
 * parts emit a posting form. Per-session, per-web-part entries in the ASP.NET cache carry
 * anti-spam tokens, success flags and error data from a form post to the next render, and each
 * Check method and Get…Values method resets its entry as it reads it.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using GARNOLIA.DataBase.ListsValues;
using System.Web;
using GARNOLIA.DataBase;
using System.Linq;

namespace GARNOLIA.API
{
    /// <summary>
    /// Работа с данными веб-части списка.
    /// </summary>
    public class ListDataWebPart
    {
        /// <summary>
        /// Вернуть сгенерированный HTML код страницы с данными веб-части списка на странице.
        /// </summary>
        /// <param name="masterPage">Данные мастер-страницы.</param>
        /// <param name="page">Данные страницы.</param>
        /// <param name="data">Параметры обработки страницы.</param>
        /// <returns>Сгенерированный HTML код страницы с данными веб-части списка на странице.</returns>
        public static ViewPageDataModel ParsePageHTML(MasterPageData masterPage, PageData page, ParsePageHTMLData data)
        {
            ViewPageDataModel model = new ViewPageDataModel();

            model.Title = page.Title;
            // The title comes only from the page, while the head joins the master head and the
            // page head with a CRLF between them; master head A and page head B give A, a line
            // break, then B.
            model.Head = string.Format("{0}\r\n{1}", masterPage.Head, page.Head);

            // Sections are searched in the normalized master content so that their OuterHtml
            // strings appear verbatim in masterContent and GetTrueHTML can find them by text
            // search.
            string masterContent = GetInputHtml(masterPage.Content);
            string[] allSections = GetAllSections(masterContent);
            // Every section found in the master is replaced either by the matching page field or
            // by an empty string when the section is not a recognized page section.
            string[] allSectionsHTML = GetAllSectionsHTML(allSections, page);
            string pageHTML = GetTrueHTML(masterContent, allSections, allSectionsHTML);
            // Web parts are searched only after the sections have been substituted, so web parts
            // that come from page content and web parts in the master itself are handled in one
            // pass; the string overload normalizes the merged HTML again.
            model.Content = ParsePageHTML(pageHTML, data);

            return model;
        }

        /// <summary>
        /// Вернуть сгенерированный HTML код страницы с данными веб-части списка на странице.
        /// </summary>
        /// <param name="html">Первоначальный HTML код страницы.</param>
        /// <param name="data">Параметры обработки страницы.</param>
        /// <returns>Сгенерированный HTML код страницы с данными веб-части списка на странице.</returns>
        public static string ParsePageHTML(string html, ParsePageHTMLData data)
        {
            // Normalizing first makes the page text identical to the serialization that
            // GetAllWebParts works from, and GetTrueHTML depends on that when it searches for each
            // fragment.
            string pageHTML = GetInputHtml(html);
            string[] allWebParts = GetAllWebParts(pageHTML);
            // The replacement array is parallel to allWebParts: index i holds the rendered HTML
            // for web part i.
            string[] allWebPartsHTML = GetAllWebPartsHTML(allWebParts, data);
            return GetTrueHTML(pageHTML, allWebParts, allWebPartsHTML);
        }

        #region ParsePageHTML (sections)

        /// <summary>
        /// Вернуть все секции страницы.
        /// </summary>
        /// <param name="html">HTML код страницы.</param>
        /// <returns>Найденные секции.</returns>
        private static string[] GetAllSections(string html)
        {
            // Null or empty input yields no sections, and GetTrueHTML then returns the master
            // content unchanged.
            if (string.IsNullOrEmpty(html))
            {
                return new string[] { };
            }
            List<string> sections = new List<string>();
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            HtmlNode root = doc.DocumentNode;
            // The search fills the shared list depth first, so sections appear in document order.
            SearchSections(root, sections);

            return sections.ToArray();
        }

        /// <summary>
        /// Рекурсивный поиск секций.
        /// </summary>
        /// <param name="node">Узел.</param>
        /// <param name="allSections">Найденные секции.</param>
        private static void SearchSections(HtmlNode node, List<string> allSections)
        {
            HtmlNodeCollection childs = node.ChildNodes;
            bool find;
            string type;
            
            //перебираем все дочерние узлы

            foreach (var item in childs)
            {
                //проверяем является ли данный узел секцией
                find = false;
                // Only a section element whose type attribute is non-empty counts, and the element
                // name is matched ignoring case, so SECTION also qualifies.
                if (item.Name.Equals("section", StringComparison.OrdinalIgnoreCase))
                {
                    type = ListDataWebPartHelper.GetAttributeValue(item.Attributes["type"]);
                    if (!string.IsNullOrEmpty(type))
                    {
                        allSections.Add(item.OuterHtml);
                        find = true;
                    }
                }

                //если не найдена секция, то выполняем поиск рекурсивно

                if (!find)
                {
                    // A matched section is not descended into, so a section nested inside another
                    // one is never collected on its own and goes away with its parent.
                    // Non-matching nodes, including text and comment nodes, are searched
                    // recursively.
                    SearchSections(item, allSections);
                }
            }
        }

        /// <summary>
        /// Вернуть содержимое страницы для каждой секции.
        /// </summary>
        /// <param name="allSections">Коллекция первоначальных секций.</param>
        /// <param name="page">Данные страницы.</param>
        /// <returns>Коллекция содержимого секций.</returns>
        private static string[] GetAllSectionsHTML(string[] allSections, PageData page)
        {
            // The result is parallel to allSections and each entry starts as an empty string, so
            // any section that is not a recognized page section is replaced with nothing.
            string[] newSections = new string[allSections.Length];
            for (int i = 0; i < newSections.Length; i++)
            {
                newSections[i] = string.Empty;

                HtmlDocument doc = new HtmlDocument();
                // Each section is re-parsed from its own OuterHtml so that its attributes can be
                // read; the section element then becomes the first child of the new document.
                doc.LoadHtml(allSections[i]);
                // When nothing parses, the entry stays an empty string.
                if (doc.DocumentNode.ChildNodes.Count == 0)
                {
                    continue;
                }
                HtmlNode sectionNode = doc.DocumentNode.FirstChild;

                // SearchSections added only sections with a non-empty type, and only the value
                // page, in any letter case, maps to page content.
                string type = ListDataWebPartHelper.GetAttributeValue(sectionNode.Attributes["type"]);
                if (type.Equals("page", StringComparison.OrdinalIgnoreCase))
                {
                    string sectionName = ListDataWebPartHelper.GetAttributeValue(sectionNode.Attributes["name"]);

                    // The names mainContent and content1 through content7, compared ignoring case,
                    // map to the PageData field of the same name; name="Content3" yields
                    // page.Content3. Any other name keeps the empty string.
                    if (sectionName.Equals("mainContent", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.MainContent;
                    }
                    else if (sectionName.Equals("content1", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content1;
                    }
                    else if (sectionName.Equals("content2", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content2;
                    }
                    else if (sectionName.Equals("content3", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content3;
                    }
                    else if (sectionName.Equals("content4", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content4;
                    }
                    else if (sectionName.Equals("content5", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content5;
                    }
                    else if (sectionName.Equals("content6", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content6;
                    }
                    else if (sectionName.Equals("content7", StringComparison.OrdinalIgnoreCase))
                    {
                        newSections[i] = page.Content7;
                    }
                }
            }

            return newSections;
        }

        #endregion

        #region SetWebPartsIds

        /// <summary>
        /// Runs the string overload on all eight content fields of the page; each field is
        /// normalized on the way, so a null field comes back as an empty string.
        /// </summary>
        public static void SetWebPartsIds(PageData page)
        {
            page.MainContent = SetWebPartsIds(page.MainContent);
            page.Content1 = SetWebPartsIds(page.Content1);
            page.Content2 = SetWebPartsIds(page.Content2);
            page.Content3 = SetWebPartsIds(page.Content3);
            page.Content4 = SetWebPartsIds(page.Content4);
            page.Content5 = SetWebPartsIds(page.Content5);
            page.Content6 = SetWebPartsIds(page.Content6);
            page.Content7 = SetWebPartsIds(page.Content7);
        }

        /// <summary>
        /// A master page has a single content field to process.
        /// </summary>
        public static void SetWebPartsIds(MasterPageData page)
        {
            page.Content = SetWebPartsIds(page.Content);
        }

        /// <summary>
        /// Uses the same collect-and-splice pattern as ParsePageHTML, but each web part keeps its
        /// markup and only gains a cmswebpartid when it lacks a valid GUID.
        /// </summary>
        public static string SetWebPartsIds(string html)
        {
            string pageHTML = GetInputHtml(html);
            string[] allWebParts = GetAllWebParts(pageHTML);
            string[] allWebPartsWithIds = GetWebPartsWithIds(allWebParts);
            return GetTrueHTML(pageHTML, allWebParts, allWebPartsWithIds);
        }

        #endregion

        #region ParsePageHTML (WebParts)

        /// <summary>
        /// Привести код html к нормальному виду, без каких-либо преобразований тегов.
        /// </summary>
        /// <param name="html">Входной html код.</param>
        /// <returns>Результат с чистым html кодом.</returns>
        private static string GetInputHtml(string html)
        {
            // Null and empty input both become an empty string, which the search methods treat as
            // a page with nothing to find.
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Parsing and re-serializing produces HtmlAgilityPack's own rendering of the markup,
            // and every later search by OuterHtml runs against this form.
            return doc.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Вернуть все веб-части страницы в режиме просмотра.
        /// </summary>
        /// <param name="html">HTML код страницы.</param>
        /// <returns>Найденные вебчасти.</returns>
        private static string[] GetAllWebParts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return new string[] { };
            }
            List<string> webParts = new List<string>();
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            HtmlNode root = doc.DocumentNode;
            // Found web parts are gathered depth first in document order.
            SearchWebParts(root, webParts);

            return webParts.ToArray();
        }

        /// <summary>
        /// Рекурсивный поиск веб-частей.
        /// </summary>
        /// <param name="node">Узел.</param>
        /// <param name="webParts">Найденные вебчасти.</param>
        private static void SearchWebParts(HtmlNode node, List<string> webParts)
        {
            HtmlNodeCollection childs = node.ChildNodes;
            bool find;
            string cmswebpart;

            // перебираем все дочерние узлы

            foreach (var item in childs)
            {
                //проверяем является ли данный узел веб-частью
                find = false;

                // A web part is any div element, matched ignoring case, whose cmswebpart attribute
                // is non-empty; that value later selects the renderer.
                if (item.Name.Equals("div", StringComparison.OrdinalIgnoreCase))
                {
                    cmswebpart = ListDataWebPartHelper.GetAttributeValue(item.Attributes["cmswebpart"]);
                    if (!string.IsNullOrEmpty(cmswebpart))
                    {
                        webParts.Add(item.OuterHtml);
                        find = true;
                    }
                }

                //если не найдена веб-часть, то выполняем поиск рекурсивно
                if (!find)
                {
                    // A found web part is not searched further, so markup inside it, such as its
                    // settings and templates, is never taken as another web part.
                    SearchWebParts(item, webParts);
                }
            }
        }

        /// <summary>
        /// Вернуть все обработанные веб-части страницы в режиме просмотра.
        /// </summary>
        /// <param name="allWebParts">Коллекция первоначальных вебчастей.</param>
        /// <param name="data">Данные о веб-части.</param>
        /// <returns>Обработанная коллекция веб-частей.</returns>
        private static string[] GetAllWebPartsHTML(string[] allWebParts, ParsePageHTMLData data)
        {
            // Produces one output per input in the same order, as GetTrueHTML requires.
            List<string> html = new List<string>();

            foreach (string webPart in allWebParts)
            {
                html.Add(GetAllWebPartHTML(webPart, data));
            }

            return html.ToArray();
        }

        /// <summary>
        /// Вернуть обработанную веб-часть страницы в режиме просмотра.
        /// </summary>
        /// <param name="webPart">Первоначальная вес-часть страницы.</param>
        /// <param name="data">Данные о веб-части.</param>
        /// <returns>Обработаная веб-часть.</returns>
        private static string GetAllWebPartHTML(string webPart, ParsePageHTMLData data)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(webPart);
            // The stored OuterHtml is re-parsed, and its first child is the web part div itself.
            HtmlNode xmlWebPart = doc.DocumentNode.FirstChild;

            string cmswebpart = ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpart"]);
            // Dispatch on the cmswebpart value ignores case; list, add and upload each have their
            // own renderer.
            if (cmswebpart.Equals("list", StringComparison.OrdinalIgnoreCase))
            {
                return GetListWebPartHTML(xmlWebPart, data.WebPartsPages);
            }
            else if (cmswebpart.Equals("add", StringComparison.OrdinalIgnoreCase))
            {
                return GetAddWebPartHTML(xmlWebPart);
            }
            else if (cmswebpart.Equals("upload", StringComparison.OrdinalIgnoreCase))
            {
                return GetUploadWebPartHTML(xmlWebPart);
            }

            // Any other kind renders as an empty string, so that web part disappears from the
            // output page.
            return string.Empty;
        }

        private static string GetListWebPartHTML(HtmlNode xmlWebPart, Dictionary<string, int> webPartsPages)
        {
            // A fresh document holds the output. Only cmswebpart and cmswebpartid are copied from
            // the source div, so its settings and XSLT markup do not reach the rendered page.
            HtmlDocument doc = new HtmlDocument();
            string id = ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpartid"]);

            // The requested page index is looked up by this web part's id in the dictionary taken
            // from data.WebPartsPages.
            int itemPageIndex = ListDataWebPartHelper.GetWebPartPage(id, webPartsPages);

            HtmlNode divNode = doc.CreateElement("div");
            divNode.SetAttributeValue("cmswebpart", ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpart"]));
            divNode.SetAttributeValue("cmswebpartid", id);
            doc.DocumentNode.AppendChild(divNode);

            if (!ListDataWebPartHelper.ContainsWebPartSettings(xmlWebPart))
            {
                // A list web part without a settings block cannot be rendered, and the exception
                // propagates out of ParsePageHTML.
                throw new Exception("No find web part settings.");
            }

            // Settings are read by name. listname, databasename and isdocumentlibrary choose the
            // data source in LoadData, while query and orderby become the where and order clauses.
            string listName = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "listname");
            string dataBaseName = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "databasename");
            string isDocumentLibrary = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "isdocumentlibrary");
            string itemsInPageString = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "itemsinpage");
            string queryXml = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "query");
            string orderBy = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "orderby");

            int itemsInPage;
            List<SQLQueryWhereElement> query = ListDataWebPartDataLoader.ParseQueryWhere(queryXml);
            // Both parsers return an empty list for null or empty input; the where XML has its
            // comments stripped before it is parsed.
            List<SQLQueryOrderByItem> order = ListDataWebPartDataLoader.ParseQueryOrderBy(orderBy);

            if (!int.TryParse(itemsInPageString, out itemsInPage))
            {
                // A missing or non-numeric itemsinpage becomes -1, and the page count below treats
                // that as a single page.
                itemsInPage = -1;
            }

            // TotalItemsCount is read from getData only after LoadData has run with it.
            GetListItemsData getData = new GetListItemsData()
            {
                QueryWhere = query,
                QueryOrder = order,
                ItemsInPage = itemsInPage,
                PageIndex = itemPageIndex
            };

            // LoadData uses a document library when isdocumentlibrary equals True ignoring case,
            // and a data library for any other value, and asks that library for the items of
            // listName.
            ListValues listValues = ListDataWebPartDataLoader.LoadData(listName, dataBaseName, getData, isDocumentLibrary);

            // This is ceiling division. With 25 items and 10 per page, (25 - 1) / 10 + 1 = 3
            // pages. With 0 items, (-1) / 10 is 0 because integer division truncates toward zero,
            // so the result is 1. An itemsInPage of 0 or below also gives 1.
            int pagesCount = itemsInPage > 0 ? (getData.TotalItemsCount - 1) / itemsInPage + 1 : 1;

            HtmlNode nodeXSLT = ListDataWebPartHelper.GetWebPartXSLT(xmlWebPart);
            // Without an XSLT node, the transform receives an empty stylesheet string.
            string xslt = nodeXSLT != null ? nodeXSLT.InnerHtml : string.Empty;

            //обработка переменных xslt

            ListDataWebPartHTMLParser.SetXslVariable(ref xslt, "pagesCount", pagesCount.ToString());

            // The pagesCount variable is written into the stylesheet text before the transform, so
            // the stylesheet can use the computed page count.
            string newXSLT = ListDataWebPartXSLT.TransformData(listValues, xslt);

            divNode.InnerHtml = newXSLT;

            // The transform output becomes the body of the wrapper div; a format with a single
            // placeholder just returns the serialized document.
            return string.Format("{0}", doc.DocumentNode.OuterHtml);
        }

        private static string GetAddWebPartHTML(HtmlNode xmlWebPart)
        {
            #region webPart root

            HtmlDocument doc = new HtmlDocument();

            // The source web part's id keys every cache entry this form reads and is echoed back
            // in a hidden input below.
            string id = ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpartid"]);

            HtmlNode divNode = doc.CreateElement("div");
            divNode.SetAttributeValue("cmswebpart", ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpart"]));
            divNode.SetAttributeValue("cmswebpartid", id);
            doc.DocumentNode.AppendChild(divNode);

            #endregion

            //получить настройки веб-части

            if (!ListDataWebPartHelper.ContainsWebPartSettings(xmlWebPart))
            {
                throw new Exception("No find web part settings.");
            }

            string listName = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "listname");
            string dataBaseName = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "databasename");
            string addItemMessage = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "addmessage");

            // CheckTrueAddItem consumes the flag that SetTrueAddItem writes, so the configured
            // addmessage appears only on the first render after a successful add and is blank on
            // later renders.
            if (!CheckTrueAddItem(id))
            {
                addItemMessage = string.Empty;
            }

            //определить наличие ошибки при добавлении элемента
            bool containsError = CheckErrorAddItem(id);

            // Stored values from a failed submission are read only when the error flag was set.
            // GetAddItemValues also resets them, so a reload shows an empty form.
            AddItemErrorData addItemValues = containsError ? GetAddItemValues(id) : new AddItemErrorData();
            string errorAddItemMessage = containsError ? "Данные введены не верно. Повторите ввод данных." : string.Empty;
            // Error texts are joined with a br tag; errors A and B become A<br/>B.
            string errorAddItemDetails = containsError ? string.Join("<br/>", addItemValues.Errors) : string.Empty;

            //создаем элемент формы
            HtmlNode formNode = doc.CreateElement("form");
            string formAction = URLsBuilder.GetSitePagesAddItem(listName, dataBaseName);
            formNode.SetAttributeValue("action", formAction);
            formNode.SetAttributeValue("method", "post");
            divNode.AppendChild(formNode);

            //получаем html формы
            HtmlNode webPartHTML = ListDataWebPartHelper.GetWebPartHTML(xmlWebPart);
            string webPartValueInnerHTML = webPartHTML != null ? webPartHTML.InnerHtml : string.Empty;
            // Wrapping the template in one div gives HtmlNode.CreateNode a single root element, so
            // the whole template is appended rather than only its first node.
            webPartValueInnerHTML = string.Format("<div>{0}</div>", webPartValueInnerHTML);

            //обработка переменных внешнего вида веб-части
            ListDataWebPartHTMLParser.SetVariable(ref webPartValueInnerHTML, "successAddItem", addItemMessage);
            // Variables are substituted in the template text before it is parsed into nodes, and
            // blank strings are passed when there is nothing to report.
            ListDataWebPartHTMLParser.SetVariable(ref webPartValueInnerHTML, "errorAddItem", errorAddItemMessage);
            ListDataWebPartHTMLParser.SetVariable(ref webPartValueInnerHTML, "errorAddItemDetails", errorAddItemDetails);

            // The template is attached to the form before default values are set, so the fields
            // being filled already sit inside formNode.
            HtmlNode innerHtmlNode = HtmlNode.CreateNode(webPartValueInnerHTML);
            formNode.AppendChild(innerHtmlNode);

            //установка значений по умолчанию в элементы формы
            ListDataWebPartHelper.SetAddFormValues(formNode, addItemValues.Values);

            //добавляем скрытое поле со значением защиты от спама
            string antiSpamElementId = ListDataWebPartHelper.GetAntiSpamElementId(id);
            // Each render issues a new token and overwrites the cached one for this session and
            // web part, so only the most recently rendered form can pass CheckAntiSpam.
            string antiSpamValue = GetAntiSpam(id);
            HtmlNode antiSpanInput = doc.CreateElement("input");
            antiSpanInput.SetAttributeValue("id", antiSpamElementId);
            antiSpanInput.SetAttributeValue("name", antiSpamElementId);
            antiSpanInput.SetAttributeValue("type", "hidden");
            antiSpanInput.SetAttributeValue("value", antiSpamValue);
            formNode.AppendChild(antiSpanInput);

            //добавляем скрытое поле с идентификатором вебчасти
            string webPartIdForElementId = ListDataWebPartHelper.GetWebPartIdForElementId(id);
            HtmlNode webPartIdInput = doc.CreateElement("input");
            webPartIdInput.SetAttributeValue("id", webPartIdForElementId);
            webPartIdInput.SetAttributeValue("name", webPartIdForElementId);
            webPartIdInput.SetAttributeValue("type", "hidden");
            // The post carries the web part id, which names the session and id keyed cache entries
            // that belong to this form.
            webPartIdInput.SetAttributeValue("value", id);
            formNode.AppendChild(webPartIdInput);

            return string.Format("{0}", doc.DocumentNode.OuterHtml);
        }

        private static string GetUploadWebPartHTML(HtmlNode xmlWebPart)
        {
            #region webPart root

            HtmlDocument doc = new HtmlDocument();

            string id = ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpartid"]);

            HtmlNode divNode = doc.CreateElement("div");
            divNode.SetAttributeValue("cmswebpart", ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpart"]));
            divNode.SetAttributeValue("cmswebpartid", id);
            doc.DocumentNode.AppendChild(divNode);

            #endregion

            //получить настройки веб-части

            if (!ListDataWebPartHelper.ContainsWebPartSettings(xmlWebPart))
            {
                throw new Exception("No find web part settings.");
            }

            string listName = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "listname");
            string dataBaseName = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "databasename");
            string addItemMessage = ListDataWebPartHelper.GetWebPartSettingValue(xmlWebPart, "addmessage");

            // Upload success uses separate trueuploaditem keys, so add and upload results for the
            // same web part id do not share entries.
            if (!CheckTrueUploadItem(id))
            {
                addItemMessage = string.Empty;
            }

            //определить наличие ошибки при добавлении файла
            bool containsError = CheckErrorUploadItem(id);

            // The upload form fills the same successAddItem, errorAddItem and errorAddItemDetails
            // template variables as the add form, using its own error text.
            UploadItemErrorData addItemValues = containsError ? GetUploadItemValues(id) : new UploadItemErrorData();
            string errorAddItemMessage = containsError ? "Не удалось загрузить файл." : string.Empty;
            string errorAddItemDetails = containsError ? string.Join("<br/>", addItemValues.Errors) : string.Empty;

            //создаем элемент формы
            HtmlNode formNode = doc.CreateElement("form");
            string formAction = URLsBuilder.GetSitePagesUploadItem(listName, dataBaseName);
            formNode.SetAttributeValue("action", formAction);
            formNode.SetAttributeValue("method", "post");
            // A browser sends file contents in a form post only with multipart/form-data encoding.
            formNode.SetAttributeValue("enctype", "multipart/form-data");
            divNode.AppendChild(formNode);

            //получаем html формы
            HtmlNode webPartHTML = ListDataWebPartHelper.GetWebPartHTML(xmlWebPart);
            string webPartValueInnerHTML = webPartHTML != null ? webPartHTML.InnerHtml : string.Empty;
            webPartValueInnerHTML = string.Format("<div>{0}</div>", webPartValueInnerHTML);

            //обработка переменных внешнего вида веб-части
            ListDataWebPartHTMLParser.SetVariable(ref webPartValueInnerHTML, "successAddItem", addItemMessage);
            ListDataWebPartHTMLParser.SetVariable(ref webPartValueInnerHTML, "errorAddItem", errorAddItemMessage);
            ListDataWebPartHTMLParser.SetVariable(ref webPartValueInnerHTML, "errorAddItemDetails", errorAddItemDetails);

            // Unlike the add form, no stored values are written back into fields after this; only
            // the error text from the failed upload is shown.
            HtmlNode innerHtmlNode = HtmlNode.CreateNode(webPartValueInnerHTML);
            formNode.AppendChild(innerHtmlNode);

            //добавляем скрытое поле со значением защиты от спама
            string antiSpamElementId = ListDataWebPartHelper.GetAntiSpamElementId(id);
            string antiSpamValue = GetAntiSpam(id);
            HtmlNode antiSpanInput = doc.CreateElement("input");
            antiSpanInput.SetAttributeValue("id", antiSpamElementId);
            antiSpanInput.SetAttributeValue("name", antiSpamElementId);
            antiSpanInput.SetAttributeValue("type", "hidden");
            antiSpanInput.SetAttributeValue("value", antiSpamValue);
            formNode.AppendChild(antiSpanInput);

            //добавляем скрытое поле с идентификатором вебчасти
            string webPartIdForElementId = ListDataWebPartHelper.GetWebPartIdForElementId(id);
            HtmlNode webPartIdInput = doc.CreateElement("input");
            webPartIdInput.SetAttributeValue("id", webPartIdForElementId);
            webPartIdInput.SetAttributeValue("name", webPartIdForElementId);
            webPartIdInput.SetAttributeValue("type", "hidden");
            webPartIdInput.SetAttributeValue("value", id);
            formNode.AppendChild(webPartIdInput);

            return string.Format("{0}", doc.DocumentNode.OuterHtml);
        }

        #endregion

        #region SetWebPartsIds

        /// <summary>
        /// Builds a parallel array for GetTrueHTML, with one entry per web part in the same order.
        /// </summary>
        private static string[] GetWebPartsWithIds(string[] allWebParts)
        {
            List<string> html = new List<string>();

            foreach (string webPart in allWebParts)
            {
                html.Add(GetWebPartWithId(webPart));
            }

            return html.ToArray();
        }

        private static string GetWebPartWithId(string webPart)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(webPart);
            HtmlNode xmlWebPart = doc.DocumentNode.FirstChild;

            //проверка на наличие Id у webPart

            string webPartId = ListDataWebPartHelper.GetAttributeValue(xmlWebPart.Attributes["cmswebpartid"]);
            Guid guid;
            // An existing cmswebpartid that parses as a GUID is kept, so repeated saves keep the
            // same id. A missing, empty or non-GUID value is replaced with a new GUID.
            if (!Guid.TryParse(webPartId, out guid))
            {
                if (xmlWebPart.Attributes["cmswebpartid"] == null)
                {
                    // The attribute is created first when it is absent, because the indexer
                    // returns null for a missing attribute and setting Value on it would fail.
                    xmlWebPart.Attributes.Append(doc.CreateAttribute("cmswebpartid"));
                }
                webPartId = Guid.NewGuid().ToString();
                xmlWebPart.Attributes["cmswebpartid"].Value = webPartId;
            }

            // Only the attributes of the div change; its inner markup is returned as parsed.
            return xmlWebPart.OuterHtml;
        }

        /// <summary>
        /// Вернуть конечный HTML код, обработанный с помощью данных tag.
        /// </summary>
        /// <param name="html">Входной HTML код в режиме просмотра.</param>
        /// <param name="allWebParts">Разобранный входной HTML код. Вебчасти.</param>
        /// <param name="allWebPartsHTML">Разобранный входной HTML код. Обработанные вебчасти.</param>
        /// <returns>HTML код на замену html.</returns>
        private static string GetTrueHTML(string html, string[] allWebParts, string[] allWebPartsHTML)
        {
            if (allWebParts.Length != allWebPartsHTML.Length)
            {
                // Both arrays must be parallel, and a length mismatch throws instead of splicing.
                throw new Exception("Web part coun and parse web part count not equals.");
            }

            for (int i = 0; i < allWebParts.Length; i++)
            {
                // Each search starts at the beginning of the current text. Because a replaced
                // fragment no longer matches, two identical web parts are replaced in order, the
                // first by entry 0 and the second by entry 1, provided no replacement contains the
                // original text. A fragment that is not found leaves the text as it is.
                int index = html.IndexOf(allWebParts[i]);
                if (index >= 0)
                    html = html.Remove(index, allWebParts[i].Length).Insert(index, allWebPartsHTML[i]);
            }

            return html;
        }

        #endregion

        #region AntiSpam

        public static string GetAntiSpam(string webPartId)
        {
            // The token is a fresh GUID on each call. Without an HttpContext or cache it is
            // returned but not stored, so CheckAntiSpam cannot confirm it later.
            string result = Guid.NewGuid().ToString();

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                string antiSpamName = GetAntiSpamName(webPartId);
                HttpContext.Current.Cache[antiSpamName] = result;
            }

            return result;
        }

        public static bool CheckAntiSpam(string webPartId, string pageAntiSpam)
        {
            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                string antiSpamName = GetAntiSpamName(webPartId);

                object value = HttpContext.Current.Cache[antiSpamName];

                // The entry is removed before the comparison, so each token passes at most one
                // check and a second post with the same token fails.
                HttpContext.Current.Cache.Remove(antiSpamName);

                if (value == null)
                {
                    return false;
                }

                string storedAntiSpam = value.ToString();

                // String.Equals compares the posted token with the stored one ordinally and
                // case-sensitively.
                return pageAntiSpam.Equals(storedAntiSpam);
            }

            // Without an HttpContext or cache, every check fails.
            return false;
        }

        private static string GetAntiSpamName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            // The key combines a prefix, the session id and the web part id, as antispam_S_W for
            // session S and web part W; with no session, the S part is empty.
            return string.Format("antispam_{0}_{1}", sessionId, webPartId);
        }

        #endregion

        #region AddItem

        public static void SetTrueAddItem(string webPartId)
        {
            string valueName = GetTrueAddItemName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                // Marks a successful add for this session and web part, and CheckTrueAddItem reads
                // the mark once.
                HttpContext.Current.Cache[valueName] = Boolean.TrueString;
            }
        }

        public static bool CheckTrueAddItem(string webPartId)
        {
            string valueName = GetTrueAddItemName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                object value = HttpContext.Current.Cache[valueName];

                // Overwriting the entry with an empty string makes the next check return false,
                // because an empty string does not equal True.
                HttpContext.Current.Cache[valueName] = string.Empty;

                if (value == null)
                {
                    return false;
                }

                return value.ToString().Equals(Boolean.TrueString);
            }

            return false;
        }

        public static string GetTrueAddItemName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            // Each kind of entry has its own prefix, so keys for the same session and web part do
            // not collide.
            return string.Format("trueadditem_{0}_{1}", sessionId, webPartId);
        }

        public static void SetErrorAddItem(string webPartId, AddItemErrorData data)
        {
            string saveName = GetErrorAddItemName(webPartId);

            string valuesName = GetErrorAddItemValuesName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                // Two entries are written: a True flag under the erroraddItem key and the error
                // data under the erroraddItemValues key. GetAddWebPartHTML reads the data only
                // after CheckErrorAddItem finds the flag.
                HttpContext.Current.Cache[saveName] = Boolean.TrueString;
                HttpContext.Current.Cache[valuesName] = data;
            }
        }

        public static bool CheckErrorAddItem(string webPartId)
        {
            string valueName = GetErrorAddItemName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                object value = HttpContext.Current.Cache[valueName];

                // The flag is cleared on read, so an error message is shown on one render only.
                HttpContext.Current.Cache[valueName] = string.Empty;

                if (value == null)
                {
                    return false;
                }
                return value.ToString().Equals(Boolean.TrueString);
            }

            return false;
        }

        public static AddItemErrorData GetAddItemValues(string webPartId)
        {
            string key = GetErrorAddItemValuesName(webPartId);

            AddItemErrorData errorData = new AddItemErrorData();

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                object value = HttpContext.Current.Cache[key];

                // The entry is replaced with an empty AddItemErrorData before the old value is
                // returned, so stored values are delivered once.
                HttpContext.Current.Cache[key] = errorData;

                if (value == null)
                {
                    return errorData;
                }
                // Anything other than AddItemErrorData under this key is ignored and an empty
                // instance is returned.
                if (!(value is AddItemErrorData))
                {
                    return errorData;
                }
                return (AddItemErrorData)value;
            }

            return errorData;
        }

        #endregion

        #region AddItem Error

        /// <summary>
        /// Вернуть имя сохраненного значения при добавлении элемента.
        /// </summary>
        /// <param name="webPartId">Идентификатор вебчасти.</param>
        /// <returns>Имя сохраненного значения.</returns>
        public static string GetErrorAddItemName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            // The setter and the checker both build the key through this method, so its exact
            // prefix text only has to stay consistent here.
            return string.Format("erroraddItem_{0}_{1}", sessionId, webPartId);
        }

        /// <summary>
        /// Вернуть имя сохраненного значения при добавлении элемента.
        /// </summary>
        /// <param name="webPartId">Идентификатор вебчасти.</param>
        /// <returns>Имя сохраненного значения.</returns>
        public static string GetErrorAddItemValuesName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            // The values key differs from the flag key only in its prefix.
            return string.Format("erroraddItemValues_{0}_{1}", sessionId, webPartId);
        }

        #endregion

        #region UploadItem

        public static void SetTrueUploadItem(string webPartId)
        {
            string valueName = GetTrueUploadItemName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                // Marks a successful upload, which CheckTrueUploadItem reads once.
                HttpContext.Current.Cache[valueName] = Boolean.TrueString;
            }
        }

        public static bool CheckTrueUploadItem(string webPartId)
        {
            string valueName = GetTrueUploadItemName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                object value = HttpContext.Current.Cache[valueName];

                // Clearing the entry on read makes the success message a one-time display.
                HttpContext.Current.Cache[valueName] = string.Empty;

                if (value == null)
                {
                    return false;
                }

                return value.ToString().Equals(Boolean.TrueString);
            }

            return false;
        }

        public static string GetTrueUploadItemName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            return string.Format("trueuploaditem_{0}_{1}", sessionId, webPartId);
        }

        public static void SetErrorUploadItem(string webPartId, UploadItemErrorData data)
        {
            string saveName = GetErrorUploadItemName(webPartId);

            string valuesName = GetErrorUploadItemValuesName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                HttpContext.Current.Cache[saveName] = Boolean.TrueString;
                // This mirrors SetErrorAddItem under upload-specific keys: a True flag plus the
                // error data.
                HttpContext.Current.Cache[valuesName] = data;
            }
        }

        public static bool CheckErrorUploadItem(string webPartId)
        {
            string valueName = GetErrorUploadItemName(webPartId);

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                object value = HttpContext.Current.Cache[valueName];

                // The upload error flag is consumed as it is read.
                HttpContext.Current.Cache[valueName] = string.Empty;

                if (value == null)
                {
                    return false;
                }
                return value.ToString().Equals(Boolean.TrueString);
            }

            return false;
        }

        public static UploadItemErrorData GetUploadItemValues(string webPartId)
        {
            string key = GetErrorUploadItemValuesName(webPartId);

            UploadItemErrorData errorData = new UploadItemErrorData();

            if (HttpContext.Current != null && HttpContext.Current.Cache != null)
            {
                object value = HttpContext.Current.Cache[key];

                // Stored upload errors are replaced with an empty instance, so they are returned
                // once.
                HttpContext.Current.Cache[key] = errorData;

                if (value == null)
                {
                    return errorData;
                }
                // A value of another type under this key yields an empty UploadItemErrorData.
                if (!(value is UploadItemErrorData))
                {
                    return errorData;
                }
                return (UploadItemErrorData)value;
            }

            return errorData;
        }

        public static string GetErrorUploadItemName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            // The key uses the errorUploadItem prefix, followed by the session id and the web part
            // id.
            return string.Format("errorUploadItem_{0}_{1}", sessionId, webPartId);
        }

        public static string GetErrorUploadItemValuesName(string webPartId)
        {
            string sessionId = string.Empty;
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                sessionId = HttpContext.Current.Session.SessionID;
            }
            // This values key pairs with the errorUploadItem flag key for the same session and web
            // part.
            return string.Format("errorUploadItemValues_{0}_{1}", sessionId, webPartId);
        }

        #endregion

    }
}

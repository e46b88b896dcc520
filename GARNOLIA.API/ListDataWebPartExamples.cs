/*
 * Builds sample web-part markup for a list: an unpaged listing, a paged listing, an add-item form
 * or a file-upload form. Each path builds a settings partial (a div of cmssettings divs) and a
 * content partial (a comment-wrapped XSLT or form HTML), joins them, and wraps the result in an
 * outer div that carries a cmswebpart type and a fresh GUID cmswebpartid. Patterns are filled with
 * string.Format in two stages, so doubled braces survive the first call as placeholders for the
 * second. The result is markup text only, and nothing is stored.
 */
using System;
using System.Collections.Generic;
using GARNOLIA.DataBase;

namespace GARNOLIA.API
{
    public class ListDataWebPartExamples
    {
        /// <summary>
        /// Renders one attribute as name="value"; the cmswebpart, cmswebpartid and cmspartial
        /// attributes built here all go through it.
        /// </summary>
        private const string ATTRIBUTE_PATTERN = "{0}=\"{1}\"";
        private const string WEB_PART_PATTERN = "<div {0}>\r\n{1}\r\n</div>";
        /// <summary>
        /// The doubled braces let {0} survive the first Format, which fills in the attributes, so
        /// GetSettingsPattern returns a pattern that GetSettings later fills with the item divs.
        /// </summary>
        private const string SETTINGS_PATTERN = "<div {0}>\r\n{{0}}\r\n</div>";
        /// <summary>
        /// Formatted once with the attribute name cmssettings, which leaves {0} for the setting
        /// name and {1} for its value; ("listname", "News") then yields &lt;div
        /// cmssettings="listname"&gt;News&lt;/div&gt;.
        /// </summary>
        private const string SETTINGS_ITEM_PATTERN = "<div {0}=\"{{0}}\">{{1}}</div>\r\n";
        /// <summary>
        /// Sample filter: Id equal to 1, or CreateDate between {0} and {1}. The greater-than and
        /// less-than signs are entity-encoded so the query stays valid markup, and
        /// GetListSettingsQuery fills in the two bounds.
        /// </summary>
        private const string SETTINGS_QUERY_PATTERN = "<query>\r\n"
                                                   + "\t<item>\r\n"
                                                   + "\t\t<column>Id</column>\r\n"
                                                   + "\t\t<compare>=</compare>\r\n"
                                                   + "\t\t<value>1</value>\r\n"
                                                   + "\t</item>\r\n"
                                                   + "\t<condition type=\"Or\"/>\r\n"
                                                   + "\t<items>\r\n"
                                                   + "\t\t<item>\r\n"
                                                   + "\t\t\t<column>CreateDate</column>\r\n"
                                                   + "\t\t\t<compare>&gt;</compare>\r\n"
                                                   + "\t\t\t<value>{0}</value>\r\n"
                                                   + "\t\t</item>\r\n"
                                                   + "\t\t<condition type=\"And\"/>\r\n"
                                                   + "\t\t<item>\r\n"
                                                   + "\t\t\t<column>CreateDate</column>\r\n"
                                                   + "\t\t\t<compare>&lt;</compare>\r\n"
                                                   + "\t\t\t<value>{1}</value>\r\n"
                                                   + "\t\t</item>\r\n"
                                                   + "\t</items>\r\n"
                                                   + "</query>\r\n";
        private const string SETTINGS_ORDERBY = "Id, CreateDate";
        /// <summary>
        /// Wraps a content partial, either xslt or html, in a div that carries its cmspartial
        /// attribute.
        /// </summary>
        private const string PARTIAL_PATTERN = "<div {0}>{1}</div>";
        /// <summary>
        /// The whole stylesheet sits inside an HTML comment, which
        /// ListDataWebPartHelper.GetClearComments strips before the XSLT is used. {0} takes the
        /// header cells and {1} one cell per column for each /nodes/node element. {2} takes the
        /// pager call and {3} the pager template; both are empty in the unpaged variant.
        /// </summary>
        private const string XSL_LIST_PATTERN = "<!--<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:msxsl=\"urn:schemas-microsoft-com:xslt\" exclude-result-prefixes=\"msxsl\">\r\n"
                                              + "    <xsl:output method=\"xml\" indent=\"yes\"/>\r\n"
                                              + "    <xsl:template match=\"@* | node()\">\r\n"
                                              + "      <table>\r\n"
                                              + "        <tr>\r\n"
                                              + "          {0}\r\n"
                                              + "        </tr>\r\n"
                                              + "        <xsl:for-each select=\"/nodes/node\">\r\n"
                                              + "         <tr>\r\n"
                                              + "          {1}\r\n"
                                              + "         </tr>\r\n"
                                              + "        </xsl:for-each>\r\n"
                                              + "      </table>\r\n"
                                              + "      {2}\r\n"
                                              + "    </xsl:template>\r\n"
                                              + "      {3}\r\n"
                                              + "</xsl:stylesheet>-->";
        private const string XSL_LIST_HEAD_PATTERN = "<th>{0}</th>\r\n";
        /// <summary>
        /// Each cell reads an attribute of the current node, which matches TransformData: it writes
        /// every column as an attribute of node, named after the column.
        /// </summary>
        private const string XSL_LIST_ITEM_PATTERN = "\r\n          <td>\r\n            <xsl:value-of select=\"@{0}\"/>\r\n          </td>\r\n";
        private const string XSL_PAGES = "<div>\r\n"
                                       + "\t    <xsl:variable name=\"pagesCount\">@pagesCount@</xsl:variable>\r\n"
                                       + "\t\t<xsl:call-template name=\"page\">\r\n"
                                       + "\t\t\t\t<xsl:with-param name=\"pageIndex\" select=\"1\" />\r\n"
                                       + "\t\t\t\t<xsl:with-param name=\"pagesCount\" select=\"$pagesCount\" />\r\n"
                                       + "\t\t</xsl:call-template>\r\n"
                                       + "\t  </div>";
        /// <summary>
        /// A recursive named template: it emits a clickable span for pageIndex, then calls itself
        /// with pageIndex+1 while pageIndex &lt; pagesCount. With pagesCount 3 it emits spans 1, 2
        /// and 3. The &amp;#60; is the less-than sign written as a character reference.
        /// </summary>
        private const string XSL_PAGES_TEMPLATE = "<xsl:template name=\"page\">\r\n"
                                                + "\t\t<xsl:param name=\"pageIndex\" />\r\n"
                                                + "\t\t<xsl:param name=\"pagesCount\" />\r\n"
                                                + "\r\n"
                                                + "\t\t<span onclick=\"GoToPage({$pageIndex}, this);\"><xsl:value-of select=\"$pageIndex\"/></span>\r\n"
                                                + "\r\n"
                                                + "\t\t<xsl:if test=\"$pageIndex &#60; $pagesCount\">\r\n"
                                                + "\t\t\t<xsl:call-template name=\"page\">\r\n"
                                                + "\t\t\t\t<xsl:with-param name=\"pageIndex\" select=\"$pageIndex+1\" />\r\n"
                                                + "\t\t\t\t<xsl:with-param name=\"pagesCount\" select=\"$pagesCount\" />\r\n"
                                                + "\t\t\t</xsl:call-template>\r\n"
                                                + "\t\t</xsl:if>\r\n"
                                                + "\r\n"
                                                + "\t  </xsl:template>";
        /// <summary>
        /// The errorAddItem, errorAddItemDetails and successAddItem markers use doubled braces so
        /// they survive the Format in GetAddForm. They then match GetVariableTag, so SetVariable
        /// can swap in messages. {0} takes the rows built by GetAddItem.
        /// </summary>
        private const string ADD_FORM_PATTERN = "<span><!--{{errorAddItem}}--></span>\r\n"
                                              + "<span><!--{{errorAddItemDetails}}--></span>\r\n"
                                              + "<table>\r\n"
                                              + "\t{0}\r\n"
                                              + "    <tr>\r\n"
                                              + "\t\t<td></td>\r\n"
                                              + "\t\t<td><input type=\"submit\" value=\"Сохранить\" /><!--{{successAddItem}}--></td>\r\n"
                                              + "\t</tr>\r\n"
                                              + "</table>";
        /// <summary>
        /// One form row: the column title goes in the first cell and the input from GetAddItemInput
        /// in the second.
        /// </summary>
        private const string ADD_FORM_ITEM_PATTERN = "<tr>\r\n"
                                                   + "\t\t<td>{0}</td>\r\n"
                                                   + "\t\t<td>{1}</td>\r\n"
                                                   + "\t</tr>";

        /// <summary>
        /// {0} is a fresh GUID used as the file input id, so the submit button's onclick script can
        /// find that input; the script's braces are doubled to survive Format. The replaceFile
        /// checkbox is paired with a hidden input of the same name holding false, so the field is
        /// posted even when the box is unchecked.
        /// </summary>
        private const string UPLOAD_FORM_PATTERN = "<span><!--{{errorAddItem}}--></span>\r\n"
                                              + "<span><!--{{errorAddItemDetails}}--></span>\r\n"
                                              + "<p>\r\n"
                                              + "        <input type=\"file\" id=\"{0}\" name=\"uploadFile\"/>\r\n"
                                              + "    </p>\r\n"
                                              + "    <p>\r\n"
                                              + "        <input id=\"replaceFile\" name=\"replaceFile\" type=\"checkbox\" value=\"true\"/><input name=\"replaceFile\" type=\"hidden\" value=\"false\"/><span>Заменить файл</span>\r\n"
                                              + "    </p>\r\n"
                                              + "    <p>\r\n"
                                              + "        <input type=\"submit\" onclick=\"if (document.getElementById('{0}').value == '') {{ alert('Выберите файл для загрузки'); return false; }}\" value=\"Загрузить\"/><!--{{successAddItem}}-->\r\n"
                                              + "    </p>";


        /// <summary>
        /// Example listing whose item count comes from WEB_PART_EXAMPLES_LAST_ITEMS_COUNT, with no
        /// pager.
        /// </summary>
        public static string GetExampleListLastItems(string dataBaseName, ListData list, bool isDocumentLibrary)
        {
            return GetExampleListItems(dataBaseName, list, GARNOLIAAPIConsts.WEB_PART_EXAMPLES_LAST_ITEMS_COUNT, isDocumentLibrary);
        }

        /// <summary>
        /// Same as the method above, but with WEB_PART_EXAMPLES_ALL_ITEMS as the items-in-page
        /// value.
        /// </summary>
        public static string GetExampleListAllItems(string dataBaseName, ListData list, bool isDocumentLibrary)
        {
            return GetExampleListItems(dataBaseName, list, GARNOLIAAPIConsts.WEB_PART_EXAMPLES_ALL_ITEMS, isDocumentLibrary);
        }

        /// <summary>
        /// Builds the unpaged listing: settings with the sample query and order, then the
        /// comment-wrapped XSLT inside an xslt partial, all wrapped as a list web part. itemsInPage
        /// is written straight into the itemsinpage setting.
        /// </summary>
        public static string GetExampleListItems(string dataBaseName, ListData list, int itemsInPage, bool isDocumentLibrary)
        {
            var exampleWebPartSettingQueryWhere = GetListSettingsQuery();
            var exampleWebPartSettings = GetListSettings(list.StaticName
                                                        , dataBaseName
                                                        , isDocumentLibrary
                                                        , itemsInPage
                                                        , exampleWebPartSettingQueryWhere
                                                        , SETTINGS_ORDERBY);
            // Header and cell templates are both taken from the list's columns here, so any column
            // change shows up in the example.
            var xslNoPages = GetXSLListNoPages(list);
            var xslNoPagesPartial = GetXSLPartial(xslNoPages);
            return GetWebPartList(exampleWebPartSettings, xslNoPagesPartial);
        }

        /// <summary>
        /// Paged variant: the page size comes from WEB_PART_EXAMPLES_ITEMS_COUNT, and the XSLT
        /// includes the pager call and its recursive template.
        /// </summary>
        public static string GetExampleListItems(string dataBaseName, ListData list, bool isDocumentLibrary) 
        {
            var exampleWebPartSettingQueryWhere = GetListSettingsQuery();
            var exampleWebPartSettings = GetListSettings(list.StaticName, dataBaseName, isDocumentLibrary, GARNOLIAAPIConsts.WEB_PART_EXAMPLES_ITEMS_COUNT, exampleWebPartSettingQueryWhere, SETTINGS_ORDERBY);
            var xslWithPages = GetXSLListWithPages(list);
            var xslWithPagesPartial = GetXSLPartial(xslWithPages);
            return GetWebPartList(exampleWebPartSettings, xslWithPagesPartial);
        }

        /// <summary>
        /// Add-item web part: the message passed here becomes the addmessage setting, and the html
        /// partial holds one input row per list column.
        /// </summary>
        public static string GetExampleAddItem(string dataBaseName, ListData list) 
        {
            var exampleWebPartSettings = GetAddSettings(list.StaticName, dataBaseName, "Элемент успешно добавлен.");
            var addForm = GetAddForm(list);
            var addFormPartial = GetAddFormPartial(addForm);
            return GetWebPartAdd(exampleWebPartSettings, addFormPartial);
        }

        /// <summary>
        /// Upload web part: it uses the same settings keys as the add form, and its html partial
        /// holds a file input; the list's columns are not read.
        /// </summary>
        public static string GetExampleUploadFile(string dataBaseName, ListData list)
        {
            var exampleWebPartSettings = GetUploadSettings(list.StaticName, dataBaseName, "Файл загружен.");
            var uploadForm = GetUploadForm(list);
            var uploadFormPartial = GetUploadFormPartial(uploadForm);
            return GetWebPartUpload(exampleWebPartSettings, uploadFormPartial);
        }

        /// <summary>
        /// The settings partial comes before the content partial inside the web part div; the
        /// helper finds partials by attribute, not by position.
        /// </summary>
        private static string GetWebPartList(string settings, string xsl)
        {
            return GetWebPartPattern("list", settings + xsl);
        }
        private static string GetWebPartAdd(string settings, string formHtml)
        {
            return GetWebPartPattern("add", settings + formHtml);
        }
        private static string GetWebPartUpload(string settings, string formHtml)
        {
            return GetWebPartPattern("upload", settings + formHtml);
        }
        /// <summary>
        /// Every call creates a new GUID, so two calls for the same list give different
        /// cmswebpartid values. Type "list" gives &lt;div cmswebpart="list" cmswebpartid="..."&gt;
        /// around the partials.
        /// </summary>
        private static string GetWebPartPattern(string type, string partials) 
        {
            List<string> attributesList = new List<string>();
            attributesList.Add(string.Format(ATTRIBUTE_PATTERN, "cmswebpart", type));
            attributesList.Add(string.Format(ATTRIBUTE_PATTERN, "cmswebpartid", Guid.NewGuid().ToString()));
            var attributes = string.Join(" ", attributesList);
            return string.Format(WEB_PART_PATTERN, attributes, partials);
        }

        /// <summary>
        /// The query is wrapped in an HTML comment so its XML survives inside the settings div.
        /// Each value becomes the inner text of its cmssettings div, and isDocumentLibrary formats
        /// as True or False.
        /// </summary>
        private static string GetListSettings(string listname, string databasename, bool isDocumentLibrary, int itemsinpage, string queryWhere, string orderBy)
        {
            queryWhere = string.Format("<!--{0}-->", queryWhere);
            var settingsPattern = GetSettingsItemPattern();
            return GetSettings(new List<string> { 
                string.Format(settingsPattern, "listname", listname)
                , string.Format(settingsPattern, "databasename", databasename)
                , string.Format(settingsPattern, "isdocumentlibrary", isDocumentLibrary)
                , string.Format(settingsPattern, "itemsinpage", itemsinpage)
                , string.Format(settingsPattern, "query", queryWhere)
                , string.Format(settingsPattern, "orderby", orderBy) });
        }

        /// <summary>
        /// Builds the sample query with a CreateDate window of 300 days on either side of the
        /// current time, each bound formatted by SQLQueryValue.GetSQLDate.
        /// </summary>
        private static string GetListSettingsQuery()
        {
            string min = string.Empty, max = string.Empty;
            var now = DateTime.Now;
            min = SQLQueryValue.GetSQLDate(now.Subtract(new TimeSpan(300, 0, 0, 0, 0)));
            max = SQLQueryValue.GetSQLDate(DateTime.Now.Add(new TimeSpan(300, 0, 0, 0, 0)));
            return string.Format(SETTINGS_QUERY_PATTERN, min, max);
        }

        /// <summary>
        /// The add and upload settings share the listname, databasename and addmessage keys.
        /// </summary>
        private static string GetAddSettings(string listname, string databasename, string addmessage)
        {
            var settingsPattern = GetSettingsItemPattern();
            return GetSettings(new List<string> { 
                string.Format(settingsPattern, "listname", listname)
                , string.Format(settingsPattern, "databasename", databasename)
                , string.Format(settingsPattern, "addmessage", addmessage) });
        }

        private static string GetUploadSettings(string listname, string databasename, string addmessage)
        {
            var settingsPattern = GetSettingsItemPattern();
            return GetSettings(new List<string> { 
                string.Format(settingsPattern, "listname", listname)
                , string.Format(settingsPattern, "databasename", databasename)
                , string.Format(settingsPattern, "addmessage", addmessage) });
        }

        /// <summary>
        /// Joins the item divs with spaces and places them in the settings div; three items give
        /// one cmspartial="settings" div holding three cmssettings divs.
        /// </summary>
        private static string GetSettings(List<string> settingsItemsList) 
        {
            var settingsPattern = GetSettingsPattern();
            var settingsItemsListAsString = string.Join(" ", settingsItemsList);
            return string.Format(settingsPattern, settingsItemsListAsString);
        }

        /// <summary>
        /// Returns a pattern, not finished markup: its {0} is filled later by GetSettings.
        /// </summary>
        private static string GetSettingsPattern() 
        {
            List<string> attributesList = new List<string>();
            attributesList.Add(string.Format(ATTRIBUTE_PATTERN, "cmspartial", "settings"));
            var attributes = string.Join(" ", attributesList);
            return string.Format(SETTINGS_PATTERN, attributes);
        }

        private static string GetSettingsItemPattern()
        {
            return string.Format(SETTINGS_ITEM_PATTERN, "cmssettings");
        }

        /// <summary>
        /// Wraps the XSLT in the xslt partial that ListDataWebPartHelper.GetWebPartXSLT looks for.
        /// </summary>
        private static string GetXSLPartial(string xsl)
        {
            List<string> attributesList = new List<string>();
            attributesList.Add(string.Format(ATTRIBUTE_PATTERN, "cmspartial", "xslt"));
            var attributes = string.Join(" ", attributesList);
            return string.Format(PARTIAL_PATTERN, attributes, xsl);
        }

        /// <summary>
        /// Two passes over GetColumnsData build the body cells from each column's StaticName and
        /// the header cells from its Title, in the same order, so headers line up with cells. An
        /// empty column list gives an empty header row and an empty row template.
        /// </summary>
        private static string GetXSLListNoPages(ListData list)
        {
            var itemsXsl = string.Empty;
            foreach (var column in list.GetColumnsData())
            {
                itemsXsl += GetXSLItem(column.StaticName);
            }
            var headXsl = string.Empty;
            foreach (var column in list.GetColumnsData())
            {
                headXsl += GetXSLHead(column.Title);
            }
            return GetXSL(headXsl, itemsXsl, string.Empty, string.Empty);
        }

        /// <summary>
        /// Same column passes as GetXSLListNoPages, plus the pager markup and its template.
        /// </summary>
        private static string GetXSLListWithPages(ListData list)
        {
            var itemsXsl = string.Empty;
            foreach (var column in list.GetColumnsData())
            {
                itemsXsl += GetXSLItem(column.StaticName);
            }
            var headXsl = string.Empty;
            foreach (var column in list.GetColumnsData())
            {
                headXsl += GetXSLHead(column.Title);
            }
            string xslPages = GetXSLPages();
            string xslPagesTemplate = GetXSLPagesTemplate();
            return GetXSL(headXsl, itemsXsl, xslPages, xslPagesTemplate);
        }

        private static string GetXSL(string head, string items, string pages, string pagesTemplate)
        {
            return string.Format(XSL_LIST_PATTERN, head, items, pages, pagesTemplate);
        }

        private static string GetXSLItem(string field)
        {
            return string.Format(XSL_LIST_ITEM_PATTERN, field);
        }

        private static string GetXSLHead(string title)
        {
            return string.Format(XSL_LIST_HEAD_PATTERN, title);
        }

        private static string GetXSLPages()
        {
            return XSL_PAGES;
        }

        private static string GetXSLPagesTemplate()
        {
            return XSL_PAGES_TEMPLATE;
        }

        /// <summary>
        /// Builds the html partial that ListDataWebPartHelper.GetWebPartHTML later finds.
        /// </summary>
        private static string GetAddFormPartial(string addForm)
        {
            List<string> attributesList = new List<string>();
            attributesList.Add(string.Format(ATTRIBUTE_PATTERN, "cmspartial", "html"));
            var attributes = string.Join(" ", attributesList);
            return string.Format(PARTIAL_PATTERN, attributes, addForm);
        }

        private static string GetUploadFormPartial(string addForm)
        {
            List<string> attributesList = new List<string>();
            attributesList.Add(string.Format(ATTRIBUTE_PATTERN, "cmspartial", "html"));
            var attributes = string.Join(" ", attributesList);
            return string.Format(PARTIAL_PATTERN, attributes, addForm);
        }

        /// <summary>
        /// One row per column, in GetColumnsData order. Each input's name is the column's
        /// StaticName, which SetAddFormValues matches against the column names of posted values.
        /// </summary>
        private static string GetAddForm(ListData list)
        {
            var formItems = string.Empty;
            foreach (var column in list.GetColumnsData())
            {
                formItems += GetAddItem(column.StaticName, column.Title, column.Type);
            }
            return string.Format(ADD_FORM_PATTERN, formItems);
        }

        private static string GetAddItem(string name, string title, SQLColumnType type) 
        {
            var htmlItem = GetAddItemInput(name, type);
            return string.Format(ADD_FORM_ITEM_PATTERN, title, htmlItem);
        }

        /// <summary>
        /// Picks the input by column type: Text gets a textarea, and Bit a checkbox plus a
        /// same-named hidden false, so an unchecked box still posts. Decimal gets a number input
        /// with step any, Int a number input defaulting to 0, and any other type a text box. A
        /// Decimal column Price gives &lt;input id="Price" name="Price" step="any" type="number"
        /// value="0" /&gt;.
        /// </summary>
        private static string GetAddItemInput(string name, SQLColumnType type) 
        {
            if (type == SQLColumnType.Text)
            {
                return string.Format("<textarea id=\"{0}\" name=\"{0}\" cols=\"80\" rows=\"6\" ></textarea>", name);
            }
            if (type == SQLColumnType.Bit)
            {
                return string.Format("<input id=\"{0}\" name=\"{0}\" type=\"checkbox\" value=\"true\" /><input name=\"{0}\" type=\"hidden\" value=\"false\" />", name);
            }
            if (type == SQLColumnType.Decimal)
            {
                return string.Format("<input id=\"{0}\" name=\"{0}\" step=\"any\" type=\"number\" value=\"0\" />", name);
            }
            if (type == SQLColumnType.Int)
            {
                return string.Format("<input id=\"{0}\" name=\"{0}\" type=\"number\" value=\"0\" />", name);
            }
            return string.Format("<input id=\"{0}\" name=\"{0}\" type=\"text\" />", name);
        }

        /// <summary>
        /// The GUID only names the file input, so the onclick check in UPLOAD_FORM_PATTERN can find
        /// it.
        /// </summary>
        private static string GetUploadForm(ListData list)
        {
            return string.Format(UPLOAD_FORM_PATTERN, Guid.NewGuid());
        }
    }
}

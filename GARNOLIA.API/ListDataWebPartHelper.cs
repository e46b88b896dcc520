/*
 * Reads web-part markup parsed by HtmlAgilityPack and handles the form and query data tied to a
 * web part. A web part is an element whose direct children are partial divs marked by cmspartial
 * (settings, html, xslt), and its settings are children marked by cmssettings. Element ids and
 * posted field names link back to a web part through the prefixes pagefor_, webpartidfor_ and
 * antispamfor_; the Get...ElementId methods add these and the matching From methods strip them.
 * Page numbers from the query string are gathered into a dictionary keyed by web part id, with
 * page 1 as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using HtmlAgilityPack;
using GARNOLIA.DataBase;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA.API
{
    public class ListDataWebPartHelper
    {
        /// <summary>
        /// A missing attribute reads as empty, so callers can compare names without null checks.
        /// </summary>
        public static string GetAttributeValue(HtmlAttribute attr)
        {
            if (attr == null)
            {
                return string.Empty;
            }
            return attr.Value;
        }

        public static bool ContainsWebPartSettings(HtmlNode xmlWebPart)
        {
            return GetWebPartSettings(xmlWebPart) != null ? true : false;
        }

        public static HtmlNode GetWebPartSettings(HtmlNode xmlWebPart)
        {
            return GetWebPartPartial(xmlWebPart, "settings");
        }

        /// <summary>
        /// Returns the inner HTML of the first direct child of the settings partial whose
        /// cmssettings value matches, or empty if none does. It expects the web part to have a
        /// settings partial. The query setting comes back still wrapped in &lt;!-- --&gt;.
        /// </summary>
        public static string GetWebPartSettingValue(HtmlNode xmlWebPart, string settingsName)
        {
            var xmlSettings = GetWebPartSettings(xmlWebPart);
            foreach (var xmlSetting in xmlSettings.ChildNodes)
            {
                var attrSettingsName = GetAttributeValue(xmlSetting.Attributes["cmssettings"]);
                if (attrSettingsName == settingsName)
                {
                    return xmlSetting.InnerHtml;
                }
            }
            return string.Empty;
        }

        #region Web part

        public static bool ContainsWebPartHTML(HtmlNode xmlWebPart)
        {
            return GetWebPartHTML(xmlWebPart) != null ? true : false;
        }

        public static HtmlNode GetWebPartHTML(HtmlNode xmlWebPart)
        {
            return GetWebPartPartial(xmlWebPart, "html");
        }

        public static bool ContainsWebPartXSLT(HtmlNode xmlWebPart)
        {
            return GetWebPartXSLT(xmlWebPart) != null ? true : false;
        }

        /// <summary>
        /// Strips the comment wrapper from the XSLT and writes the stripped text back into the
        /// node, so this call changes the parsed document itself.
        /// </summary>
        public static HtmlNode GetWebPartXSLT(HtmlNode xmlWebPart)
        {
            var xmlXSLT = GetWebPartPartial(xmlWebPart, "xslt");
            if (xmlXSLT == null)
            {
                return null;
            }
            var xsl = xmlXSLT.InnerHtml;
            xsl = GetClearComments(xsl);
            xmlXSLT.InnerHtml = xsl;
            return xmlXSLT;
        }

        /// <summary>
        /// Removes one leading &lt;!-- and one trailing --&gt;, each checked on its own, so
        /// "&lt;!--&lt;xsl:stylesheet .../&gt;--&gt;" becomes "&lt;xsl:stylesheet .../&gt;".
        /// Leading or trailing whitespace prevents the match.
        /// </summary>
        public static string GetClearComments(string html)
        {
            // Это нужно из-за того, что в редакторе текста все коментарии убираются.
            if (html.StartsWith("<!--"))
            {
                html = html.Substring("<!--".Length);
            }
            if (html.EndsWith("-->"))
            {
                html = html.Substring(0, html.Length - "-->".Length);
            }
            return html;
        }

        /// <summary>
        /// Scans only direct children and keeps the last match, so if two partials share a name the
        /// later one wins; it returns null when none matches.
        /// </summary>
        public static HtmlNode GetWebPartPartial(HtmlNode xmlWebPart, string partialName)
        {
            HtmlNode xmlPartial = null;
            foreach (var childNode in xmlWebPart.ChildNodes)
            {
                var partialAttrName = GetAttributeValue(childNode.Attributes["cmspartial"]);
                if (partialAttrName == partialName)
                {
                    xmlPartial = childNode;
                }
            }
            return xmlPartial;
        }
        #endregion

        #region Page for web part
        /// <summary>
        /// A web part that is absent from the dictionary is on page 1.
        /// </summary>
        public static int GetWebPartPage(string webPartId, Dictionary<string, int> webPartsPages)
        {
            if (webPartsPages.Keys.Contains(webPartId))
            {
                return webPartsPages[webPartId];
            }
            return 1;
        }

        public static string GetPageElementId(string webPartId)
        {
            return string.Format("{0}{1}", "pagefor_", webPartId);
        }

        /// <summary>
        /// An id without the prefix comes back unchanged.
        /// </summary>
        public static string GetWebPartIdFromPageElementId(string pageId)
        {
            var id = pageId;
            if (id.StartsWith("pagefor_"))
            {
                id = id.Substring("pagefor_".Length);
            }
            return id;
        }
        #endregion

        #region Web part id for
        public static string GetWebPartIdForElementId(string webPartId)
        {
            return string.Format("{0}{1}", "webpartidfor_", webPartId);
        }
        /// <summary>
        /// Uses the first column whose name starts with webpartidfor_. That column's value, not its
        /// name, goes through the string overload to strip the prefix. A null value, or no such
        /// column, gives an empty string.
        /// </summary>
        public static string GetWebPartIdFromWebPartIdForElementId(ListValueCollection values)
        {
            foreach (var column in values.Columns.Items)
            {
                if (!column.Name.StartsWith("webpartidfor_"))
                {
                    continue;
                }
                var value = values[column].Value;
                if (value == null)
                {
                    return string.Empty;
                }
                return GetWebPartIdFromWebPartIdForElementId(value.ToString());
            }
            return string.Empty;
        }
        public static string GetWebPartIdFromWebPartIdForElementId(string webPartIdForId)
        {
            var id = webPartIdForId;
            if (id.StartsWith("webpartidfor_"))
            {
                id = id.Substring("webpartidfor_".Length);
            }
            return id;
        }
        #endregion

        #region Antispam item
        public static string GetAntiSpamElementId(string webPartId)
        {
            return string.Format("{0}{1}", "antispamfor_", webPartId);
        }

        /// <summary>
        /// Returns the first antispamfor_ column's value as it is, with no prefix stripped; a null
        /// value or a missing column gives an empty string.
        /// </summary>
        public static string GetWebPartIdFromAntiSpamElementId(ListValueCollection values)
        {
            foreach (var column in values.Columns.Items)
            {
                if (!column.Name.StartsWith("antispamfor_"))
                {
                    continue;
                }
                var value = values[column].Value;
                if (value == null)
                {
                    return string.Empty;
                }
                return value.ToString();
            }
            return string.Empty;
        }

        public static string GetWebPartIdFromAntiSpamElementId(string antiSpamId)
        {
            var id = antiSpamId;
            if (id.StartsWith("antispamfor_"))
            {
                id = id.Substring("antispamfor_".Length);
            }
            return id;
        }
        #endregion

        #region Add item
        /// <summary>
        /// Copies every column except the webpartidfor_ and antispamfor_ helper fields into a new
        /// row, keyed by column name, so only list fields remain.
        /// </summary>
        public static ListValueCollection GetAddItemValues(ListValueCollection values)
        {
            var addValues = ListValues.GetRow();
            foreach (var column in values.Columns.Items)
            {
                if (column.Name.StartsWith("webpartidfor_"))
                {
                    continue;
                }
                if (column.Name.StartsWith("antispamfor_"))
                {
                    continue;
                }
                addValues[column.Name] = values[column];
            }
            return addValues;
        }

        /// <summary>
        /// Walks the whole node tree depth first and sets the value attribute on every element
        /// whose name attribute equals a column name. A value posted for Title is written back into
        /// &lt;input name="Title"&gt;.
        /// </summary>
        public static void SetAddFormValues(HtmlNode addForm, ListValueCollection values)
        {
            foreach (var addFormChildNode in addForm.ChildNodes)
            {
                foreach (var column in values.Columns.Items)
                {
                    if ((addFormChildNode.Attributes != null) 
                        && (GetAttributeValue(addFormChildNode.Attributes["name"]) == column.Name)
                        && (addFormChildNode != null))
                    {
                        addFormChildNode.SetAttributeValue("value", values[column].ToString());
                    }
                }
                SetAddFormValues(addFormChildNode, values);
            }
        }
        #endregion

        #region Query
        /// <summary>
        /// Collects query keys that start with pagefor_ and skips values that fail int parsing.
        /// pagefor_abc=3 gives abc mapped to 3, while pagefor_abc=x adds nothing.
        /// </summary>
        public static Dictionary<string, int> GetWebPartPages(System.Collections.Specialized.NameValueCollection queryes)
        {
            var pagesForWebPart = new Dictionary<string, int>();
            foreach (string key in queryes.Keys)
            {
                if (key.StartsWith("pagefor_"))
                {
                    var webPartId = ListDataWebPartHelper.GetWebPartIdFromPageElementId(key);
                    var page = -1;
                    if (int.TryParse(queryes[key], out page))
                    {
                        pagesForWebPart[webPartId] = page; 
                    }
                }
            }
            return pagesForWebPart;
        }
        #endregion
    }
}

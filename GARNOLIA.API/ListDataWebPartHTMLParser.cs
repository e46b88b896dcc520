/*
 * Replaces placeholder tokens in markup text: comment markers such as <!--{name}--> through
 * SetVariable, and @name@ tokens for XSLT through SetXslVariable. Every occurrence is replaced,
 * and the text is reassigned through ref.
 */
using System;
using HtmlAgilityPack;
using GARNOLIA.API;

namespace GARNOLIA.API
{
    public class ListDataWebPartHTMLParser
    {
        public static void SetVariable(ref string text, string variable, string value) 
        {
            var tag = GetVariableTag(variable);
            text = text.Replace(tag, value);
        }

        public static void SetXslVariable(ref string text, string variable, string value) 
        {
            var tag = GetXslVariableTag(variable);
            text = text.Replace(tag, value);
        }

        public static string GetVariableTag(string variable) 
        {
            // The triple braces yield literal braces around the name, so errorAddItem gives
            // <!--{errorAddItem}-->.
            return string.Format("<!--{{{0}}}-->", variable);
        }

        public static string GetXslVariableTag(string variable) 
        {
            return string.Format("@{0}@", variable);
        }
    }
}

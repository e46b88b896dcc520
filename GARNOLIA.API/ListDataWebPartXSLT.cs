/*
 * Renders list rows with a stylesheet. Each row becomes a node element under a nodes root, with
 * one attribute per column, named after the column and holding DataTableUtilites.GetFieldValue of
 * the cell. The stylesheet goes through ListDataWebPartParser.Parse, is compiled, and transforms
 * the document into an in-memory stream, which is decoded as UTF-8.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using GARNOLIA.DataBase;
using System.Xml.Linq;
using System.Xml.Xsl;
using GARNOLIA.DataBase.ListsValues;

namespace GARNOLIA.API
{
    public class ListDataWebPartXSLT
    {
        public static string TransformData(ListValues listValues, string dataXSLT)
        {
            XDocument doc = new XDocument();
            XElement mainNode = new XElement("nodes");
            doc.Add(mainNode);
            foreach (var row in listValues.Rows)
            {
                XElement childNode = new XElement("node");
                foreach (var column in listValues.Columns.Items)
                {
                    // Column names must be valid XML names, since XAttribute rejects others.
                    childNode.Add(new XAttribute(column.Name, DataTableUtilites.GetFieldValue(row[column])));
                }
                mainNode.Add(childNode);
            }
            string XSLTParsed = ListDataWebPartParser.Parse(dataXSLT);
            string result = string.Empty;
            using (var ms = new MemoryStream())
            {
                using (var output = XmlWriter.Create(ms, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Auto }))
                {
                    var xslt = new XslCompiledTransform();
                    xslt.Load(XmlReader.Create(new StringReader(XSLTParsed)));
                    xslt.Transform(doc.CreateReader(), output);
                    output.Flush();
                    ms.Position = 0;
                    // Only ms.Length bytes are decoded, because GetBuffer can return a larger
                    // array. The trim removes the U+FEFF byte-order mark that the UTF-8 writer
                    // puts at the start.
                    var buffer = ms.GetBuffer();
                    result = Encoding.UTF8.GetString(buffer, 0, (int)ms.Length);
                    result = result.Trim((char) 65279);
                }
            }
            return result;
        }
    }
}

/*
 * Turns objects into XML text and back with XmlSerializer, using each object's runtime type to
 * write and a given type to read, and saves or loads that text as UTF-8 files. GetXMLClear also
 * strips the declaration line and the attributes of the root tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace GARNOLIA.API
{
    public class Serializer
    {
        public static void SaveObject(object obj, string file)
        {
            var xmlOfObject = GetXML(obj);
            xmlOfObject = xmlOfObject.Trim();
            // Encoding.UTF8 writes a byte-order mark at the start of the file.
            File.WriteAllText(file, xmlOfObject, Encoding.UTF8);
        }

        public static string GetXML(object obj)
        {
            var type = obj.GetType();
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, obj);
                // The stream is rewound so the reader starts from the serialized XML.
                memoryStream.Position = 0;
                var streamReader = new StreamReader(memoryStream);
                return streamReader.ReadToEnd();
            }
        }

        public static string GetXMLClear(object obj)
        {
            var xml = GetXML(obj).Trim();
            // Keeps only the text after the first CRLF, which drops the XML declaration line when
            // the output has one.
            string xmlHeader = "\r\n";
            if (xml.Contains(xmlHeader))
            {
                xml = xml.Substring(xml.IndexOf(xmlHeader) + xmlHeader.Length);
                xml = xml.Trim();
            }

            string xmlClearHead = "<";
            string xmlClearHeadEnd = ">";
            string xmlClearHeadType = " ";
            // Everything from the first space up to the first '>' is removed, but only when that
            // space comes first; for example, `<Page xmlns:xsi="…" xmlns:xsd="…">` becomes
            // `<Page>`.
            if (xml.StartsWith(xmlClearHead) &&
                xml.Contains(xmlClearHeadEnd) &&
                xml.Contains(xmlClearHeadType) &&
                xml.IndexOf(xmlClearHeadType) < xml.IndexOf(xmlClearHeadEnd)
                )
            {
                xml = xml.Remove(xml.IndexOf(xmlClearHeadType), xml.IndexOf(xmlClearHeadEnd) - xml.IndexOf(xmlClearHeadType));
            }

            return xml;
        }

        public static object ReadObject(string file, Type type)
        {
            var xml = File.ReadAllText(file);
            return GetObject(xml, type);
        }

        public static object GetObject(string xml, Type type)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                StreamWriter streamWriter = new StreamWriter(memoryStream);
                streamWriter.Write(xml);
                // The writer is flushed and the stream rewound before deserializing, so the
                // serializer sees all of the text from its start.
                streamWriter.Flush();
                memoryStream.Position = 0;
                return xmlSerializer.Deserialize(memoryStream);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GARNOLIA.DataBase
{
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Сериализатор
    /// </summary>
    class Serializer
    {
        /// <summary>
        /// Сохраняет объект в файл
        /// </summary>
        /// <param name="obj">Объект для сериализации</param>
        /// <param name="file">Файл, куда сохранять</param>
        internal static void SaveObject(object obj, string file)
        {
            string xml = GetXML(obj).Trim();
            File.WriteAllText(file, xml, Encoding.UTF8);
        }

        /// <summary>
        /// Получает xml для объекта
        /// </summary>
        /// <param name="obj">Объект для сериализации</param>
        /// <returns>Xml в виде строки</returns>
        internal static string GetXML(object obj)
        {
            Type type = obj.GetType();
            XmlSerializer xmlSer = new XmlSerializer(type);
            using (MemoryStream s = new MemoryStream())
            {
                xmlSer.Serialize(s, obj);
                s.Position = 0;
                StreamReader sR = new StreamReader(s);
                return sR.ReadToEnd();
            }
        }

        /// <summary>
        /// Получает xml для объекта, без неймспейсов
        /// </summary>
        /// <param name="obj">Объект для сериализации</param>
        /// <returns>Xml в виде строки</returns>
        internal static string GetXMLClear(object obj)
        {
            string xml = GetXML(obj).Trim();

            string nameSpaceEndPattern = "\r\n";
            if (xml.Contains(nameSpaceEndPattern))
            {
                xml = xml.Substring(xml.IndexOf(nameSpaceEndPattern) + nameSpaceEndPattern.Length).Trim();
            }

            string patternStart = "<";
            string patternEnd = ">";
            string patternSpace = " ";
            if (xml.StartsWith(patternStart) && xml.Contains(patternEnd) && xml.Contains(patternSpace) && xml.IndexOf(patternSpace) < xml.IndexOf(patternEnd))
            {
                xml = xml.Remove(xml.IndexOf(patternSpace), xml.IndexOf(patternEnd) - xml.IndexOf(patternSpace));
            }

            return xml;
        }

        /// <summary>
        /// Считывает объект из файла
        /// </summary>
        /// <param name="file">Файл из которого считывать</param>
        /// <param name="type">Тип считываемого объекта</param>
        /// <returns>Считанный объект</returns>
        internal static object ReadObject(string file, Type type)
        {
            string xmlString = File.ReadAllText(file);
            return GetObject(xmlString, type);
        }

        /// <summary>
        /// Получает объект по строке xml
        /// </summary>
        /// <param name="xml">Строка xml</param>
        /// <param name="type">Тип для десереализации</param>
        /// <returns>Считанный объект</returns>
        internal static object GetObject(string xml, Type type)
        {
            XmlSerializer xmlSer = new XmlSerializer(type);

            using (MemoryStream s = new MemoryStream())
            {
                StreamWriter sW = new StreamWriter(s);
                sW.Write(xml);
                sW.Flush();
                s.Position = 0;
                return xmlSer.Deserialize(s);
            }
        }
    }
}

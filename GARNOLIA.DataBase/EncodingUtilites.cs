using System;
using System.Text;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Преобразования строк между кодировками
    /// </summary>
    internal class EncodingUtilites
    {
        /// <summary>
        /// Перекодирует строку из UTF8 в Unicode
        /// </summary>
        /// <param name="str">Исходная строка</param>
        /// <returns>Перекодированная строка</returns>
        public static string GetUnicideFromUTF8(string str)
        {
            byte[] sourceBytes = Encoding.UTF8.GetBytes(str);
            byte[] convertedBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, sourceBytes);
            return Encoding.Unicode.GetString(convertedBytes);
        }

        /// <summary>
        /// Перекодирует строку из Unicode в ASCII
        /// </summary>
        /// <param name="str">Исходная строка</param>
        /// <returns>Перекодированная строка</returns>
        public static string GetASCIIFromUnicode(string str)
        {
            byte[] sourceBytes = Encoding.Unicode.GetBytes(str);
            byte[] convertedBytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, sourceBytes);
            return Encoding.ASCII.GetString(convertedBytes);
        }

        /// <summary>
        /// Перекодирует строку из Unicode в UTF8
        /// </summary>
        /// <param name="str">Исходная строка</param>
        /// <returns>Перекодированная строка</returns>
        public static string GetUtf8FromUnicode(string str)
        {
            byte[] sourceBytes = Encoding.Unicode.GetBytes(str);
            byte[] convertedBytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, sourceBytes);
            return Encoding.UTF8.GetString(convertedBytes);
        }
    }
}

using System.Text.RegularExpressions;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Валидатор
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Регулярное выражение для статического имени
        /// </summary>
        private const string REGEX_STATIC_NAME = @"^[\da-z]*$";

        /// <summary>
        /// Проверяет статическое имя
        /// </summary>
        /// <param name="staticName">Проверяемое имя</param>
        /// <returns>Результат проверки</returns>
        public static bool IsValidStaticName(string staticName)
        {
            Regex reg = new Regex(REGEX_STATIC_NAME, RegexOptions.IgnoreCase);
            return reg.IsMatch(staticName);
        }
    }
}

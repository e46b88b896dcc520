using System;
using System.Data;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Вспомогательные методы для работы с таблицей данных
    /// </summary>
    public static class DataTableUtilites
    {
        /// <summary>
        /// Получает значение из ячейки таблицы/метод
        /// </summary>
        /// <param name="cell">ячейка/метод</param>
        /// <returns>Значение данных/метод</returns>
        public static string GetFieldValue(object cell)
        {
            if (cell != null)
            {
                return cell.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Получает значение из ячейки таблицы/метод
        /// </summary>
        /// <param name="cell">ячейка/метод</param>
        /// <returns>Значение данных/метод</returns>
        internal static bool TryGetFieldValueInt(object cell, out int dataInt)
        {
            string fieldValue = GetFieldValue(cell);
            return int.TryParse(fieldValue, out dataInt);
        }

        /// <summary>
        /// Получает значение из ячейки таблицы/метод
        /// </summary>
        /// <param name="cell">ячейка/метод</param>
        /// <returns>Значение данных/метод</returns>
        internal static bool TryGetFieldValueLong(object cell, out long dataLong)
        {
            string fieldValue = GetFieldValue(cell);
            return long.TryParse(fieldValue, out dataLong);
        }

        /// <summary>
        /// Получает значение из ячейки таблицы/метод
        /// </summary>
        /// <param name="cell">ячейка/метод</param>
        /// <returns>Значение данных/метод</returns>
        internal static bool TryGetFieldValueDateTime(object cell, out DateTime dataDateTime)
        {
            string fieldValue = GetFieldValue(cell);
            return DateTime.TryParse(fieldValue, out dataDateTime);
        }

        /// <summary>
        /// Получает значение из ячейки таблицы/метод
        /// </summary>
        /// <param name="cell">ячейка/метод</param>
        /// <returns>Значение данных/метод</returns>
        internal static bool TryGetFieldValueBool(object cell, out bool dataBool)
        {
            string fieldValue = GetFieldValue(cell);
            return bool.TryParse(fieldValue, out dataBool);
        }

        /// <summary>
        /// Копирует строки из одной таблицы в другую
        /// </summary>
        /// <param name="source">Таблица - источник</param>
        /// <param name="dest">Таблица - назначение</param>
        internal static void CopyRows(DataTable source, DataTable dest)
        {
            foreach (DataRow row in source.Rows)
            {
                dest.ImportRow(row);
            }
        }
    }
}

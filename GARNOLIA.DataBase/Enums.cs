using System;

namespace GARNOLIA.DataBase
{
    /// <summary>
    /// Тип колонки
    /// </summary>
    public enum SQLColumnType
    {
        /// <summary>
        /// Строка
        /// </summary>
        String,

        /// <summary>
        /// Длинный текст
        /// </summary>
        Text,

        /// <summary>
        /// Целоачисленный тип
        /// </summary>
        Int,

        /// <summary>
        /// С плавающей точкой
        /// </summary>
        Float,

        /// <summary>
        /// Логический тип
        /// </summary>
        Bool,

        /// <summary>
        /// Дата
        /// </summary>
        DateTime,

        NVarCharMax = String,
        Url = String,
        NvarcharMax_255 = String,
        NText = Text,
        Integer = Int,
        ListItemNumber = Int,
        Number = Float,
        ListItemId = Float,
        Decimal = Float,
        Boolean = Bool,
        Bit = Bool,

        /// <summary>
        /// Тип не задан
        /// </summary>
        Unknown = 99
    }

    public enum SQLQueryCondition
    {
        And,
        Or
    }

    /// <summary>
    /// Состояние данных в спиках
    /// </summary>
    public enum ItemsState
    {
        /// <summary>
        /// Удаленные
        /// </summary>
        Deleted,

        /// <summary>
        /// Неудаленные
        /// </summary>
        NotDeleted,

        /// <summary>
        /// Все
        /// </summary>
        All,
    }
}

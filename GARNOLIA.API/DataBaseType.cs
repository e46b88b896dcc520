namespace GARNOLIA.API
{
    /// <summary>
    /// Тип базы данных
    /// </summary>
    public enum DataBaseType
    {
        /// <summary>
        /// Основная база
        /// </summary>
        Data,
        /// <summary>
        /// База с документами
        /// </summary>
        Documents
    }
}

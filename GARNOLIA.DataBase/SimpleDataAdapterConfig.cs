namespace GARNOLIA.DataBase.DataAdapter
{
    /// <summary>
    /// Имена таблиц одной библиотеки данных
    /// </summary>
    public class SimpleDataAdapterConfig
    {
        public string TableAllDataName { get; set; }
        public string TableListsName { get; set; }
    }
}

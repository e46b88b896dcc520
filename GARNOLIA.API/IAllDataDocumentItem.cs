namespace GARNOLIA.API
{
    // Интерфейс для элементов таблиц с документами
    public interface IAllDataDocumentItem
    {
        string FilePath { get; set; }

        string Url { get; set; }

        string Name { get; set; }

        string Description { get; set; }
    }
}

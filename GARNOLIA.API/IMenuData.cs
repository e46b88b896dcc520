namespace GARNOLIA.API
{
    // Интерфейс для элемента меню
    public interface IMenuData
    {
        // Id
        long Id { get; set; }

        // Имя элемента
        string ItemName { get; set; }

        // Ссылка на которую будет переход при нажаии
        string ItemUrl { get; set; }

        // Значения элемента к которому относится данный элемент меню
        float ParentItem { get; set; }

        // Порядок
        int Order { get; set; }
    }
}

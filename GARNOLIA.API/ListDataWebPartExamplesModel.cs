/*
 * Four text properties with Russian display labels meaning latest items, all items, paged output
 * and adding an item. No validation is attached to them.
 */
using System.ComponentModel.DataAnnotations;

namespace GARNOLIA.API
{
    public class ListDataWebPartExamplesModel
    {
        [Display(Name = "Последние элементы")]
        public string ListItemLast
        {
            get;
            set;
        }

        [Display(Name = "Все элементы")]
        public string ListAllItems
        {
            get;
            set;
        }

        [Display(Name = "Постраничный вывод")]
        public string ListItemsWithPages
        {
            get;
            set;
        }

        [Display(Name = "Добавление элемента")]
        public string AddItemForm
        {
            get;
            set;
        }
    }
}

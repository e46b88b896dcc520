/*
 * Serves the admin pages for two separate menus, main and additional, each with a list view, add
 * and edit forms, and deletion. Each form action rebuilds a parent-item dropdown from the full
 * list of its own menu, leaving out the item being edited. Successful writes redirect to that
 * menu's admin list page, while failed validation shows the same form again with the submitted
 * data.
 */
using System.Linq;
using System.Web.Mvc;
using GARNOLIA.API;

namespace GARNOLIA
{
    [CheckPermission]
    [Authorize]
    public class AdminMenuController : Controller
    {
        /// <summary>
        /// Passes every main-menu item through ShowMenuData.BuildShowMenuData before handing the
        /// result to the view.
        /// </summary>
        public ActionResult Index()
        {
            return View(ShowMenuData.BuildShowMenuData(MainMenu.GetAll()));
        }

        [HttpPost]
        public ActionResult DeleteMenuItem(long id, bool isMainMenu)
        {
            // One delete action serves both menus: the flag picks both the store to delete from
            // and the list page to return to.
            if (isMainMenu)
            {
                MainMenu.Delete(id);
                return SiteUtilites.GetRedirect("/_admin/menu");
            }

            AdditionalMenu.Delete(id);
            return SiteUtilites.GetRedirect("/_admin/additionalmenu");
        }

        public ActionResult AddMainMenuItem()
        {
            // A new item has no id yet, so -1 is passed; it matches no stored item and leaves the
            // "--нет--" entry selected.
            ViewBag.ParentItems = GetSelectListMainMenuItems(-1);
            return View();
        }

        [HttpPost]
        public ActionResult AddMainMenuItem(MainMenuData item)
        {
            if (!ModelState.IsValid)
            {
                // ViewBag does not survive between requests, so the dropdown must be rebuilt
                // before the form is shown again.
                ViewBag.ParentItems = GetSelectListMainMenuItems(item.Id);
                return View(item);
            }

            MainMenu.Add(item);
            return SiteUtilites.GetRedirect("/_admin/menu");
        }

        public ActionResult EditMainMenuItem(long itemId)
        {
            MainMenuData itemData = MainMenu.Get(itemId);
            // Passing the item's own id drops it from the parent choices, so an item cannot be
            // picked as its own parent.
            ViewBag.ParentItems = GetSelectListMainMenuItems(itemData.Id);
            return View(itemData);
        }

        [HttpPost]
        public ActionResult EditMainMenuItem(MainMenuData item)
        {
            if (!ModelState.IsValid)
            {
                ViewBag.ParentItems = GetSelectListMainMenuItems(item.Id);
                return View(item);
            }

            MainMenu.Update(item);
            return SiteUtilites.GetRedirect("/_admin/menu");
        }

        public ActionResult ShowAdditionalMenu()
        {
            // Shows the additional menu in the same way that Index shows the main menu.
            return View(ShowMenuData.BuildShowMenuData(AdditionalMenu.GetAll()));
        }

        public ActionResult AddAdditionalMenuItem()
        {
            ViewBag.ParentItems = GetSelectListAdditionalMenuItems(-1);
            return View();
        }

        [HttpPost]
        public ActionResult AddAdditionalMenuItem(AdditionalMenuData item)
        {
            if (!ModelState.IsValid)
            {
                ViewBag.ParentItems = GetSelectListAdditionalMenuItems(item.Id);
                return View(item);
            }

            AdditionalMenu.Add(item);
            return SiteUtilites.GetRedirect("/_admin/additionalmenu");
        }

        public ActionResult EditAdditionalMenuItem(long itemId)
        {
            AdditionalMenuData itemData = AdditionalMenu.Get(itemId);
            ViewBag.ParentItems = GetSelectListAdditionalMenuItems(itemData.Id);
            return View(itemData);
        }

        [HttpPost]
        public ActionResult EditAdditionalMenuItem(AdditionalMenuData item)
        {
            if (!ModelState.IsValid)
            {
                ViewBag.ParentItems = GetSelectListAdditionalMenuItems(item.Id);
                return View(item);
            }

            AdditionalMenu.Update(item);
            return SiteUtilites.GetRedirect("/_admin/additionalmenu");
        }

        private SelectListItem[] GetSelectListMainMenuItems(long itemId)
        {
            return GetSelectLisItems(MainMenu.GetAll(), itemId);
        }

        private SelectListItem[] GetSelectListAdditionalMenuItems(long itemId)
        {
            return GetSelectLisItems(AdditionalMenu.GetAll(), itemId);
        }

        private SelectListItem[] GetSelectLisItems(IMenuData[] items, long itemId)
        {
            // Drops the entry whose Id equals itemId, then sorts the rest by display text.
            // Example: for itemId 5 and items 3, 5 and 7, only 3 and 7 remain.
            var selectList = items.Where(x => x.Id != itemId).Select( 
                x => new SelectListItem { Text = x.ItemName, Value = x.Id.ToString(), Selected = itemId == x.Id}).OrderBy(x => x.Text).ToList();

            // The "--нет--" entry with value -1 is added after sorting, so it always stays at the
            // top; it is selected only when itemId is -1.
            selectList.Insert(0,
                new SelectListItem {Text = "--нет--", Value = "-1", Selected = itemId == -1});

            return selectList.ToArray();
        }
    }
}

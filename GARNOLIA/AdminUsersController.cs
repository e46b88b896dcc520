/*
 * Serves the admin pages for user accounts: sign-in and sign-out, a paged user list, and adding,
 * viewing, editing, changing the password of and deleting users, all through the static Users API.
 * The class-level Authorize and CheckPermission filters run before every action. AllowAnonymous on
 * the two Login actions lifts only the sign-in requirement; CheckPermission is an action filter
 * and still runs for them. When validation fails, the same view is shown again with the posted
 * model. Each successful POST ends with SiteUtilites.GetRedirect to the user list, the admin start
 * page or the login page.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;
using GARNOLIA.API;
using GARNOLIA.DataBase;

namespace GARNOLIA
{
    [Authorize]
    [CheckPermission]
    public class AdminUsersController : Controller
	{
		#region auth

		
		[AllowAnonymous]
        public ActionResult Login(string returnUrl)
		{
			ViewBag.ReturnUrl = returnUrl;
			return View();
		}

        
        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
		public ActionResult Login(LoginModel model, string returnUrl)
		{
            if (ModelState.IsValid && Users.IsTrueCredentials(model.UserName, model.Password))
            {                
                Users.SetAuthCookie(model.UserName, model.RememberMe);
                returnUrl = string.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl) ? "/_admin" : returnUrl;
                return SiteUtilites.GetRedirect(returnUrl);
            }

            // The error is keyed to the empty name, so it shows as a form-level message. It is
            // reached both for an invalid model and for wrong credentials, and it does not say
            // which.
            ModelState.AddModelError("", "Не правильно введены имя пользователя или пароль.");
            return View(model);
		}

        
        [HttpPost]
		public ActionResult Logoff()
		{
			FormsAuthentication.SignOut();
			return SiteUtilites.GetRedirect("/_admin/login");
		}
		#endregion

		#region default

		
		public ActionResult Index(string page = null)
		{
			var pagerData = new PagerData(page, 30, 0, Request.Url.OriginalString);	
			var itemsData = new GetListItemsData()
				{
					PageIndex = pagerData.Page,
					ItemsInPage = pagerData.ItemsInPage
				};

			// Users.Get writes the full count into itemsData.TotalItemsCount, which is why the
			// pager total can only be copied after this call; the 0 passed to PagerData above is
			// overwritten here.
			var users = Users.Get(itemsData);
            pagerData.TotalItemsCount = itemsData.TotalItemsCount;
			
			ViewBag.PagerData = pagerData;
			return View(users);
		}

        [HttpPost]
		public ActionResult DeleteUser(long id)
		{
			Users.Delete(id);
			return SiteUtilites.GetRedirect("/_admin/users");
		}

        #endregion

		#region AddUser

        
		public ActionResult AddUser()
		{
			return View();
		}

        
		[HttpPost]
		public ActionResult AddUser(NewUserModel newUser)
		{
			if (!ModelState.IsValid)
			{
				return View(newUser);
			}

            Users.Add(newUser.UserName, newUser.Password, newUser.Email);
			return SiteUtilites.GetRedirect("/_admin/users");
		}
		#endregion

		#region ViewUser
        
		public ActionResult ViewUser(long userId)
		{
			return View(Users.Get(userId));
		}
		#endregion

		#region EditUser
        
		public ActionResult EditUser(long userId)
		{
			// Only name and e-mail go into the edit form, and the POST updates by UserName, so
			// userId is used for this lookup alone.
			var user = Users.Get(userId);
			var viewModel = new EditUserModel();
			viewModel.UserName = user.UserName;
			viewModel.Email = user.Email;
			return View(viewModel);
		}

        
		[HttpPost]
		public ActionResult EditUser(EditUserModel userData)
		{
			if (!ModelState.IsValid)
			{
				return View(userData);
			}

			Users.Update(userData.UserName, userData.Email);
			return SiteUtilites.GetRedirect("/_admin/users");
		}
		#endregion

		#region EditUserPassword
        
		public ActionResult EditUserPassword(long userId)
		{
			var user = Users.Get(userId);
			var viewModel = new EditUserPasswordModel();
			viewModel.UserName = user.UserName;			
			return View(viewModel);
		}

        
		[HttpPost]
		public ActionResult EditUserPassword(EditUserPasswordModel userData)
		{
			if (!ModelState.IsValid)
			{
				return View(userData);
			}

			Users.UpdatePassword(userData.UserName, userData.NewPassword);
			return SiteUtilites.GetRedirect("/_admin/users");
		}
		#endregion
        
	}
}

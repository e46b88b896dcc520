/*
 * Manages user accounts stored as UserData in the system data library and answers access questions
 * for the web layer. A password is stored as Base64 of a SHA-1 hash of its ASCII bytes, so Add,
 * UpdatePassword and IsTrueCredentials all hash through GetSHA1Password for stored values to
 * compare equal. The account named "sa" is special: CheckTable creates it if it is missing, Delete
 * skips it, and only that name may open URLs listed in SA_ROUTES. When no user or URL is passed
 * in, the access checks read HttpContext.Current.
 */
using GARNOLIA.DataBase;
using System;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Security.Principal;
using System.Security.Cryptography;

namespace GARNOLIA.API
{
	public class Users
	{
		private static IDataLibraryAccess _CurrentDatabase;
		public static IDataLibraryAccess CurrentDatabase
		{
			get 
			{
				if (_CurrentDatabase == null)
					_CurrentDatabase = Modules.SystemDataLibrary;
				return _CurrentDatabase;
			}
		}
		/// <summary>
		/// Compares only the first record with this name. An unknown name returns false without
		/// hashing.
		/// </summary>
		public static bool IsTrueCredentials(string userName, string password)
		{
			var users = CurrentDatabase.DataAdapter.AllData.GetItems<UserData>(new SQLinq.SQLinq<UserData>().Where(x => x.UserName == userName));
			if (users.Count > 0)
			{
				var encryptedPassword = GetSHA1Password(password);
				return users[0].Password == encryptedPassword;
			}
			return false;
		}
		/// <summary>
		/// A null principal counts as allowed. Otherwise the name is checked against the current
		/// request path.
		/// </summary>
		public static bool HasAccess(IPrincipal user)
		{
			return user == null ? true : HasAccess(user.Identity.Name);
		}
		/// <summary>
		/// Returns false when there is no current HTTP request, even for sa.
		/// </summary>
		public static bool HasAccess(string userName)
		{
			return HttpContext.Current != null && HttpContext.Current.Request != null &&
				HasAccess(userName, HttpContext.Current.Request.Url.AbsolutePath);
		}
		/// <summary>
		/// A URL that matches any SA_ROUTES entry, ignoring case, is refused to every name except
		/// exactly "sa". All other URLs are allowed. For example, userName "SA" on a listed route
		/// gets false, because the name test is case-sensitive.
		/// </summary>
		public static bool HasAccess(string userName, string url)
		{
			if (GARNOLIAAPIConsts.SA_ROUTES.Where(x => string.Equals(x.URL, url, StringComparison.OrdinalIgnoreCase)).Count() > 0 &&
				userName != "sa")
				return false;

			return true;
		}
		public static bool HasCurrentUserAccessEditDataBase(string dataBaseName)
		{
			return HttpContext.Current != null && HttpContext.Current.User != null &&
				HasAccessEditDataBase(HttpContext.Current.User, dataBaseName);
		}
		public static bool HasAccessEditDataBase(IPrincipal user, string dataBaseName)
		{
			return user == null ? true : HasAccessEditDataBase(user.Identity.Name, dataBaseName);
		}
		/// <summary>
		/// sa and an empty database name always pass. Otherwise the name must appear in
		/// USERS_DATA_BASES ignoring case, so "Blog" matches an entry "blog".
		/// </summary>
		public static bool HasAccessEditDataBase(string userName, string dataBaseName)
		{
			if (userName.Equals("sa"))
				return true;

			if (string.IsNullOrEmpty(dataBaseName))
				return true;

			var usersDataBases = GARNOLIAAPIConsts.USERS_DATA_BASES.Select(x => x.ToLower()).ToArray();
			return usersDataBases.Contains(dataBaseName.ToLower());
		}

		public static void SetAuthCookie(string userName, bool rememberMe)
		{
			SetAuthCookieByDefault(userName, rememberMe);
		}
		/// <summary>
		/// Issues the forms authentication cookie, then writes a log entry.
		/// </summary>
		private static void SetAuthCookieByDefault(string userName, bool rememberMe)
		{
			FormsAuthentication.SetAuthCookie(userName, rememberMe);
			Log.Info("Set auth cookie by default.");
		}
		/// <summary>
		/// After checking the list, adds sa with a random GUID password and an empty email if it is
		/// absent. That password is not returned, so signing in as sa needs UpdateSAUser to set a
		/// known one.
		/// </summary>
		public static void CheckTable()
		{
			CurrentDatabase.DataAdapter.Lists.CheckList<UserData>();
			if (!ContainsSAUser())
				AddSAUser(Guid.NewGuid().ToString(), string.Empty);		
		}
		public static UserData[] GetAll()
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetItems<UserData>(new SQLinq.SQLinq<UserData>());
			return data.Cast<UserData>().ToArray();
		}
		public static bool Contains(string userName)
		{
			return CurrentDatabase.DataAdapter.AllData.Contains<UserData>(new SQLinq.SQLinq<UserData>().Where(x => x.UserName == userName));
		}
		public static UserData Get(string userName)
		{
			var users = CurrentDatabase.DataAdapter.AllData.GetItems<UserData>(new SQLinq.SQLinq<UserData>().Where(x => x.UserName== userName));
			if (users.Count > 0)
				return users[0];

			throw new Exception(string.Format("User '{0} not fount.", userName));
		}
		public static UserData Get(long userId)
		{
			var users = CurrentDatabase.DataAdapter.AllData.GetItems<UserData>(new SQLinq.SQLinq<UserData>().Where(x => x.Id == userId));
			if (users.Count > 0)
				return users[0];

			throw new Exception(string.Format("User '{0} not fount.", userId));
		}
		public static UserData[] Get(GetListItemsData getData)
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetItems<UserData>(new SQLinq.SQLinq<UserData>(), getData);
			return data.Cast<UserData>().ToArray();
		}
		/// <summary>
		/// Throws if the name already exists. Otherwise it stores the hashed password, sends a
		/// notice to the given email, and returns the id from AddItem.
		/// </summary>
		public static long Add(string userName, string password, string email)
		{
			if (!Contains(userName))
			{
				var item = new UserData();
				item.UserName = userName;
				item.Password = GetSHA1Password(password);
				item.Email = email;
				var result = CurrentDatabase.DataAdapter.AllData.AddItem(item);
				MailSender.Send(item.Email, "Add new user", string.Format("New user '{0}' was added successful.",
						item.UserName));
				return result;
			}
			throw new Exception("Item already added");
		}
		/// <summary>
		/// Get throws when the user is missing. Only Email changes.
		/// </summary>
		public static void Update(string userName, string email)
		{
			var item = Get(userName);
			item.Email = email;
			CurrentDatabase.DataAdapter.AllData.UpdateItem(item);
		}
		/// <summary>
		/// Hashes the new password again and, after the update, mails the user's stored address.
		/// </summary>
		public static void UpdatePassword(string userName, string password)
		{
			var item = Get(userName);
			item.Password = GetSHA1Password(password);
			CurrentDatabase.DataAdapter.AllData.UpdateItem(item);
			MailSender.Send(item.Email, "Change password", string.Format("Password change successful for user '{0}'.",
					item.UserName));
		}
		/// <summary>
		/// Get throws for an unknown id. The sa account is left in place without an error.
		/// </summary>
		public static void Delete(long id)
		{
			var user = Get(id);
			if (!user.UserName.Equals("sa"))
				CurrentDatabase.DataAdapter.AllData.DeleteItem(id);
		}
		/// <summary>
		/// Compares case-sensitively, while IsUserSA ignores case, so "SA" counts as sa only for
		/// IsUserSA.
		/// </summary>
		public static bool IsCurrentUserSA()
		{
			if (HttpContext.Current != null && HttpContext.Current.User != null)
			{
				var userName = HttpContext.Current.User.Identity.Name;
				return userName.Equals("sa");
			}
			return false;
		}
		public static bool IsUserSA(string userName)
		{
			return userName.Equals("sa", StringComparison.OrdinalIgnoreCase);
		}

		public static bool ContainsSAUser()
		{
			return ContainsSAUser("sa");
		}
		public static bool ContainsSAUser(string saUserName)
		{
			return Contains(saUserName);
		}
		public static void AddSAUser(string saPassword, string email)
		{
			AddSAUser("sa", saPassword, email);
		}
		/// <summary>
		/// Throws if the name exists. Add repeats the same Contains check inside.
		/// </summary>
		public static void AddSAUser(string saUserName, string saPassword, string email)
		{
			if (!Contains(saUserName))
			{
				Add(saUserName, saPassword, email);
			}
			else
				throw new Exception("SA user already exists");
		}
		public static void UpdateSAUser(string saPassword, string email)
		{
			UpdateSAUser("sa", saPassword, email);
		}
		/// <summary>
		/// Updates the email before the password, each as a separate read and write. UpdatePassword
		/// also sends mail.
		/// </summary>
		public static void UpdateSAUser(string saUserName, string saPassword, string email)
		{
			if (Contains(saUserName))
			{
				Update(saUserName, email);
				UpdatePassword(saUserName, saPassword);
			}
			else
				throw new Exception("SA user not exists");
		}
		/// <summary>
		/// ASCII encoding turns each non-ASCII character into '?' before hashing, so passwords that
		/// differ only in such characters hash the same.
		/// </summary>
		private static string GetSHA1Password(string password)
		{
			var sha1 = new SHA1CryptoServiceProvider().
				ComputeHash(System.Text.Encoding.ASCII.GetBytes(password));
			return Convert.ToBase64String(sha1);
		}
	}
}

/*
 * Serves the admin pages that list, add, edit and delete the columns of one list in a data
 * library. Every action finds the library by dataBaseName and the list by listStaticName, and each
 * action carries the edit-access attribute bound to that same dataBaseName value. GET actions and
 * rejected posts fill ViewBag with the list's id, title and names for the view. Successful posts
 * change the list's columns and redirect back to the columns page.
 */
using System;
using System.Web.Mvc;
using GARNOLIA.API;
using GARNOLIA.DataBase;
using System.Linq;

namespace GARNOLIA
{

	/// <summary>
	/// These class-level attributes apply to every action below, on top of each action's own
	/// database edit-access check.
	/// </summary>
	[CheckPermission]
	[Authorize]
	public class AdminListColumnsController : Controller
	{
		[CheckAccessEditDataBase("dataBaseName")]

		public ActionResult Index(string dataBaseName, string listStaticName)
		{
			var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);

			var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);
			var columns = list.GetColumnsData();
			// Columns are shown sorted by Title in ascending order.
			columns = columns.OrderBy(x => x.Title).ToList();

			ViewBag.ListId = list.Id;
			ViewBag.DataBaseName = dataBaseName;
			ViewBag.ListTitle = list.Title;
			ViewBag.ListStaticName = listStaticName;
			return View(columns);

		}

		[CheckAccessEditDataBase("dataBaseName")]

		public ActionResult AddColumn(string dataBaseName, string listStaticName)
		{
			var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);

			var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);


			ViewBag.ListId = list.Id;
			ViewBag.DataBaseName = dataBaseName;
			ViewBag.ListTitle = list.Title;
			ViewBag.ListStaticName = listStaticName;

			return View(new ListColumnModel());
		}


		[HttpPost]
		[CheckAccessEditDataBase("dataBaseName")]

		public ActionResult AddColumn(string dataBaseName, string listStaticName, ListColumnModel newColumnModel)
		{
			var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);

			var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);


			// When validation fails, ViewBag is filled again so the form can redisplay the entered
			// values without losing the list context.
			if (!ModelState.IsValid)
			{
				ViewBag.ListId = list.Id;
				ViewBag.DataBaseName = dataBaseName;
				ViewBag.ListTitle = list.Title;
				ViewBag.ListStaticName = listStaticName;

				return View(newColumnModel);
			}


			var column = new ListColumnBase();

			// The new column's StaticName is copied from the entered Title, so both start out
			// identical.
			column.StaticName = newColumnModel.Title;
			column.Title = newColumnModel.Title;
			// The type string is parsed without regard to case, so "text" would match a member
			// named Text. A string that names no SQLColumnType member makes Enum.Parse throw.
			column.Type = (SQLColumnType)Enum.Parse(typeof(SQLColumnType), newColumnModel.Type, ignoreCase: true);
			column.ShowInView = newColumnModel.ShowInView;

			list.AddColumn(column);


			return SiteUtilites.GetRedirect(URLsBuilder.GetListColumnsUrl(listStaticName, dataBaseName));
		}

		[CheckAccessEditDataBase("dataBaseName")]
		[HttpPost]

		public ActionResult DeleteColumn(string dataBaseName, string listStaticName, string columnName)
		{
			var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
			var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);

			// A column that is absent is not deleted, and the action still redirects as if it
			// were.
			if (list.ContainsColumn(columnName))
			{
				list.DeleteColumn(columnName);
			}

			return SiteUtilites.GetRedirect(URLsBuilder.GetListColumnsUrl(listStaticName, dataBaseName));
		}

		[CheckAccessEditDataBase("dataBaseName")]
		public ActionResult EditColumn(string dataBaseName, string listStaticName, string columnName)
		{
			var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
			var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);


			ViewBag.ListId = list.Id;
			ViewBag.DataBaseName = dataBaseName;
			ViewBag.ListTitle = list.Title;
			ViewBag.ListStaticName = listStaticName;

			// This check runs before GetColumn, so an unknown columnName ends in this exception
			// rather than a lookup on a missing column.
			if (!list.ContainsColumn(columnName))
			{
				throw new Exception("Столбец не создан");
			}

			var column = list.GetColumn(columnName);

			var model = new ListColumnModel();

			model.StaticName = column.StaticName;
			// The stored title is HTML-decoded for the form, so "&amp;" shows as "&".
			model.Title = System.Web.HttpUtility.HtmlDecode(column.Title);
			model.Type = (column.Type).ToString();
			model.ShowInView = column.ShowInView;
			return View(model);
		}


		[CheckAccessEditDataBase("dataBaseName")]
		[HttpPost]
		public ActionResult EditColumn(string dataBaseName, string listStaticName, ListColumnModel columnModel)
		{

			var dataLibrary = Modules.GetDataLibraryOrUserDataLibrary(dataBaseName);
			var list = dataLibrary.DataAdapter.Lists.GetList(listStaticName);

			if (!ModelState.IsValid)
			{
				ViewBag.ListId = list.Id;
				ViewBag.DataBaseName = dataBaseName;
				ViewBag.ListTitle = list.Title;
				ViewBag.ListStaticName = listStaticName;

				return View(columnModel);
			}


			// The new object's StaticName tells UpdateColumn which column to change. Only Title
			// and ShowInView come from the form, and Type is left unset.
			var column = new ListColumnBase();

			column.StaticName = columnModel.StaticName;
			column.Title = columnModel.Title;
			column.ShowInView = columnModel.ShowInView;

			list.UpdateColumn(column);

			return SiteUtilites.GetRedirect(URLsBuilder.GetListColumnsUrl(listStaticName, dataBaseName));
		}
	}
}

/*
 * Static front over the system document library for file records of type SystemFilesData. It lists
 * records, filters them by name or folder, pages them with GetListItemsData, and saves or deletes
 * files. Each call reaches the library through CurrentDatabase, which caches
 * Modules.SystemDocumentLibrary on first use. Queries are built as SQLinq expressions and run
 * through the adapter's AllData.
 */
using GARNOLIA.DataBase;
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace GARNOLIA.API
{
	public class SystemFiles
	{
		private static IDocumentLibraryAccess _CurrentDatabase;
		public static IDocumentLibraryAccess CurrentDatabase
		{
			get
			{
				if (_CurrentDatabase == null)
					_CurrentDatabase = Modules.SystemDocumentLibrary;
				return _CurrentDatabase;
			}
		}
		/// <summary>
		/// Has the list layer check the SystemFilesData list.
		/// </summary>
		public static void CheckTable()
		{
			CurrentDatabase.DataAdapter.Lists.CheckList<SystemFilesData>();
		}
		public static SystemFilesData[] GetAll()
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetItems<SystemFilesData>(new SQLinq.SQLinq<SystemFilesData>());
			return data.Cast<SystemFilesData>().ToArray();
		}
		/// <summary>
		/// Filters on exact Folder equality, not a prefix match.
		/// </summary>
		public static SystemFilesData[] GetAll(string rootFolder)
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetItems<SystemFilesData>(new SQLinq.SQLinq<SystemFilesData>().Where(x => x.Folder == rootFolder));
			return data.Cast<SystemFilesData>().ToArray();
		}
		/// <summary>
		/// Both IsTrueFileName overloads leave the name rules to the library.
		/// </summary>
		public static bool IsTrueFileName(HttpPostedFileBase file)
		{
			return CurrentDatabase.IsTrueFileName(file);
		}
		public static bool IsTrueFileName(string fileName)
		{
			return CurrentDatabase.IsTrueFileName(fileName);
		}
		public static bool Contains(string name)
		{
			return CurrentDatabase.DataAdapter.AllData.Contains<SystemFilesData>(new SQLinq.SQLinq<SystemFilesData>().Where(x => x.Name == name));
		}
		/// <summary>
		/// Folder entries come from the adapter's own folder query, not from a SQLinq filter.
		/// </summary>
		public static SystemFilesData[] GetFolders(string rootFolder)
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetFoldersInFolder<SystemFilesData>(rootFolder);
			return data.Cast<SystemFilesData>().ToArray();
		}
		/// <summary>
		/// Returns the first record when several share a name, and throws when none match.
		/// </summary>
		public static SystemFilesData Get(string name)
		{
			var items = CurrentDatabase.DataAdapter.AllData.GetItems<SystemFilesData>(new SQLinq.SQLinq<SystemFilesData>().Where(x => x.Name == name));
			if (items.Count > 0)
				return items[0];

			throw new Exception(string.Format("File '{0} not fount.", name));
		}
		/// <summary>
		/// Passes getData along with an unfiltered query, so the adapter applies its own listing
		/// options to every record.
		/// </summary>
		public static SystemFilesData[] Get(GetListItemsData getData)
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetItems<SystemFilesData>(new SQLinq.SQLinq<SystemFilesData>(), getData);
			return data.Cast<SystemFilesData>().ToArray();
		}
		public static SystemFilesData[] Get(GetListItemsData getData, string rootFolder)
		{
			var data = CurrentDatabase.DataAdapter.AllData.GetItems<SystemFilesData>(new SQLinq.SQLinq<SystemFilesData>().Where(x => x.Folder == rootFolder), getData);
			return data.Cast<SystemFilesData>().ToArray();
		}
		/// <summary>
		/// Both Save overloads store the file under the adapter's own DataBaseName and return the
		/// long produced by SaveFile.
		/// </summary>
		public static long Save(HttpPostedFileBase file, string rootFolder)
		{
			return CurrentDatabase.SaveFile<SystemFilesData>(file, CurrentDatabase.DataAdapter.DataBaseName, rootFolder);
		}
		public static long Save(Stream file, string fileName, string rootFolder)
		{
			return CurrentDatabase.SaveFile<SystemFilesData>(file, fileName, CurrentDatabase.DataAdapter.DataBaseName, rootFolder);
		}
		public static void Delete(long id)
		{
			CurrentDatabase.DeleteFile<SystemFilesData>(id);
		}
	}
}

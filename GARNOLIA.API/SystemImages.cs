using System;
using System.Linq;
using GARNOLIA.DataBase;
using System.Web;
using System.IO;

namespace GARNOLIA.API
{
	/// <summary>
	/// Предоставляет доступ к файлам хранящимся в системную бд сайту.
	/// </summary>
	public class SystemImages
	{
		static IDocumentLibraryAccess _CurrentDatabase;
		/// <summary>
		/// Возвращает текущую базу изображений <c>Modules.SystemDocumentLibrary</c>.
		/// </summary>
		public static IDocumentLibraryAccess CurrentDatabase {
			get {
				if (_CurrentDatabase == null) {
					_CurrentDatabase = Modules.SystemDocumentLibrary;
				}
				return _CurrentDatabase;
			}
		}
		/// <summary>
		/// Проверяет существует ли таблица с изображениями сайту, если нет, то создает ее.
		/// </summary>
		public static void CheckTable()
		{
			CurrentDatabase.DataAdapter.Lists.CheckList<SystemImagesData>();
		}
        /// <summary>
        /// Возвращает массив объектов <c>SystemImagesData</c> с информацией обо всех изображениях в корне сайта.
        /// </summary>
        /// <returns>Массив <c>SystemImagesData</c> с информацией обо всех изображениях корня.</returns>
        public static SystemImagesData[] GetAll ()
		{
			AllDataItemsCollection<SystemImagesData> items = CurrentDatabase.DataAdapter.AllData.GetItems<SystemImagesData> (new SQLinq.SQLinq<SystemImagesData> (), null);
			return items.Cast<SystemImagesData> ().ToArray ();
		}

		/// <summary>
		/// Возвращает массив объектов <c>SystemImagesData</c> с информацией обо всех изображениях в папке <c>rootFolder</c>.
		/// </summary>
		/// <returns>Массив <c>SystemImagesData</c> с информацией обо всех изображениях в папке <c>rootFolder</c>.</returns>
		/// <param name="rootFolder">Папка изображения которой нужно получить.</param>
		public static SystemImagesData[] GetAll (string rootFolder)
		{
			AllDataItemsCollection<SystemImagesData> items = CurrentDatabase.DataAdapter.AllData.GetItems<SystemImagesData> (new SQLinq.SQLinq<SystemImagesData> ().Where (x => x.Folder == rootFolder));
			return items.Cast<SystemImagesData> ().ToArray ();
		}

		/// <summary>
		/// Проверяет является ли файл допустимым для записи в базу данных.
		/// </summary>
		/// <returns><c>true</c>, если файл является допустимым, <c>false</c> в противном случае.</returns>
		/// <param name="file">Файл для проверки.</param>
		public static bool IsTrueFileName (HttpPostedFileBase file)
		{
			return CurrentDatabase.IsTrueFileName (file);
		}

		/// <summary>
		/// Проверяет является ли имя файла допустимым для записи в базу данных.
		/// </summary>
		/// <returns><c>true</c>, если имя файла является допустимым, <c>false</c> в противном случае.</returns>
		/// <param name="fileName">Имя файла для проверки.</param>
		public static bool IsTrueFileName (string fileName)
		{
			return CurrentDatabase.IsTrueFileName (fileName);
		}
			
		/// <summary>
		/// Проверяет существует ли файл в базе данных.
		/// </summary>
		/// <returns><c>true</c>, если файл уже существует в базе данных, <c>false</c> в противном случае.</returns>
		/// <param name="name">Имя файла (включая разширение - "test.png").</param>
		public static bool Contains (string name)
		{
			return CurrentDatabase.DataAdapter.AllData.Contains<SystemImagesData> (new SQLinq.SQLinq<SystemImagesData> ().Where (x => x.Name == name));
		}

		/// <summary>
		/// Получает папки в папке rootFolder.
		/// </summary>
		/// <returns>Массив папок.</returns>
		/// <param name="rootFolder">Папка в которой нужно получить папки.</param>
		public static SystemImagesData[] GetFolders (string rootFolder)
		{
			AllDataItemsCollection<SystemImagesData> items = CurrentDatabase.DataAdapter.AllData.GetFoldersInFolder<SystemImagesData> (rootFolder);
			return items.Cast<SystemImagesData> ().ToArray ();
		}
		
		/// <summary>
		/// Получает информацию о файле с именем <c>name</c>.
		/// </summary>
		/// <returns>Объект <c>SystemImagesData</c> с информацией о файле.</returns>
		/// <param name="name">
		/// Имя файла (включая разширение - "test.png").
		/// </param>
		public static SystemImagesData Get (string name)
		{
			AllDataItemsCollection<SystemImagesData> items = CurrentDatabase.DataAdapter.AllData.GetItems<SystemImagesData> (new SQLinq.SQLinq<SystemImagesData> ().Where (x => x.Name == name));
			if (items.Count > 0) {
				return items [0];
			} else {
				throw new Exception (string.Format ("Image '{0} not fount.", name));
			}
		}

		/// <summary>
		/// Получает информацию о всех файлах корневой папки сайта согласно данным <c>getData</c>.
		/// </summary>
		/// <returns>Массив файлов.</returns>
		/// <param name="getData">Данные запроса.</param>
		public static SystemImagesData[] Get(GetListItemsData getData)
		{
			AllDataItemsCollection<SystemImagesData> items = CurrentDatabase.DataAdapter.AllData.GetItems<SystemImagesData>(new SQLinq.SQLinq<SystemImagesData>(), getData);
			return items.Cast<SystemImagesData>().ToArray();
		}

		/// <summary>
		/// Получает информацию о всех файлах папки <c>rootFolder</c> согласно данным <c>getData</c>.
		/// </summary>
		/// <returns>Массив файлов.</returns>
		/// <param name="getData">Данные запроса.</param>
		/// <param name="rootFolder">Папа файлы которой нужно получить.</param>
		public static SystemImagesData[] Get(GetListItemsData getData, string rootFolder)
		{
			AllDataItemsCollection<SystemImagesData> items = CurrentDatabase.DataAdapter.AllData.GetItems<SystemImagesData>(new SQLinq.SQLinq<SystemImagesData>().Where(x => x.Folder == rootFolder), getData);
			return items.Cast<SystemImagesData>().ToArray();
		}

		/// <summary>
		/// Сохраняет файл в базе данных.
		/// </summary>
		/// <returns>Id файла в базе данных.</returns>
		/// <param name="file">Файл.</param>
		/// <param name="rootFolder">Папка в базе данных в которую нужно записать файл.</param>
		public static long Save (HttpPostedFileBase file, string rootFolder)
		{
			return CurrentDatabase.SaveFile<SystemImagesData> (file, CurrentDatabase.DataAdapter.DataBaseName, rootFolder);
		}

		/// <summary>
		/// Сохраняет файл в базе данных.
		/// </summary>
		/// <returns>Id файла в базе данных.</returns>
		/// <param name="file">Файл.</param>
		/// <param name="fileName">Имя файла.</param>
		/// <param name="rootFolder">Папка в базе данных в которую нужно записать файл.</param>
		public static long Save (Stream file, string fileName, string rootFolder)
		{
			return CurrentDatabase.SaveFile<SystemImagesData> (file, fileName, CurrentDatabase.DataAdapter.DataBaseName, rootFolder);
		}

		/// <summary>
		/// Удаляет файл с указанным Id.
		/// </summary>
		/// <param name="id">Id файла который нужно удалить.</param>
		public static void Delete (long id)
		{
			CurrentDatabase.DeleteFile<SystemImagesData> (id);
		}
	}
}

using GARNOLIA.DataBase;
using System.IO;
using System.Web;

namespace GARNOLIA.API
{
	// Интерфейс для доступа к данным документов
	public interface IDocumentLibraryAccess
	{
		// Доступ к данным
		SimpleDataAdapter DataAdapter { get; }

		void AddDocumentLibrary(ListData documentLibrary);
		
		bool IsTrueFileName(HttpPostedFileBase file);

		bool IsTrueFileName(string fileName);

		bool FileExists(HttpPostedFileBase file, ListData list, string rootFolder);

		bool FileExists(string fileName, ListData list, string rootFolder);

		bool FileExists<T>(HttpPostedFileBase file, string rootFolder);

		bool FileExists<T>(string fileName, string rootFolder);
		
		/// <summary>
		/// Сохранить файл в выбранной библиотеке документов
		/// </summary>
		/// <param name="file">Файл</param>
		/// <param name="list">Список в который будет добавлен файл</param>
		/// <returns>Id добавленного файла</returns>
		long SaveFile(HttpPostedFileBase file, ListData list, string dataBaseName, string rootFolder);

		long SaveFile(Stream file, string fileName, ListData list, string dataBaseName, string rootFolder);

        long SaveFile<T>(HttpPostedFileBase file, string dataBaseName, string rootFolder);

        long SaveFile<T>(Stream file, string fileName, string dataBaseName, string rootFolder);


		/// <summary>
		/// Удалить файл из выбранной библиотеки документов
		/// </summary>
		/// <param name="id">Id файла</param>
		/// <param name="list">Список в котором будет удалён файл</param>
        void DeleteFile(long id, ListData list);

        void DeleteFile<T>(long id);

		
		/// <summary>
		/// Проверить все файлы всех библиотек
		/// </summary>
		void CheckFiles(System.TimeSpan expiredTimeSpan);

		void DeleteDocumentLibrary(int id);

		void ClearFiles(ListData list);

        void ClearFile<T>(long id);
        void ClearFile(long id, ListData list);

		void ClearDocumentLibrary(int id);
		void ClearDocumentLibraries(int[] ids);

		bool IsDocument(ListData list);

		string GetListFilesDir(string listName, string dataBaseName, string rootFolder);
		string GetListFilesDir(string rootDir, string listName, string dataBaseName, string rootFolder);
		string GetListFilesDirUrl(string listName, string dataBaseName, string rootFolder);
		string GetListFilesDirUrl(string rootDir, string listName, string dataBaseName, string rootFolder);

		string GetListFilePath(string listFilesDir, string fileName);
		string GetListFileUrl(string listFilesDirUrl, string fileName);
	}
}

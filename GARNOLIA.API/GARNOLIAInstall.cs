using System;
using System.IO;
using System.Web;

namespace GARNOLIA.API
{
	public class GARNOLIAInstall
	{
		/// <summary>
		/// Проверяет установлен ли сайт.
		/// </summary>
		/// <returns><c>true</c>, если установлен.</returns>
		public static bool IsCMSInstall ()
		{
			return IsCMSInstall (Modules.ConnectionString);
		}

		/// <summary>
		/// Проверяет установлен ли сайт.
		/// </summary>
		/// <returns><c>true</c>, если сайт установлен.</returns>
		/// <param name="connectionString">Подключение к серверу бд.</param>
		public static bool IsCMSInstall (string connectionString)
		{
			bool result = true;
			result &= IsTrueConnectionString (connectionString);
			return result;
		}

		/// <summary>
		/// Проверяет правильно ли подключение к серверу.
		/// </summary>
		/// <returns><c>true</c>, если правильное подключение, <c>false</c> в ином случае.</returns>
		/// <param name="connectionString">Строка подключения.</param>
		public static bool IsTrueConnectionString (string connectionString)
		{
			if (string.IsNullOrEmpty (connectionString)) {
				return false;
			}
			if (!SQLUtilites.TestConnection (connectionString)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Устанавливает сайт.
		/// </summary>
		/// <param name="newDataBases">Базы данных которые должны были быть созданы.</param>
		public static void Install (out DataBaseInfo[] newDataBases)
		{
			RestoreSitePatternModel model = new RestoreSitePatternModel();
			model.RestoreFromFile = true;
			using (Stream stream = System.IO.File.OpenRead (Config.Current.RestoreQueryFile)) {
				model.FileStream = stream;
				Patterns.RestoreSiteFromPattern (model, out newDataBases);
			}
		}

		/// <summary>
		/// Блокирует установку сайта.
		/// </summary>
		public static void LockInstall ()
		{
			var lockFile = GetLockInstallFile ();
			try {
				System.IO.File.WriteAllText (lockFile, string.Empty);
			} catch (Exception ex) {
				Log.Error ("Not lock install", ex);
			}
		}

		/// <summary>
		/// Проверяет заблокирована ли установка.
		/// </summary>
		/// <returns><c>true</c>, если заблокирована, <c>false</c> в противном случае.</returns>
		public static bool IsLock ()
		{
			var lockFile = GetLockInstallFile ();
			return System.IO.File.Exists (lockFile);
		}

		/// <summary>
		/// Возвращает путь к файлу блокировки установки.
		/// </summary>
		/// <returns>Путь к файла.</returns>
		private static string GetLockInstallFile ()
		{
			return string.Format ("{0}/{1}", Config.Current.SiteRootDir.TrimEnd ('\\'), "install.lock");
		}
	}

	public class DataBaseInfo
	{
		public DataBaseInfo ()
		{
		}

		public DataBaseInfo (string name, DataBaseType type)
		{
			Name = name;
			Type = type;
		}

		public string Name { get; set; }
		public DataBaseType Type { get; set; }
	}
}

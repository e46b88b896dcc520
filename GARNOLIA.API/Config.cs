/*
 * Keeps one shared ConfigData instance for the whole process, created lazily on first read of
 * Current. SetStartUpConfig fills that instance from the initialization data. When a custom
 * database list is assigned, any default database entries it lacks are appended, so the defaults
 * are always kept.
 */
using GARNOLIA.DataBase;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace GARNOLIA.API
{
	public class Config
	{
		private static ConfigData _Current;
		/// <summary>
		/// Built on first read. Every caller then shares this one instance, so values written
		/// through it are seen everywhere.
		/// </summary>
		public static ConfigData Current
		{
			get
			{
				if (_Current == null)
					_Current = new ConfigData();

				return _Current;
			}
		}
		/// <summary>
		/// Copies each startup field into Current. BackupDir is not among them, so it keeps
		/// whatever value it already had.
		/// </summary>
		public static void SetStartUpConfig(GARNOLIAAPIInitializationData data)
		{
			Current.DocumentLibraryFilesDir = data.DocumentLibraryFilesDir;
			Current.DocumentLibraryFilesDirUrl = data.DocumentLibraryFilesDirUrl;
			Current.SiteRootDir = data.SiteRootDir;
			Current.RestoreQueryFile = data.RestoreQueryFile;
			Current.HostName = data.HostName;
			Current.HTMLEditorScriptsDir = data.HTMLEditorScriptsDir;
			Current.AdminMenuFilePath = data.AdminMenuFilePath;
			Current.CustomDataBases = data.CustomDataBases;
		}
	}
	public class ConfigData
	{
		public DataBaseInfo[] CustomDataBases
		{
			get { return _CustomDataBasesNames; }
			// Stores the assigned array, then appends each default entry that Contains does not
			// find, rebuilding the array for each one added. For example, assigning [A] when the
			// defaults are [A, B] gives [A, B].
			set 
			{
				_CustomDataBasesNames = value;
				foreach (var item in GARNOLIAAPIConsts.CUSTOM_DATA_BASES_NAMES_DEFAULT)
					if (!_CustomDataBasesNames.Contains(item))
					{
						var list = _CustomDataBasesNames.ToList();
						list.Add(item);
						_CustomDataBasesNames = list.ToArray();
					}
			}
		}
		/// <summary>
		/// Starts as the defaults array itself, so an instance that is never assigned a list still
		/// has them.
		/// </summary>
		private DataBaseInfo[] _CustomDataBasesNames = GARNOLIAAPIConsts.CUSTOM_DATA_BASES_NAMES_DEFAULT;
		public string SiteRootDir { get; set; }
		public string DocumentLibraryFilesDir { get; set; }
		public string DocumentLibraryFilesDirUrl { get; set; }
		public string BackupDir { get; set; }
		public string RestoreQueryFile { get; set; }
		public string HostName { get; set; }
		public string HTMLEditorScriptsDir { get; set; }
		public string AdminMenuFilePath { get; set; }
	}
}
